// The first login question: play locally (0) or log in to an account (1); the answer goes to the callback, and the
// "remember me" toggle sets whether the next start logs the chosen user in again (written from its caller
// LoginController2 and UserProfile.RememberLast).
using UnityEngine.Events;
using UnityEngine.UI;

namespace EldeTo.Login
{
    public class PFLoginOrPlay : PFMessagePanel
    {
        public Toggle rememberToggle;

        public static void Show(UnityAction<int> callback)
        {
            Create<PFLoginOrPlay>(null, null, null, callback);
        }

        protected override void Initialize()
        {
            base.Initialize();

            rememberToggle.isOn = UserProfile.RememberLast;
            rememberToggle.onValueChanged.AddListener((remember) => { UserProfile.RememberLast = remember; });
        }
    }
}
