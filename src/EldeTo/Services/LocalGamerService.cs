/*
 * Stands in for a real gamer service during testing. Initialize reports success at once. Login
 * either finishes at once with a profile built from the inspector's UserId and UserName, or, to
 * simulate a service that never answers, keeps the request pending until Update's timer runs out.
 * Both the failure path and the timeout path go through LoginLastUser, which falls back to
 * whatever profile UserProfile has recorded for this service name. Being logged in means only that
 * currentProfile is set, and Login, Logout, Rename and the image loader all share that field,
 * while the achievement and leaderboard calls just log and report success.
 */
namespace EldeTo.Services
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Gamer;
    using Social;

    /* **********************************************
     *  LocalGamerService
     *  Allows dummy logins for testing purposes
     * **********************************************/
    public class LocalGamerService : MonoBehaviour, IGamerService
    {
        //** Public members
        public const string Name = "LocalGamerService";
        public Sprite UserImage;

        //** Public members
        [Header("Debug properties")]
        public bool LoginSuccess = true;
        /// <summary>
        /// When false, Login stores the callbacks and returns without answering, leaving Update to
        /// finish the request after AuthenticationTimedOut seconds.
        /// </summary>
        [Tooltip("Testing that gamer service not response at all")]
        public bool LoginResponse = true;

        /// <summary>
        /// Seconds, compared against the Time.deltaTime total kept in Update. The comparison is
        /// strict, so with 15 the timeout fires on the first frame whose running total goes past
        /// 15.0.
        /// </summary>
        [Header("Login properties")]
        [Tooltip("How long waited before timed out login process")]
        public int AuthenticationTimedOut = 15;

        [Header("Player properties")]
        public string UserName = "PlayerName";
        public string UserId = "LG_00001";

        //** Private members
        private bool isReady = false;
        private bool isInitialized = false;
        /// <summary>
        /// True while a login is pending; Login turns away any new call during this time.
        /// </summary>
        private bool mAuthenticating = false;

        //-- Login vars
        private float mLoginTime;
        /// <summary>
        /// Kept only for a pending login so that Update can finish it later; cleared as soon as
        /// they are used.
        /// </summary>
        private Action<LoginResult> mResultCallback = null;
        private Action<ServiceError> mErrorCallback = null;

        public int DaysPlayed { get { return 0; } }
        public int TimePlayed { get { return 0; } }
        public int GameStarts { get { return 0; } }

        public string ServiceName { get { return Name; } }
        public bool IsReady { get { return isReady; } }
        public bool IsInitialized { get { return isInitialized; } }
        public bool IsUserLoggedIn(IUserProfile profile)
        {
            return profile != null && currentProfile == profile;
        }
        /// <summary>
        /// Logged-in state comes only from currentProfile, so clearing that field in Logout is
        /// enough; isReady stays true.
        /// </summary>
        public bool IsLoggedIn { get { return currentProfile != null; } }
        public bool Authenticating { get { return mAuthenticating; } }

        private UserProfile currentProfile = null;
        public IUserProfile Profile { get { return currentProfile; } }

        /// <summary>
        /// Acts only on the first call; later calls do nothing and do not raise the success event
        /// again. The type and setup arguments are not read.
        /// </summary>
        public void Initialize(Type type, Dictionary<string, string> setup = null)
        {
            if (!isInitialized)
            {
                isInitialized = true;
                isReady = true;
                BaseService<IGamerService>.CallInitializeSucceeded(this);
            }
        }

        public void Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // A second Login during a pending one is answered with LoginProcessNotFinished and
            // leaves the pending request and its stored callbacks untouched.
            if (mAuthenticating)
            {
                Debug.Log("LocalGamerService.Login() - Currently authenticating!");

                //-- return is challenging because trying to login while authenticating
                if (errorCallback != null)
                {
                    errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.LoginProcessNotFinished, ErrorMessage = "Authentication is not finished yet!." });
                }
                return;
            }

            // When already logged in, the same profile is handed back without starting the timer;
            // if resultCallback is null, nothing is reported.
            if (IsLoggedIn)
            {
                if (resultCallback != null)
                {
                    LoadUserImage();
                    resultCallback(new LoginResult { Profile = currentProfile });
                }
            }
            else
            {
                //-- Set login vars
                mAuthenticating = true;
                // Resetting the timer means each new pending login waits the full
                // AuthenticationTimedOut.
                mLoginTime = 0f;
                mResultCallback = resultCallback;
                mErrorCallback = errorCallback;

                // The immediate-answer path clears mAuthenticating before calling out, so a
                // callback that calls Login again is not rejected.
                if (LoginResponse)
                {
                    mAuthenticating = false;
                    if (LoginSuccess)
                    {
                        // The stored profile for UserId is overwritten from the inspector fields
                        // and saved. SetUserId records that id under this service name, which is
                        // what LoginLastUser looks up later.
                        currentProfile = UserProfile.Get(UserId);
                        currentProfile.ServiceName = Name;
                        currentProfile.UserName = UserName;
                        currentProfile.Name = UserName;
                        currentProfile.UserId = UserId;
                        currentProfile.Save();
                        UserProfile.SetUserId(ServiceName, UserId);

                        LoadUserImage();
                        resultCallback(new LoginResult { Profile = currentProfile });
                    }
                    else
                    {
                        // LoginSuccess false does not always fail: if an earlier login recorded a
                        // profile for this service, that user is restored instead.
                        LoginLastUser(resultCallback, errorCallback);
                    }

                    // Cleared so that Update never treats this finished request as pending.
                    mResultCallback = null;
                    mErrorCallback = null;
                }
            }
        }

        private void LoginLastUser(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // Restores the profile last recorded for ServiceName by fetching it again through its
            // UserId, without rewriting its fields. With no record, it reports ServiceNotReady,
            // and nothing is sent if errorCallback is null.
            IUserProfile profile = UserProfile.GetUserProfile(ServiceName);
            if (profile != null)
            {
                currentProfile = UserProfile.Get(profile.UserId);
                LoadUserImage();
                resultCallback(new LoginResult { Profile = currentProfile });
            }
            else
            {
                if (errorCallback != null)
                {
                    errorCallback(new ServiceError() { ErrorCode = ServiceErrorCode.ServiceNotReady, ErrorMessage = "Login failed for testing purpose." });
                }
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
        /// Only drops the in-memory profile; the id recorded through SetUserId stays, so a later
        /// failed or timed-out login can bring the same user back.
        /// </summary>
        public void Logout()
        {
            currentProfile = null;
        }

        /// <summary>
        /// Finishes a pending login only while both stored callbacks are set. With a deltaTime of
        /// 0.02 and a timeout of 15, the total passes 15 after roughly 750 frames, and then
        /// LoginLastUser answers.
        /// </summary>
        private void Update()
        {
            //-- determine if login request is being handled
            if (mAuthenticating && mResultCallback != null && mErrorCallback != null)
            {
                //-- Count login response time, this simulates if service did not response at all
                mLoginTime += Time.deltaTime;
                if (mLoginTime > AuthenticationTimedOut)
                {
                    mAuthenticating = false;
                    mLoginTime = 0f;
                    LoginLastUser(mResultCallback, mErrorCallback);
                    mResultCallback = null;
                    mErrorCallback = null;
                }
            }
        }

        public void OpenAchievementUI()
        {
            Debug.Log("LocalGamerService.OpenAchievementUI()");
        }
        public void OpenLeaderboardUI()
        {
            Debug.Log("LocalGamerService.OpenLeaderboardUI()");
        }
        public void PlayGame()
        {
            //-- Ignore this function
        }
        /// <summary>
        /// ReportProgress and ReportScore only log the values and always report true.
        /// </summary>
        public void ReportProgress(string achievementId, float value, Action<bool> callback)
        {
            Debug.Log("LocalGamerService.ReportProgress() + achievementId: " + achievementId + " value: " + value);
            if (callback != null)
            {
                callback(true);
            }
        }
        public void ReportScore(string LeaderboardId, double score, Action<bool> callback)
        {
            Debug.Log("LocalGamerService.ReportProgress() + leaderboardId: " + LeaderboardId + " score: " + score);
            if (callback != null)
            {
                callback(true);
            }
        }
        public void StopGame()
        {
            //-- Ignore this function
        }

        /// <summary>
        /// Writes the new Name to the current profile, saves it and echoes the name back;
        /// errorCallback is never invoked.
        /// </summary>
        public void Rename(string name, Action<string> resultCallback, Action<ServiceError> errorCallback)
        {
            currentProfile.Name = name;
            currentProfile.Save();

            if (resultCallback != null)
            {
                resultCallback(name);
            }
        }
    }
}
