using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using EldeTo.Gamer;
using EldeTo.Social;
using System.IO;
using CyveTix.Game.UI;
using ZalveTia;
using CyveTix.Extensions;
using GooglePlayGames;

#if UNITY_ANDROID
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
#endif

namespace EldeTo.Services
{
    /// <summary>
    /// This is implementation of SocialGameService that handle gamers profile/social features and its process.
    /// </summary>
    public class SocialGameService : MonoBehaviour, ISocialService, IGamerService
    {
        #region Public Properties

        /// <summary>
        /// Predefined string name of the service that operates the process.
        /// </summary>
        public const string Name = "SocialGameService";

        /// <summary>
        /// Unique id key which for all keys such as achievement id, leaderboard id etc. 
        /// </summary>
        public string Key = string.Empty;

        /// <summary>
        /// Default image used when failed to load user profile image
        /// </summary>
        [Tooltip("Use this image as profile image when failed to load valid profile image.")]
        public Sprite UserImage;

        [Header("Login properties")]

        /// <summary>
        /// Time in second to cancel authentication that delay or not response in time.
        /// </summary>
        [Tooltip("How long waited before timed out login process")]
        public int AuthenticationTimedOut = 15;

        /// <summary>
        /// Log in with the last saved user profile when the login fails.
        /// </summary>
        [Tooltip("Automatically login with latest gamer profile, when login fails!")]
        public bool UseOfflineUserLogin = true;

        #endregion

        #region Private Variables

        private float mLoginTime;

        private bool mPaused;

        private bool isReady;

        private bool isInitialized;

        private bool mAuthenticating;

        private bool mAchievementLoaded;

        /// <summary>
        /// Hold LoginResult callback
        /// </summary>
        private System.Action<LoginResult> mResultCallback;

        /// <summary>
        /// Hold ServiceError callback
        /// </summary>
        private System.Action<ServiceError> mErrorCallback;

        /// <summary>
        /// Store local user profile information
        /// </summary>
        private UserProfile currentProfile;

        #endregion

        #region Private Properties

        /// <summary>
        /// The initialized instance of this service.
        /// </summary>
        public static SocialGameService Instance { get; private set; }

        /// <summary>
        /// List of achievements to be reported its progress
        /// </summary>
        private IAchievement[] mAchievements = null;

        #endregion

        #region Helper Methods

        /// <summary>
        /// Convert shared id to local user id
        /// </summary>
        public string ConvertToUserId(string userId)
        {
            return string.IsNullOrEmpty(Key) ? userId : userId.Replace(Key, string.Empty);
        }

        /// <summary>
        /// Convert local user id to shared id 
        /// </summary>
        public string ConvertToSecuId(string userId)
        {
            return string.IsNullOrEmpty(Key) ? userId : Key + userId;
        }

        /// <summary>
        /// Check whether the user id is valid to use
        /// </summary>
        private bool IsValidUserId(string userId)
        {
            // empty string will result to false
            if (string.IsNullOrEmpty(userId))
            {
                return false;
            }
            // string zero is not a valid user id
            if (string.Equals("0", userId))
            {
                return false;
            }
            return true;
        }

        #endregion

        #region IAuthenticationService

        /// <summary>
        /// Check whether there is a valid logged in social service system user present. 
        /// </summary>
        private bool HasLocalUser
        {
            get
            {
                return UnityEngine.Social.localUser != null ? IsValidUserId(UnityEngine.Social.localUser.id) : false;
            }
        }

        /// <summary>
        /// Check whether the current local user is logged in (authenticated) into the social service system.
        /// </summary>
        private bool HasLocalUserAuthenticated
        {
            get
            {
                return HasLocalUser ? UnityEngine.Social.localUser.authenticated : false;
            }
        }

        /// <summary>
        /// Get local user id (from social service system)
        /// </summary>
        private string LocalUserId
        {
            get
            {
                return HasLocalUser ? UnityEngine.Social.localUser.id : "-";
            }
        }

