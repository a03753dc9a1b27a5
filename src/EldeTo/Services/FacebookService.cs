using UnityEngine;

namespace EldeTo.Services
{
    public class FacebookService : MonoBehaviour
    {
        public const string Name = "FacebookService";
    }

    // A cross-platform, easy to implement link to your Facebook page, can be called as follows:
    // FacebookSimple.OpenFacebookPage(pageId);
    public static class FacebookSimple
    {
        public static bool FacebookAppInstalled { get { return ServiceUtility.CanOpenUrl("fb://"); } }

        public static void OpenFacebookPage(string id)
        {
            if (FacebookAppInstalled)
            {
                Application.OpenURL("fb://profile/" + id);
            }
            else
            {
                Application.OpenURL("https://www.facebook.com/" + id);
            }
        }
    }
}
