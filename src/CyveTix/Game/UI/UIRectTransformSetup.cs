/*
 * Insets a RectTransform by pixel offsets that depend on landscape orientation, swapping the sides
 * when the device is turned the other way, and raises the static OrientationChanged event.
 * CheckForChange is a coroutine that polls Screen.orientation every delay seconds until OnDestroy
 * clears alive.
 */
using UnityEngine;
using System.Collections;

namespace CyveTix.Game.UI
{
    public class UIRectTransformSetup : MonoBehaviour
    {
        public float LeftOffset = 0;    // in pixels
        public float RightOffset = 0;   // in pixels
        public float TopOffset = 0;     // in pixels
        public float BottomOffset = 0;  // in pixels

        private RectTransform rectTransform;
        public ScreenOrientation orientation;
        private bool isIPhone = false;
        public float delay = 0.1f;

        /// <summary>
        /// Static, so subscribers receive changes detected by any instance and stay attached beyond
        /// one instance's lifetime.
        /// </summary>
        public static event OnOrientationChanged OrientationChanged;

        bool alive = true;

        void Awake()
        {            
        }
		
        IEnumerator CheckForChange()
        {
            while (alive)
            {
                // Acts only on a change from the stored orientation. If the serialized value
                // already matches the screen, nothing is applied until the next change.
                if (orientation != Screen.orientation)
                {
                    orientation = Screen.orientation;
                    SetRectTransformState();
                    if (OrientationChanged != null)
                    {
                        OrientationChanged(orientation);
                    }
                }

                yield return new WaitForSeconds(delay);
            }
        }

        private void SetRectTransformState()
        {
            // Orientations other than the two landscape ones leave the offsets as they are.
            switch (orientation)
            {
                case ScreenOrientation.LandscapeLeft:
                    {
                        rectTransform.offsetMin = new Vector2(LeftOffset, BottomOffset);
                        rectTransform.offsetMax = new Vector2(-RightOffset, -TopOffset);
                        break;
                    }
                case ScreenOrientation.LandscapeRight:
                    {
                        // In LandscapeRight the screen is turned 180°, so the insets swap edges.
                        // Example: with LeftOffset 44 and RightOffset 0, offsetMin.x is 0 and
                        // offsetMax.x is -44.
                        rectTransform.offsetMin   = new Vector2(RightOffset, TopOffset);
                        rectTransform.offsetMax = new Vector2(-LeftOffset, -BottomOffset);
                        break;
                    }
            }
        }

        private void OnDestroy()
        {
            alive = false;
        }
    }
}
