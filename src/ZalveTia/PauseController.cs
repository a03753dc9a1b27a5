/*
 * Pauses and resumes the game globally by stopping Time.timeScale and AudioListener. It remembers
 * the time scale in effect at pause so that Resume restores it, and it raises GamePaused with true
 * or false on each real change. The paused flag turns repeated Pause or Resume calls into no-ops.
 * IsUITouch reports whether the pointer is over any UI raycast target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;

namespace ZalveTia
{
    public static class PauseController 
    {
        private static float TimeScale = 0;
        private static bool  paused    = false;
        //--[ Public Properties  ]------------
        public static bool Paused => paused;
        public static bool IsUITouch => IsPointerOverUIObject();

        //--[ Public Events  ]----------------
        public static event GamePaused GamePaused;

   
        //--[ Public Methods  ]---------------
        public static void Reset()
        {
            // Reset forces time scale 1 and unpauses without raising GamePaused and without using
            // the saved scale.
            AudioListener.pause = false;
            paused              = false;
            Time.timeScale      = 1;
        }
        public static void Pause()
        {
            if (paused==false)
            {
                AudioListener.pause = true;
                paused              = true;
                // The scale is saved before it is zeroed. For example, a scale of 0.5 at pause
                // comes back as 0.5 on Resume.
                TimeScale           = Time.timeScale;
                Time.timeScale      = 0;
                if (GamePaused!=null)
                {
                    GamePaused.Invoke(true);
                }
            }
        }

        public static void Resume()
        {
            if (paused==true)
            {
                AudioListener.pause = false;
                paused              = false;
                Time.timeScale      = TimeScale;
                if (GamePaused!=null)
                {
                    GamePaused.Invoke(false);
                }
            }
        }
      
        //--[ Utility Methods  ]--------------

        private static bool IsPointerOverUIObject()
        {
            // Raycasts through the current EventSystem at the mouse position, and any hit counts
            // as being over UI.
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            return results.Count > 0;
        }
    }
}
