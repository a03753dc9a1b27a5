/*
 * A common base component for UI pieces that UIElementList can look up by type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    public class UIElement : MonoBehaviour
    {
			public UIElement()
            {
            }
    }
}
