/*
 * Player options stored in Unity PlayerPrefs, where each property reads or writes its own key on
 * every access with no caching. Booleans are stored as the ints 1 and 0, and a read treats only
 * exactly 1 as true. A default applies only while its key has never been written.
 */
using UnityEngine;

namespace CardGameSystem
{
    public static class GameControlSettings
    {
        /// <summary>
        /// The key strings must stay as they are: changing one makes reads fall back to the default
        /// and ignore values saved under the old key.
        /// </summary>
        public static float CardDragThreshold
        {
            get { return PlayerPrefs.GetFloat("GCS_DragThreshold" , 0.5f  ); } 
            set { PlayerPrefs.SetFloat("GCS_DragThreshold" , value  ); }
        }




        public static bool AutoPlayWhenSolved
        {
            get { return PlayerPrefs.GetInt("GCS_AutoPlay" , 1  ) == 1; } 
            set { PlayerPrefs.SetInt("GCS_AutoPlay" , value ? 1 : 0  ); }
        }

        public static bool FastPlay
        {
            get { return PlayerPrefs.GetInt("GCS_FastPlay" , 0  ) == 1; } 
            set { PlayerPrefs.SetInt("GCS_FastPlay" , value ? 1 : 0  ); }
        }



        public static float AnimationSpeed
        {
            get { return PlayerPrefs.GetFloat("GCS_AnimationSpeed" , 0.5f  ); } 
            set { PlayerPrefs.SetFloat("GCS_AnimationSpeed" , value  ); }
        }

        public static bool WinAnimation
        {
            get { return PlayerPrefs.GetInt("GCS_WinAnimation" , 1  ) == 1; } 
            set { PlayerPrefs.SetInt("GCS_WinAnimation" , value ? 1 : 0  ); }
        }


        public static bool ShowGameInfo
        {
            get { return PlayerPrefs.GetInt("GCS_GameInfo" , 1  ) == 1; } 
            set { PlayerPrefs.SetInt("GCS_GameInfo" , value ? 1 : 0  ); }
        }

        public static bool LeftHand
        {
            get { return PlayerPrefs.GetInt("GCS_LeftHand" , 0  ) == 1; } 
            set { PlayerPrefs.SetInt("GCS_LeftHand" , value ? 1 : 0  ); }
        }



        public static float DeselectTime
        {
            get { return PlayerPrefs.GetFloat("GCS_DeleselectTime" , 0.2f  ); } 
            set { PlayerPrefs.SetFloat("GCS_DeleselectTime" , value  ); }
        }


        public static bool DragRotation
        {
            get { return PlayerPrefs.GetInt("GCS_DragRotation" , 1  ) == 1; } 
            set { PlayerPrefs.SetInt("GCS_DragRotation" , value ? 1 : 0  ); }
        }   
        /// <summary>
        /// A plain int with a default of 180; no range is enforced on write.
        /// </summary>
        public static int BackgroundOpaque
        {
            get { return PlayerPrefs.GetInt("GCS_BackgroundOpaque" , 180  ); } 
            set { PlayerPrefs.SetInt("GCS_BackgroundOpaque" , value  ); }
        }

        public static bool TouchMark
        {
            get { return PlayerPrefs.GetInt("GCS_TouchMark" , 1  ) == 1; } 
            set { PlayerPrefs.SetInt("GCS_TouchMark" , value ? 1 : 0  ); }
        }   

        public static bool AnimateCardThrow
        {
            get { return PlayerPrefs.GetInt("GCS_ThrowCard" , 0  ) == 1; } 
            set { PlayerPrefs.SetInt("GCS_ThrowCard" , value ? 1 : 0  ); }
        } 



    }

}
