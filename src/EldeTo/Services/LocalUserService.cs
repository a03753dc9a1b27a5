/*
 * Keeps a device-local user identity and serves promotion data. Login makes sure an installation
 * id exists in PlayerPrefs, loads or creates the UserProfile keyed by that id, records it under
 * this service's name and marks the service ready and logged in; Logout clears those flags again.
 * Initialize sets the static Instance and can wipe the stored id first. Promotions are fetched
 * from PromotionUrl in a coroutine, parsed from JSON, filtered to the requested store and cached
 * for 60 seconds for the lookup members, while Invite and Share always answer through the error
 * callback.
 */
namespace EldeTo.Services
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Social;
    using Promotion;

    /* **********************************************
     *  LocalUserService
     *  Allow service provider to store user data locally
     * ***********************************************/
    public class LocalUserService : MonoBehaviour, ISocialService, IPromotionService
    {
        //-- Public members
        public const string Name = "LocalUserService";
        /// <summary>
        /// Optional sprite assigned to the profile after each login.
        /// </summary>
        public Sprite UserImage;

        private UserProfile currentProfile = null;

        //-- Private members
        private bool isReady = false;
        private bool isInitialized = false;
        /// <summary>
        /// Set only by Login and cleared by Logout, independent of currentProfile.
        /// </summary>
        private bool isLoggedIn = false;

        /// <summary>
        /// When CleanInstall is set, Initialize erases the stored id, so the next Login creates a
        /// fresh one as on a first install.
        /// </summary>
        [Header("Test properties")]
        public bool CleanInstall;
        public string UserName = "Player";

        /// <summary>
        /// Assigned in Initialize and null until then.
        /// </summary>
        public static LocalUserService Instance { get; private set; }


        /// <summary>
        /// Returns if service is authenticating.
        /// </summary>
        public bool Authenticating { get { return false; } }

        /// <summary>
        /// Returns the name of the service, "LocalUserService"
        /// </summary>
        public string ServiceName { get { return Name; } }

        /// <summary>
        /// Gets and sets the users identifier.
        /// </summary>
        /// <value>The user identifier.</value>
        public string InstallationId
        {
            // Persisted in PlayerPrefs, so the id survives restarts; an empty string means none
            // has been created yet. The setter saves at once.
            get { return PlayerPrefs.GetString("SSLocalUser", string.Empty); }
            private set
            {
                PlayerPrefs.SetString("SSLocalUser", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Returns the currently logged in UserProfile
        /// </summary>
        public IUserProfile Profile
        {
            get { return currentProfile; }
        }

        /// <summary>
        /// Returns if the service is ready.
        /// </summary>
        public bool IsReady { get { return isReady; } }

        /// <summary>
        /// Returns if the service has been initialized.
        /// </summary>
        public bool IsInitialized { get { return isInitialized; } }

        /// <summary>
        /// Returns if profile is logged in.
        /// </summary>
        /// <param name="profile"></param>
        /// <returns>is user logged in with this profile, true or false.</returns>
        public bool IsUserLoggedIn(IUserProfile profile)
        {
            return profile != null && currentProfile == profile;
        }

        /// <summary>
        /// Is the service logged in
        /// </summary>
        public bool IsLoggedIn { get { return isLoggedIn; } }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="type">EldeTo Initializer type</param>
        /// <param name="setup">any project setup required</param>
        public void Initialize(Type type, Dictionary<string, string> setup = null)
        {
            // Acts only on the first call. Unlike isInitialized, isReady is not set here and
            // becomes true only on Login.
            if (!isInitialized)
            {
                if (CleanInstall)
                {
                    InstallationId = string.Empty;
                }

                Instance = this;
                isInitialized = true;
                BaseService<ISocialService>.CallInitializeSucceeded(this);
            }
        }

        /// <summary>
        /// Builds "ID", then the current tick count, then a four-digit random suffix. The integer
        /// Random.Range excludes its upper bound, giving 0 to 9998, and the "0000" format pads it,
        /// so 42 becomes "0042".
        /// </summary>
        private static string CreateInstallationId()
        {
            DateTime newDateTime = DateTime.Now;
            string installationId = "ID" + newDateTime.Ticks.ToString() + UnityEngine.Random.Range(0, 9999).ToString("0000");
            return installationId;
        }

        /// <summary>
        /// Login the local user, creating an installation id if none exists.
        /// </summary>
        /// <param name="resultCallback">result success callback </param>
        /// <param name="errorCallback">result error callback</param>
        public void Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // The id is created before resultCallback is checked, so even a Login without a
            // callback stores one.
            if(InstallationId == string.Empty)
            {
                InstallationId = CreateInstallationId();
            }

            // The profile is loaded and the flags are set only when a result callback is given;
            // otherwise the login state stays unchanged.
            if(resultCallback != null)
            {
                currentProfile = UserProfile.Get(InstallationId);
                currentProfile.ServiceName = Name;
                currentProfile.UserName = UserName;
                UserProfile.SetUserId(ServiceName, currentProfile.UserId);
                // Name is defaulted only when empty, so a name set by Rename survives later
                // logins, while UserName is overwritten every time.
                if(String.IsNullOrEmpty(currentProfile.Name))
                {
                    currentProfile.Name = UserName;
                }

                currentProfile.Save();
                LoadUserImage();

                isReady = true;
                isLoggedIn = true;
                resultCallback(new LoginResult { Profile = currentProfile });
            }
        }

        /// <summary>
        /// Does nothing unless both a profile and a sprite exist; CallProfileUpdated tells
        /// listeners the profile's picture changed.
        /// </summary>
        private void LoadUserImage()
        {
            if (currentProfile != null && UserImage != null)
            {
                currentProfile.UserSprite = UserImage;
                SocialService.CallProfileUpdated(currentProfile);
            }
        }

        /// <summary>
        /// Logout
        /// </summary>
        public void Logout()
        {
            // InstallationId is left in PlayerPrefs, so the next Login reuses the same profile.
            isReady = false;
            isLoggedIn = false;
            currentProfile = null;
        }

        ///////////////////////////////////////////////////// 
        //  IPromotionService
        [Header("Promotional properties")]
        public string PromotionUrl = String.Empty;
        /// <summary>
        /// Replaced only by a response that parses; read by Count, GetPromotionItem and
        /// GetPromotionItems.
        /// </summary>
        private List<PromotionItem> promotionItems = new List<PromotionItem>();
        /// <summary>
        /// MinValue makes the first LoadPromotions call always fetch.
        /// </summary>
        private DateTime promotionUpdated = DateTime.MinValue;
        void IPromotionService.LoadPromotions(DravodoreStore store, Action<PromotionResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // A new fetch starts when the last update was at least 60 seconds ago or nothing is
            // cached. Otherwise the cached list is returned without a request.
            if ((DateTime.Now - promotionUpdated).TotalSeconds >= 60 || promotionItems.Count == 0)
            {
                // For example, three items cached 30 seconds ago are returned as they are, while
                // after 60 seconds or more a new request is made.
                GetPromotionData(store, resultCallback, errorCallback);
            }
            else if (resultCallback != null)
            {
                resultCallback(new PromotionResult { promos = promotionItems.ToArray() });
            }
        }

        /// <summary>
        /// These members are implemented explicitly, so they can only be reached through an
        /// IPromotionService reference.
        /// </summary>
        int IPromotionService.Count { get { return promotionItems.Count; } }
        PromotionItem IPromotionService.GetPromotionItem(int index)
        {
            // An index outside the list returns null instead of throwing.
            if (index >= 0 && index < promotionItems.Count)
            {
                return promotionItems[index];
            }
            return null;
        }

        PromotionItem[] IPromotionService.GetPromotionItems(PromotionItemType type)
        {
            // Builds a new array on each call; it is empty when no cached item has that type.
            List<PromotionItem> list = new List<PromotionItem>();
            foreach (PromotionItem item in promotionItems)
            {
                if (item.Type == type)
                {
                    list.Add(item);
                }
            }

            return list.ToArray();
        }

        private void GetPromotionData(DravodoreStore store, Action<PromotionResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // The WWW request starts when it is constructed; the coroutine only waits for it to
            // finish and then handles the result.
            WWW www = new WWW(PromotionUrl);
            StartCoroutine(GetDataEnumerator(www, store, resultCallback, errorCallback));
        }

        private IEnumerator GetDataEnumerator(WWW www, DravodoreStore store, Action<PromotionResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // Resumes once the download has finished, so the callbacks fire on a later frame than
            // the LoadPromotions call.
            yield return www;

            if (www != null && String.IsNullOrEmpty(www.error) && www.text != null)
            {
                // A body that is empty even without a transport error is reported as
                // UnableToConnectToDatabase.
                if (!String.IsNullOrEmpty(www.text) && www.bytesDownloaded > 0)
                {
                    string textFromWeb = www.text;
                    try
                    {
                        // Parsing happens before the cache is cleared, so JSON that FromJson
                        // rejects leaves the earlier list and timestamp in place and reports
                        // InvalidJSONContent.
                        PromotionData data = JsonUtility.FromJson<PromotionData>(textFromWeb);
                        promotionItems.Clear();
                        promotionUpdated = DateTime.Now;
                        // Only items whose Store matches the requested store are cached, and items
                        // for other stores are dropped.
                        foreach (PromotionItem item in data.promos)
                        {
                            if (item.Store == store)
                            {
                                promotionItems.Add(item);
                            }
                        }

                        if (resultCallback != null)
                        {
                            resultCallback(new PromotionResult { promos = promotionItems.ToArray() });
                        }
                    }
                    catch (Exception ex)
                    {
                        if (errorCallback != null)
                        {
                            errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.InvalidJSONContent, ErrorMessage = "Invalid response: " + ex.Message });
                        }
                    }
                }
                else
                {
                    if (errorCallback != null)
                    {
                        errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.UnableToConnectToDatabase, ErrorMessage = "Response string was empty or null ptr." });
                    }
                }
            }
            else
            {
                // Passes on the transport's own error text when there is one, or a generic message
                // otherwise.
                string error = (!String.IsNullOrEmpty(www.error)) ? www.error : "Server response error.";
                if (errorCallback != null)
                {
                    errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.UnableToConnectToDatabase, ErrorMessage = error });
                }
            }
        }

        ///////////////////////////////////////////////////// 
        //  ISocialService
        public void Invite(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback)
        {
            // Invite and Share always report UnknownError and never call resultCallback.
            if(errorCallback != null)
            {
                errorCallback(new ServiceError { ErrorMessage = "Feature not supported.", ErrorCode = ServiceErrorCode.UnknownError });
            }
        }

        public void Share(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback)
        {
            if (errorCallback != null)
            {
                errorCallback(new ServiceError { ErrorMessage = "Feature not supported.", ErrorCode = ServiceErrorCode.UnknownError });
            }
        }

        /// <summary>
        /// Writes the new Name to the current profile and saves it, echoes the name back, then
        /// raises CallProfileUpdated so listeners see the change.
        /// </summary>
        public void Rename(string name, Action<string> resultCallback, Action<ServiceError> errorCallback)
        {
            currentProfile.Name = name;
            currentProfile.Save();

            if (resultCallback != null)
            {
                resultCallback(name);
            }

            SocialService.CallProfileUpdated(currentProfile);
        }
    }
}
