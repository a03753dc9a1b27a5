// The login panels' message box: a title, a message and its buttons; the index of the pressed button goes to the
// callback (written from its callers LoginController2 and PlayFabService).
using CyveTix.Game.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EldeTo.Login
{
    public class PFMessagePanel : UIModalDialog
    {
        public TextMeshProUGUI title;
        public TextMeshProUGUI message;
        public Button[] buttons;

        private string titleText;
        private string messageText;
        private string[] buttonTexts;

        public static void Show(string title, string message, string[] buttons, UnityAction<int> callback)
        {
            Create<PFMessagePanel>(title, message, buttons, callback);
        }

        /// <summary>
        /// Null texts keep the prefab's own; without button texts every button of the prefab is shown
        /// with its own label.
        /// </summary>
        protected static T Create<T>(string title, string message, string[] buttons, UnityAction<int> callback) where T : PFMessagePanel
        {
            var instance = UIElementList.CreateElement<T>();
            if (instance != null)
            {
                instance.titleText = title;
                instance.messageText = message;
                instance.buttonTexts = buttons;
                instance.callbackResponse = callback;
                instance.Show();
            }
            return instance;
        }

        protected override void Initialize()
        {
            if (title != null && titleText != null)
                title.text = titleText;
            if (message != null && messageText != null)
                message.text = messageText;

            for (int n = 0; n < buttons.Length; n++)
            {
                int index = n;
                if (buttonTexts != null)
                {
                    buttons[n].gameObject.SetActive(n < buttonTexts.Length);
                    if (n < buttonTexts.Length)
                        buttons[n].GetComponentInChildren<TextMeshProUGUI>().text = buttonTexts[n];
                }
                buttons[n].onClick.AddListener(() => SendResponse(index));
            }
        }

        protected override void HideDialog()
        {
            if (animator != null)
            {
                animator.SetBool("Visible", false);
            }
        }
    }
}
