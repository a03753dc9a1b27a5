/*
 * Declares a screen-orientation change callback and an interface for objects that refresh their
 * transform.
 */
using CyveTix.Game.Data;
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    public delegate void OnOrientationChanged(ScreenOrientation orientation);

    public interface IRectTransformUpdate
    {
        void UpdateTransform();
    }
}
