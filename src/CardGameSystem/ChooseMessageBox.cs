/*
 * Modal message box with a title, a message and up to three buttons. Show stores the strings and
 * callback, Initialize fills the texts and builds the buttons, and each button reports its
 * position through SendResponse.
 */
using CyveTix.Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class ChooseMessageBox : UIModalDialog
    {
        public TextMeshProUGUI textTitle;
        public TextMeshProUGUI textMessage;
        public ChooseBoxButton buttonPrefab;
        public Transform ButtonContent;
        private string title;
        private string message;
        private string[] buttons;

        /// <summary>
        /// The callback defaults to null, so a caller may show the box without listening for the
        /// answer.
        /// </summary>
        public static ChooseMessageBox Show(string title, string message, string[] buttons, UnityAction<int> callback = null)
        {
            var dialog = UIElementList.CreateElement<ChooseMessageBox>();
            if (dialog != null)
            {
                dialog.title = title;
                dialog.message = message;
                dialog.buttons = buttons;
                dialog.callbackResponse = callback;
                dialog.Show();
            }

            return dialog;
        }

        protected override void HideDialog()
        {
            animator.SetBool("Visible", false);
        }

        protected override void Initialize()
        {
            // Null or empty strings leave the prefab's text unchanged.
            if (!string.IsNullOrEmpty(title))
            {
                textTitle.text = title;
            }

            if (!string.IsNullOrEmpty(message))
            {
                textMessage.text = message;
            }

            CreateButtons();
        }

        private void CreateButtons()
        {
            // Buttons answer 0, 1 and 2 by position. Labels past the third are dropped.
            var events = new UnityAction[]
            {
                () => { SendResponse(0); },
                () => { SendResponse(1); },
                () => { SendResponse(2); },
            };
            int max = buttons.Length > 3 ? 3 : buttons.Length;
            for (int i = 0; i < max; ++i)
            {
                var go = Instantiate(buttonPrefab);
                go.Text = buttons[i];
                var button = go.GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(events[i]);
                go.transform.SetParent(ButtonContent, false);
            }
        }

        private void Selected(int index)
        {
            SendResponse(index);
        }

        public void MoreGames()
        {
            // Sends -2, a value none of the buttons produce.
            SendResponse(-2);
        }
    }
}
