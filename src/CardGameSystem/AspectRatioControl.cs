/*
 * Sets the sibling AspectRatioFitter's ratio once, on Awake, to the screen's width divided by its
 * height.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class AspectRatioControl : MonoBehaviour
    {
        AspectRatioFitter fitter;
        void Awake()
        {
            fitter = GetComponent<AspectRatioFitter>();
            fitter.aspectRatio = (float)Screen.width / (float)Screen.height;
        }
    }
}
