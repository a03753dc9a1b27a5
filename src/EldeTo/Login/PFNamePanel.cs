// The rename panel: the player types a new name, which the selected social service stores; the callback gets 1
// when the name was changed, 0 when cancelled (written from its callers LoginController2 and LoginController).
using CyveTix.Game.UI;
using EldeTo.Social;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EldeTo.Login
{
    public class PFNamePanel : UIModalDialog
    {
        public TMP_InputField nameField;
        public Button okButton;
        public Button cancelButton;

        public static void Show(UnityAction<int> callback)
        {
            var instance = UIElementList.CreateElement<PFNamePanel>();
            if (instance != null)
            {
                instance.callbackResponse = callback;
                instance.Show();
            }
        }

        protected override void Initialize()
        {
            // Starts from the current name.
            if (SocialService.Profile != null)
                nameField.text = SocialService.Profile.Name;

            okButton.onClick.AddListener(Rename);
            cancelButton.onClick.AddListener(() => SendResponse(0));
        }

        private void Rename()
        {
            okButton.interactable = false;
            SocialService.Rename(nameField.text,
                (name) =>
                {
                    SendResponse(1);
                },
                (error) =>
                {
                    PFMessagePanel.Show("Rename Error", error.ErrorMessage, new string[] { "OK" },
                        (response) =>
                        {
                            okButton.interactable = true;
                        }
                    );
                }
            );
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
