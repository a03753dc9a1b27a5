using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using EldeTo.Social;
using IBaseService = EldeTo.IBaseService;

namespace EldeTo.Services
{
    /// <summary>
    /// This is implementation of TwitterService which the platform run in a mode of twitter platform.
    /// </summary>
    public class TwitterService : MonoBehaviour, ISocialService
    {
        /// <summary>
        /// Registered service name; ServiceName returns it, so it identifies this service to
        /// callers.
        /// </summary>
        public const string Name = "TwitterService";

        #region Private Variables

        private bool isReady;

        private bool isInitialized;

        /// <summary>
        /// Store local user profile information
        /// </summary>
        private UserProfile currentProfile;

        #endregion


        #region ISocialService
        public bool IsUserLoggedIn(IUserProfile profile)
        {
            // Reference equality: true only for the exact profile object this service holds, and
            // false for a null profile.
            return ((profile != null) && (currentProfile == profile));
        }

        /// <summary>
        /// Returns true if the user is authenticated.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                // Always false, so callers that check IsLoggedIn never treat this service as
                // signed in, even after Initialize.
                return false;
            }
        }

        /// <summary>
        /// Returns true if this service is ready to be use.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return isReady;
            }
        }

        /// <summary>
        /// Returns true if Initialize() is called.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return isInitialized;
            }
        }

        /// <summary>
        /// Returns base profile
        /// </summary>
        public IUserProfile Profile
        {
            get { return currentProfile; }
        }

        /// <summary>
        /// Returns true if in the middle of authentication process.
        /// </summary>
        public bool Authenticating
        {
            get
            {
                // Always false, so callers are never told that a login is in progress.
                return false;
            }
        }
        #endregion


        #region IBaseService

        /// <summary>
        /// Returns the name of the service.
        /// </summary>
        public string ServiceName
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Initialize the service before it can be used.
        /// </summary>
        public void Initialize(System.Type type, Dictionary<string, string> setup = null)
        {
            if(!isInitialized)
            {
                // Guarded so that repeated calls fire CallInitializeSucceeded only once; IsReady
                // stays false because isReady is never set here.
                isInitialized = true;

                BaseService<ISocialService>.CallInitializeSucceeded(this);
            }
        }
        #endregion

        /// <summary>
        /// Neither callback is ever invoked, so a caller waiting on the login result gets no reply.
        /// </summary>
        public void Login(System.Action<LoginResult> resultCallback, System.Action<ServiceError> errorCallback)
        {

        }

        public void Logout()
        {
        }

        public void Invite(Dictionary<string, string> data, System.Action resultCallback, System.Action<ServiceError> errorCallback)
        {
            // Invite, Share and Rename all report UnknownError through errorCallback, and do
            // nothing when it is null.
            if (errorCallback != null)
            {
                errorCallback(new ServiceError()
                {
                    ErrorMessage = "Feature not supported.",
                    ErrorCode = ServiceErrorCode.UnknownError
                });
            }
        }

        public void Share(Dictionary<string, string> data, System.Action resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (errorCallback != null)
            {
                errorCallback(new ServiceError()
                {
                    ErrorMessage = "Feature not supported.",
                    ErrorCode = ServiceErrorCode.UnknownError
                });
            }
        }

        public void Rename(string name, System.Action<string> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (errorCallback != null)
            {
                errorCallback(new ServiceError()
                {
                    ErrorMessage = "Feature not supported.",
                    ErrorCode = ServiceErrorCode.UnknownError
                });
            }
        }
    }
}
