// The game service login panel: shows the parts that Fields names (title, sign-up, forgotten email, Facebook,
// Twitter, optional login, info, close) for the social service that asked; the pressed GSLoginButton goes to the
// response (written from its caller LocalAutoService and GS_Login_UI's types).
using CyveTix.Game.UI;
using EldeTo.Social;
using UnityEngine;
using UnityEngine.UI;

namespace EldeTo
{
    public class GSLoginPanel : UIModalDialog
    {
        public static GSLoginPanelFields Fields = GSLoginPanelFields.All;
        public static ISocialService SocialService;

        public GameObject title;
        /// <summary>
        /// One button for each GSLoginButton, in its order.
        /// </summary>
        public Button[] buttons;

        /// <summary>
        /// The field that shows each button, in GSLoginButton order.
        /// </summary>
        static readonly GSLoginPanelFields[] buttonFields =
        {
            GSLoginPanelFields.ForgetEmail,
            GSLoginPanelFields.SignUp,
            GSLoginPanelFields.LoginFacebook,
            GSLoginPanelFields.LoginTwitter,
            GSLoginPanelFields.LoginOptional,
            GSLoginPanelFields.Info,
            GSLoginPanelFields.Close
        };

        public new static void Show()
        {
            var instance = UIElementList.CreateElement<GSLoginPanel>();
            if (instance != null)
            {
                instance.Open();
            }
        }

        private void Open()
        {
            base.Show();
        }

        protected override void Initialize()
        {
            title.SetActive((Fields & GSLoginPanelFields.Title) != 0);
            for (int n = 0; n < buttons.Length; n++)
            {
                int index = n;
                buttons[n].gameObject.SetActive((Fields & buttonFields[n]) != 0);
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
