/*
 * Provides a local login option through the social and login service interfaces. Initialize marks
 * the service as initialized once and announces success to BaseService. Login configures and shows
 * the login panel with this service attached, and the callbacks it receives are not called here.
 * Invite, Share and Rename report an UnknownError saying the feature is not supported, through the
 * error callback when one is given.
 */
using System.Collections.Generic;
using UnityEngine;
using EldeTo.Social;

namespace EldeTo.Services
{
    public class LocalAutoService : MonoBehaviour, ISocialService, ILoginService
    {
        public const string Name = "LocalAutoService";

        private UserProfile currentProfile;

        private bool isReady;
        private bool isInitialized;
        private bool isLoggedIn;

        public IUserProfile Profile { get { return currentProfile; } }
        public string ServiceName { get { return Name; } }

        public bool IsReady { get { return isReady; } }
        public bool IsInitialized { get { return isInitialized; } }

        /// <summary>
        /// True only for the exact profile object held as current, so a null profile never counts
        /// as logged in.
        /// </summary>
        public bool IsUserLoggedIn(IUserProfile profile)
        {
            return profile != null && currentProfile == profile;
        }

        public bool IsLoggedIn { get { return isLoggedIn; } }

        public bool Authenticating
        {
            get { return false; }
        }

        public void Initialize(System.Type type, Dictionary<string, string> setup = null)
        {
            // Calls after the first do nothing, so success is announced only once.
            if (isInitialized == false)
            {
                isInitialized = true; // important to set before invoke InitilaizeSucceeded callback!
                BaseService<ISocialService>.CallInitializeSucceeded(this);
            }
        }

        public void Login(System.Action<LoginResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            // The panel is driven through static fields, so they are set before Show; the combined
            // flags choose which panel elements appear.
            GSLoginPanel.Fields = GSLoginPanelFields.Title | GSLoginPanelFields.SignUp | GSLoginPanelFields.ForgetEmail | GSLoginPanelFields.Info | GSLoginPanelFields.Close;
            GSLoginPanel.SocialService = this;
            GSLoginPanel.Show();
        }

        public void Logout()
        {
        }

        public void Invite(Dictionary<string, string> data, System.Action resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (errorCallback != null)
            {
                errorCallback(new ServiceError { ErrorMessage = "Feature not supported.", ErrorCode = ServiceErrorCode.UnknownError });
            }
        }

        public void Share(Dictionary<string, string> data, System.Action resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (errorCallback != null)
            {
                errorCallback(new ServiceError { ErrorMessage = "Feature not supported.", ErrorCode = ServiceErrorCode.UnknownError });
            }
        }

        public void Rename(string name, System.Action<string> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (errorCallback != null)
            {
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.UnknownError, ErrorMessage = "Feature not supported." });
            }
        }
    }
}
