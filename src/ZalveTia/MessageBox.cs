/*
 * Modal dialog showing a title, a message and one to four buttons, each reporting its zero-based
 * slot through the callback. Show creates an instance from UIElementList, stores the strings in a
 * DialogData and then shows it. Initialize reads that DialogData to label, style and wire the
 * buttons and to size the box panel. The static ButtonColors and TitleColor, when set, apply to
 * every box initialized afterwards.
 */
using CyveTix.Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZalveTia
{
  public class MessageBox : UIModalDialog, IRectTransformUpdate
  {
        public TextMeshProUGUI title;
        public TextMeshProUGUI message;
        public Button[]        buttons;
        public RectTransform   boxPanel_RT;
        public RectTransform   buttonPanel_RT;
        public RectTransform   messagePanel_RT;
        public Sprite[]        sprites;
        public Image           titleImage;
        public Image           buttonPanelImage;
        /// <summary>
        /// Show sets this field; Initialize dereferences it without a null check.
        /// </summary>
        private DialogData     data;
        /// <summary>
        /// These are static, so once set they affect every later box. While they are null, the
        /// prefab's own colors are kept.
        /// </summary>
        public  static Color[] ButtonColors;
        public  static Color?  TitleColor;

        //--[ Static Functions ]-------------
        public static void Show(string title, string message, string[] buttons, UnityAction<int> callback = null)
        {
            // Requests with a null title, or with no buttons or more than four, are dropped with
            // no dialog and no callback. The buttons array itself must not be null.
            if (title!=null && buttons.Length>0 && buttons.Length<5)
            {
                var instance = UIElementList.CreateElement<MessageBox>();
                if (instance!=null)
                {
                    instance.data             = new DialogData(title, message, buttons);
                    instance.callbackResponse = callback;
                    instance.Show();
                }
            }
        }

        protected override void HideDialog()
        {
            // Hiding only clears the animator's Visible flag. Without an animator, nothing happens
            // here.
            if (animator!=null)
            {
                animator.SetBool("Visible", false);
            }
        }

        protected override void Initialize()
        {
            // There is one action per button slot, and each sends its own index to SendResponse.
            // The loop below expects the buttons array to hold at least four entries.
            UnityAction[] actions = new UnityAction[]
            {
                () => SendResponse(0),
                () => SendResponse(1),
                () => SendResponse(2),
                () => SendResponse(3),
            };
            //--
            for (int n = 0; n<4; n++)
            {
                var button = buttons[n];
                // Listeners are cleared first, so a slot never keeps an action from an earlier
                // setup.
                button.onClick.RemoveAllListeners();
                if (n<data.buttons.Length)
                {
                    button.gameObject.SetActive(true);
                    var text = button.transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>();
                    if (text!=null)
                    {
                        text.text = data.buttons[n];
                    }

                    var image = button.GetComponent<Image>();
                    if (image!=null)
                    {
                        // The sprite is chosen by position: 3 for a lone button, 0 for the first
                        // of several, 2 for the last and 1 for any in between. For example, three
                        // buttons get 0, 1 and 2, and two buttons get 0 and 2.
                        int index = 0;
                        if (n==0)
                        {
                            index = data.buttons.Length==1 ? 3 : 0;
                        }
                        else
                        {
                            index = n==data.buttons.Length - 1 ? 2 : 1;
                        }

                        image.sprite = sprites[index];
                        if (ButtonColors!=null)
                        {
                            // Colors cycle through ButtonColors by slot. With two colors, buttons
                            // 0 and 2 share the first color.
                            index       = n%ButtonColors.Length;
                            image.color = ButtonColors[index];
                        }
                    }

                    button.onClick.AddListener(actions[n]);
                }
                else
                {
                    // Slots beyond the requested count are hidden and have no listener.
                    button.gameObject.SetActive(false);
                }
            }

            if (TitleColor!=null)
            {
                titleImage.color = (Color) TitleColor;

            }
            // A null title or message is displayed as empty text.
            title.text             = data.title!=null ? data.title : string.Empty;
            message.text           = data.message!=null ? data.message : string.Empty;
            // The box height is the button panel height plus the message panel height plus a fixed
            // 120. For example, 80 and 200 give 400.
            int heigh              = (int) (buttonPanel_RT.sizeDelta.y + messagePanel_RT.sizeDelta.y);
            boxPanel_RT.sizeDelta = new Vector2(boxPanel_RT.sizeDelta.x, 120 + heigh);
        }

        //--[ IRectTransform ]---------------
        public void UpdateTransform()
        {
            // Recomputes the same height as Initialize from the panels' current sizes.
            int heigh              = (int) (buttonPanel_RT.sizeDelta.y + messagePanel_RT.sizeDelta.y);
            boxPanel_RT.sizeDelta = new Vector2(boxPanel_RT.sizeDelta.x, 120 + heigh);
        }
        //--[ Utility ]---------------
        private void RemoveListeners()
        {
            for (int n = 0; n<3; n++)
            {
                buttons[n].onClick.RemoveAllListeners();
            }

        }
        //--[ Support Class ]----------
        class DialogData
        {
            /// <summary>
            /// These fields hold Show's arguments as given, with the buttons array kept by
            /// reference, until Initialize reads them.
            /// </summary>
            public string    title;
            public string    message;
            public string[] buttons;

            public DialogData(string title, string message, string[] buttons)
            {
                this.title   = title;
                this.message = message;
                this.buttons = buttons;
            }
        }
    }
}