        public bool IsUserLoggedIn(IUserProfile profile)
        {
            return ((profile != null) && (currentProfile == profile));
        }

        /// <summary>
        /// Returns true if the user is authenticated.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                return currentProfile == null ? false : true;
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
        /// Returns true if in the middle of authentication process.
        /// </summary>
        public bool Authenticating
        {
            get
            {
                return mAuthenticating;
            }
        }

        #endregion

        #region ILoginService

        /// <summary>
        /// Returns base profile
        /// </summary>
        public IUserProfile Profile
        {
            get { return currentProfile; }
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
                Instance = this;

                isInitialized = true;
                isReady = true;

                BaseService<ISocialService>.CallInitializeSucceeded(this);
                BaseService<IGamerService>.CallInitializeSucceeded(this);
            }
        }

        #endregion

        #region ISocialService

        /// <summary>
        /// Login with social service (if any).
        /// </summary>
        public void Login(System.Action<LoginResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (mAuthenticating)
            {
                if (errorCallback != null)
                {
                    errorCallback(new ServiceError()
                    {
                        ErrorCode = ServiceErrorCode.LoginProcessNotFinished,
                        ErrorMessage = "Authentication is not finished yet!."
                    });
                }
            }
            else
            if (IsLoggedIn && HasLocalUser)
            {
                // already logged in, no need to authenticate again
                if(resultCallback != null)
                {
                    currentProfile = UserProfile.Get(UnityEngine.Social.localUser.id);
                    currentProfile.ServiceName = Name;
                    currentProfile.UserName = UnityEngine.Social.localUser.userName;
                    currentProfile.Name = currentProfile.UserName;
                    currentProfile.Save();
                    UserProfile.SetUserId(ServiceName, currentProfile.UserId);
                    StartCoroutine(LoadUserImage());
                    resultCallback(new LoginResult()
                    {
                        Profile = currentProfile
                    });
                }
            }
            else
            {
                // use the GPGS V2 login process
                PlayGamesPlatform.DebugLogEnabled = true;
                PlayGamesPlatform.Activate();
                
                mAuthenticating = true;
                mLoginTime = 0f;
                mResultCallback = resultCallback;
                mErrorCallback = errorCallback;

                UnityEngine.Social.localUser.Authenticate((success, error) =>
                {
                    if (mAuthenticating)
                    {
                        mAuthenticating = false;

                        if (success || UnityEngine.Social.localUser.authenticated)
                        {
                            currentProfile = UserProfile.Get(UnityEngine.Social.localUser.id);
                            currentProfile.ServiceName = Name;
                            currentProfile.UserName = UnityEngine.Social.localUser.userName;
                            currentProfile.Name = currentProfile.UserName;
                            currentProfile.Save();
                            UserProfile.SetUserId(ServiceName, currentProfile.UserId);
                            StartCoroutine(LoadUserImage());
                            if(resultCallback != null)
                            {
                                resultCallback(new LoginResult()
                                {
                                    Profile = currentProfile
                                });
                            }
                        }
                        else
                        {
                            Debug.Log("SocialGameService.Login() - failed for reason: " + (error != null ? error : "Unknown"));
                            LoginLastUser(resultCallback, errorCallback);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Use to load lastuser profile from time to time when login fail.
        /// </summary>
        private void LoginLastUser(System.Action<LoginResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            // check UserProfile whether there were any last UserProfile being saved
            IUserProfile p = UserProfile.GetUserProfile(ServiceName);
            if ((p != null) && (UseOfflineUserLogin))
            {
                currentProfile = UserProfile.Get(p.UserId);
                LoadProfileImage(currentProfile);
                resultCallback(new LoginResult()
                {
                    Profile = currentProfile
                });
            }
            else
            if (errorCallback != null)
            {
                errorCallback(new ServiceError()
                {
                    ErrorCode = ServiceErrorCode.ServiceNotReady,
                    ErrorMessage = "User login failed."
                });
            }
        }


        /// <summary>
        /// Get user image path
        /// </summary>
        private string GetImagePath(string userId)
        {
            string encodeId = userId.Encode();
            return Path.Combine(Application.persistentDataPath, "UserImage" + encodeId + ".png");
        }


        /// <summary>
        /// Save user image
        /// </summary>
        private void SaveProfileImage(UserProfile profile)
        {
            if(profile.UserSprite != null)
            {
                var image = profile.UserSprite;
                File.WriteAllBytes(GetImagePath(profile.UserId), image.texture.EncodeToPNG());
            }
        }


        /// <summary>
        /// Load saved user Image
        /// </summary>
        private void LoadProfileImage(UserProfile profile)
        {
            if (File.Exists(GetImagePath(profile.UserId)))
            {
                Texture2D image = new Texture2D(1, 1);
                image.LoadImage(File.ReadAllBytes(GetImagePath(profile.UserId)));
                profile.UserSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
            }
        }


        private bool IsImageValid(Texture2D image)
        {
            // Google Play Services returns a 76x76 placeholder texture ("unknown_doge.png") when loading fails,
            // so images of that size or smaller are treated as invalid.
            if (image == null || (image.width <= 76 || image.height <= 76))
                return false;
            return true;
        }

        /// <summary>
        /// Load user image from user profile and save it locally
        /// </summary>
        private IEnumerator LoadUserImage()
        {
            while (UnityEngine.Social.localUser.image == null)
            {
                yield return null;
            }

            if(currentProfile != null)
            {
                var image = UnityEngine.Social.localUser.image;
                if (IsImageValid(image))
                {
                    currentProfile.UserSprite = Sprite.Create(UnityEngine.Social.localUser.image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                    SaveProfileImage(currentProfile);
                }
                else
                {
                    currentProfile.UserSprite = UserImage;
                }
                SocialService.CallProfileUpdated(currentProfile);
            }
            else
            {
                Debug.Log("SocialGameService socialProfile not found");
            }
        }

        public void Logout()
        {
            ((PlayGamesPlatform)UnityEngine.Social.Active).SignOut();
            currentProfile = null;
        }

        public void Invite(Dictionary<string, string> data, System.Action resultCallback, System.Action<ServiceError> errorCallback)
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

        /// <summary>
        /// Convert float value to long value
        /// </summary>
        private long FloatToLong(int decimals, float value)
        {
            switch (decimals)
            {
                case 0:
                    {
                        return (long)value;
                    }
                case 1:
                    {
                        return (long)Mathf.Round(value * 10f);
                    }
                case 2:
                    {
                        return (long)Mathf.Round(value * 100f);
                    }
                case 3:
                    {
                        return (long)Mathf.Round(value * 1000f);
                    }
                case 4:
                    {
                        return (long)Mathf.Round(value * 10000f);
                    }
            }

            return (long)value;
        }

        public void ReportScore(string id, System.Double score, System.Action<bool> callback = null)
        {
            // whether the score should be submitted
            bool canSubmit = true;
            // check game settings
            if (GamerSettings.Settings != null)
            {
                // find leaderboard
                Leaderboard l = GamerSettings.Settings.GetLeaderboard(id);
                if (l != null)
                {
                    // check value range?
                    if (l.Clamp)
                    {
                        score = Mathf.Clamp((float)score, l.MinValue, l.MaxValue);
                    }
                    // get service-specific ids
                    EldeTo.Social.ServiceSpecificData d = l.GetServiceData(GamerSettings.Settings.ActiveService);
                    if ((d != null) && (!string.IsNullOrEmpty(d.Id)))
                    {
                        long s = FloatToLong(l.Decimals, (float)score);
                        // check condition
                        if (l.Submit == ScoreSubmit.Better)
                        {
                            // check whether the current score is better
                            int best = PlayerPrefs.GetInt(l.Id, 0);
                            switch (l.SortOrder)
                            {
                                case ScoreSortOrder.HighToLow:
                                    canSubmit = (s >= best);
                                    break;
                                case ScoreSortOrder.LowToHigh:
                                    canSubmit = (s <= best);
                                    break;
                            }
                        }
                        // notify score
                        if (GamerSettings.Settings.ShowNotifications)
                        {
                            NotifyPanel.Show("ReportScore(" + id + "|" + (d.Id) + ") [" + s.ToString() + "]", UINotification.NotifyPosition.Bottom, 2);
                        }
                        // submit a score
                        if (canSubmit)
                        {
                            if (HasLocalUser && IsLoggedIn)
                            {
                                UnityEngine.Social.ReportScore(s, d.Id, (success) =>
                                {
                                    if (success)
                                    {
                                        l.Value = (float)score;
                                    }
                                    if (callback != null)
                                        callback(success);
                                });
                            }
                            else if (callback != null)
                                callback(false);
                            return;
                        }
                    }
                }
            }

            if (callback != null)
                callback(false);
        }

        private float Percentage(float value, float min, float max)
        {
            float v = Mathf.Clamp(value, min, max);
            float p = ((v - min) / (max - min)) * 100f;
            return p;
        }

        public void ReportProgress(string id, float value, System.Action<bool> callback = null)
        {
            // check game settings
            if (GamerSettings.Settings != null)
            {
                Achievement a = GamerSettings.Settings.GetAchievement(id);
                if (a != null)
                {
                    EldeTo.Social.ServiceSpecificData d = a.GetServiceData(GamerSettings.Settings.ActiveService);
                    if (d != null)
                    {
                        float perc = Percentage(value, a.MinValue, a.MaxValue);
                        // check whether the percentage is going up
                        float oldperc = a.Percentage;
                        if ((perc > oldperc) || (oldperc == 0f))
                        {
                            // report the progress
                            if (GamerSettings.Settings.ShowNotifications)
                            {
                                NotifyPanel.Show("ReportProgress(" + id + "|" + (d.Id) + ") [" + ((int)perc).ToString() + " %]", UINotification.NotifyPosition.Bottom, 2);
                            }

                            if ((a.Submit == AchievementSubmit.Always) || ((a.Submit == AchievementSubmit.Complete) && (perc == 100f)))
                            {
                                if (HasLocalUser && IsLoggedIn)
                                {
                                    UnityEngine.Social.ReportProgress(d.Id, (double)perc, (success) =>
                                    {
                                        if (success)
                                        {
                                            a.Value = value;
                                            a.Percentage = perc;
                                        }
                                        if (callback != null)
                                            callback(success);
                                    });
                                }
                                else if (callback != null)
                                    callback(false);
                                return;
                            }
                        }
                    }
                }
            }

            if (callback != null)
                callback(false);
        }

        public void OpenLeaderboardUI()
        {
            if (GamerSettings.Settings.UseCustomLeaderboardUI)
            {
            }
            else
            {
                if (IsLoggedIn)
                {
                    UnityEngine.Social.ShowLeaderboardUI();
                }
            }
        }

        public void OpenAchievementUI()
        {
            if (GamerSettings.Settings.UseCustomAchievementUI)
            {
            }
            else
            {
                if (IsLoggedIn)
                {
                    UnityEngine.Social.ShowAchievementsUI();
                }
            }
        }

        /// <summary>
        /// Store the achievements received from the social service.
        /// </summary>
        /// <param name="achievements">Achievements loaded from the social service.</param>
        private void ProcessLoadAchievements(IAchievement[] achievements)
        {
            if (achievements != null)
            {
                foreach (var achievement in achievements)
                {
                    Achievement a = GamerSettings.Settings.FindWithServiceId(achievement.id);
                }
                mAchievements = achievements;
            }
        }

        private void LoadAchievements()
        {
        }

        private IAchievement GetAchievement(string achievementID)
        {
            if (mAchievements != null)
            {
                foreach (IAchievement ach in mAchievements)
                {
                    if (ach.id == achievementID)
                        return ach;
                }
            }
            return null;
        }

        #endregion

        #region Achievement

        /// <summary>
        /// Number of days the player has played.
        /// </summary>
        public int DaysPlayed
        {
            get
            {
                return PlayerPrefs.GetInt("SGSDaysPlayed", 0);
            }

            private set
            {
                PlayerPrefs.SetInt("SGSDaysPlayed", value);
            }
        }

        /// <summary>
        /// Total time played in seconds.
        /// </summary>
        public int TimePlayed
        {
            get
            {
                return PlayerPrefs.GetInt("SGSGamePlayed", 0);
            }

            private set
            {
                PlayerPrefs.SetInt("SGSGamePlayed", value);
            }
        }

        /// <summary>
        /// Total number of game starts.
        /// </summary>
        public int GameStarts
        {
            get
            {
                return PlayerPrefs.GetInt("SGSGameStarts", 0);
            }

            private set
            {
                PlayerPrefs.SetInt("SGSGameStarts", value);
            }
        }

        private void UpdateDaysPlayed()
        {
            string lastDate = PlayerPrefs.GetString("SGSGameDate", string.Empty);
            string playDate = System.DateTime.Now.ToString("MM-dd-yyyy");

            if(lastDate!=playDate)
            {
                DaysPlayed++;
                PlayerPrefs.SetString("SGSGameDate", playDate);
            }
        }

        private float playTime;

        public void PlayGame()
        {
            UpdateDaysPlayed();
            GameStarts++;

            playTime = Time.realtimeSinceStartup;
        }

        public void StopGame()
        {
            TimePlayed += (int)(Time.realtimeSinceStartup-playTime);

            foreach(var a in GamerSettings.Settings.Achievements)
            {

                switch(a.SubmissionType)
                {
                    case AchievementSubmissionType.DaysPlayed:
                        ReportProgress(a.Id, DaysPlayed);
                        break;
                    case AchievementSubmissionType.GameStarts:
                        ReportProgress(a.Id, GameStarts);
                        break;
                    case AchievementSubmissionType.TimePlayed:
                        ReportProgress(a.Id, TimePlayed);
                        break;
                }
            }
        }

        #endregion

        #region Unity Message Methods

        /// <summary>
        /// Unity update method.
        /// </summary>
        private void Update()
        {
            // check mAuthentication state and process time out variables
            if ((mAuthenticating) && (!mPaused))
            {
                if ((mResultCallback != null) && (mErrorCallback != null))
                {
                    mLoginTime += Time.deltaTime;
                    // cancel the authentication operation and reset for further operations
                    if ( mLoginTime > AuthenticationTimedOut)
                    {
                        var resultCallback = mResultCallback;
                        var errorCallback = mErrorCallback;
                        mAuthenticating = false;
                        mResultCallback = null;
                        mErrorCallback = null;
                        LoginLastUser(resultCallback, errorCallback);
                    }
                }
            }

            if ((mAchievementLoaded == false) && IsLoggedIn)
            {
                mAchievementLoaded = true;
                StartCoroutine("LoadAchievements", 4f);
            }
        }

        /// <summary>
        /// Save player preferences when the application quits.
        /// </summary>
        public void OnApplicationQuit()
        {
            PlayerPrefs.Save();
        }

        public void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                mPaused = true;
                PlayerPrefs.Save();
            }
            else
            {
                mPaused = false;
            }
        }

        #endregion

        #region IGamerService

        public void Rename(string name, System.Action<string> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (errorCallback != null)
            {
                errorCallback(new ServiceError()
                {
                    ErrorCode = ServiceErrorCode.UnknownError,
                    ErrorMessage = "Not supported feature."
                });
            }
        }
        #endregion


    }
}
