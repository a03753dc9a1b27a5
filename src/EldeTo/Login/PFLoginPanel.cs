// The account panel: log in with a user name and password, sign up with an email too, or ask for a password reset.
// The entries go into the caller's data, and each request goes to the caller's handler with an action that ends the
// wait; the callback gets the closing value, -1 when closed without logging in (written from its caller LoginController2).
using System.Collections.Generic;
using CyveTix.Game.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EldeTo.Login
{
    public class PFLoginPanel : UIModalDialog
    {
        enum View
        {
            Login,
            SignUp,
            Forget
        }

        public static PFLoginPanel Instance { get; private set; }

        public TMP_InputField username;
        public TMP_InputField password;
        public TMP_InputField email;

        /// <summary>
        /// Sends the request of the view shown.
        /// </summary>
        public Button submitButton;
        public Button signUpButton;
        public Button forgetButton;
        public Button backButton;
        public Button closeButton;

        private UnityAction<UnityAction> onLogin;
        private UnityAction<UnityAction> onSignUp;
        private UnityAction<UnityAction> onForget;
        private Dictionary<string, string> data;
        private View view;

        public static void Show(UnityAction<UnityAction> login, UnityAction<UnityAction> signUp, UnityAction<UnityAction> forget,
            UnityAction<int> callback, Dictionary<string, string> data)
        {
            var instance = UIElementList.CreateElement<PFLoginPanel>();
            if (instance != null)
            {
                Instance = instance;
                instance.onLogin = login;
                instance.onSignUp = signUp;
                instance.onForget = forget;
                instance.data = data;
                instance.callbackResponse = callback;
                instance.Show();
            }
        }

        protected override void Initialize()
        {
            submitButton.onClick.AddListener(Submit);
            signUpButton.onClick.AddListener(ShowSignUpPanel);
            forgetButton.onClick.AddListener(ShowForgetPanel);
            backButton.onClick.AddListener(ShowLoginPanel);
            closeButton.onClick.AddListener(() => Close(-1));
            ShowLoginPanel();
        }

        public void ShowLoginPanel()
        {
            SetView(View.Login);
        }

        public void ShowSignUpPanel()
        {
            SetView(View.SignUp);
        }

        public void ShowForgetPanel()
        {
            SetView(View.Forget);
        }

        /// <summary>
        /// Log in asks for the user name and password, sign up for the email too, a password reset for the
        /// email only.
        /// </summary>
        private void SetView(View view)
        {
            this.view = view;
            username.gameObject.SetActive(view != View.Forget);
            password.gameObject.SetActive(view != View.Forget);
            email.gameObject.SetActive(view != View.Login);
            signUpButton.gameObject.SetActive(view == View.Login);
            forgetButton.gameObject.SetActive(view == View.Login);
            backButton.gameObject.SetActive(view != View.Login);
            submitButton.interactable = true;
        }

        /// <summary>
        /// The button waits until the handler has finished the request.
        /// </summary>
        private void Submit()
        {
            data["username"] = username.text;
            data["password"] = password.text;
            data["email"] = email.text;

            UnityAction<UnityAction> request = (view == View.Login) ? onLogin : (view == View.SignUp) ? onSignUp : onForget;
            if (request != null)
            {
                submitButton.interactable = false;
                request(() => { submitButton.interactable = true; });
            }
        }

        public void Close(int value)
        {
            SendResponse(value);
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
