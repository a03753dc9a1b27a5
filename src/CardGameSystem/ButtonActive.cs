/*
 * Switches a button between an enabled and a disabled look and registers each instance in a static
 * dictionary by GameObject name, so other code can toggle it with SetState. images must hold the
 * enabled sprite at 0 and the disabled one at 1.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CardGameSystem
{
    public class ButtonActive : MonoBehaviour
    {
        public Sprite[] images;

        private UnityEngine.UI.Image buttonImage;

        //リストで管理して呼び出しにより切り替えを行う
        public static Dictionary<string, ButtonActive> buttonList = new Dictionary<string, ButtonActive>();

        private bool enable = true;
        public bool Enable
        {
            get
            {
                return enable;
            }
            set
            {
                if (value != enable)
                {
                    enable = value;
                    gameObject.GetComponent<UnityEngine.UI.Button>().enabled = enable;
                    buttonImage.sprite = enable ? images[0] : images[1];
                }
            }
        }

        private void OnDestroy()
        {
            // Clears the whole shared registry, not just this entry, so destroying any one button
            // unregisters all of them.
            buttonList.Clear();
        }

        private void Awake()
        {
            buttonImage = GetComponent<UnityEngine.UI.Image>();
            buttonImage.sprite = enable ? images[0] : images[1];

            // Dictionary.Add throws if a button with the same name is already registered.
            buttonList.Add(this.name, this);
        }

        /// <summary>
        /// Unknown names are ignored, and setting the current state again does nothing.
        /// </summary>
        public static void SetState(string button, bool state)
        {
            if (buttonList.ContainsKey(button))
            {
                buttonList[button].Enable = state;
            }
        }
    }
}
