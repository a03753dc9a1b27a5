/*
 * Animates one digit of a number display: setting Value starts a vertical flip that squashes the
 * digit to zero height and back over a quarter second.
 */
using UnityEngine;
using UnityEngine.UI;

using CardGameSystem;
using CardGameSystem.Theme;


namespace CardGameSystem.UI
{
    public class Number : MonoBehaviour
    {
        Image image;
        
        /// <summary>
        /// cNumber is the value the flip has finished at, nNumber the target; while they differ
        /// Update keeps animating.
        /// </summary>
        int cNumber;
        int nNumber;
        int iNumber;
        float Timer;

        public int Value
        {
            get { return nNumber; }
            set { if(value != nNumber)
                {
                    nNumber = value;
                    // Resetting the timer restarts the flip, including when the value changes
                    // mid-flip.
                    Timer = 0;
                    
                }
            }
        }

        public bool Draw
        {
            // Draw and Sprite use the Image fetched in Start, so they need Start to have run
            // first.
            get { return image.enabled; }
            set { image.enabled = value; }
        }

        public Sprite Sprite
        {
            get { return image.sprite; }
            set { image.sprite = value; }
        }

        private void OnDestroy()
        {
            ThemeManager.ThemeChanged -= ThemeManager_ThemeChanged;
        }

        private void Start()
        {
            image = GetComponent<Image>();
            // The theme subscription made here is removed in OnDestroy so a static event does not
            // keep a reference to a destroyed object.
            ThemeManager.ThemeChanged += ThemeManager_ThemeChanged;
        }

        private void ThemeManager_ThemeChanged()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if(cNumber != nNumber)
            {
                // The timer advances four units per second and is clamped to 1, so a full flip
                // takes 0.25 seconds.
                Timer = Mathf.Clamp(Timer + Time.deltaTime * 4,0,1);
                // Height follows 1 - |sin(Timer*180°)|: Timer 0 gives 1, 0.5 gives 0 (fully
                // squashed), 1 gives 1 again.
                float v = Mathf.Abs(Mathf.Sin(0.017453292f * (Timer * 180)));
                float s = 1f - v;

                transform.localScale = new Vector3(1,s,1);

                // iNumber switches at the halfway point, when the digit is flattest.
                if(iNumber != nNumber && Timer > .5f)
                {
                    iNumber = nNumber;
                }

                // The clamp makes Timer exactly 1 at the end, so this equality ends the flip.
                if(Timer == 1)cNumber = nNumber;
                
            }
        }
    }
}
