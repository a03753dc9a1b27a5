// Stand-in for the Google Play Games plugin's GooglePlayGames.PlayGamesPlatform and PlayGamesLocalUser: the Social
// platform of a device on which nobody signs in to Play Games. Sign-in fails, reports answer false, screens do not open.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        private PlayGamesPlatform()
        {
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        // Makes Play Games the platform behind UnityEngine.Social.
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>
        /// Answers false at once whatever the score; the plugin, for a signed-in user, submits it
        /// and answers later.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Log("ReportScore(" + score + ", " + board + ") failed: not signed in");
            if (callback != null)
            {
                callback(false);
            }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Log("ReportProgress(" + achievementID + ", " + progress + ") failed: not signed in");
            if (callback != null)
            {
                callback(false);
            }
        }

        public void ShowAchievementsUI()
        {
        }

        public void ShowLeaderboardUI()
        {
        }

        public void SignOut()
        {
        }

        internal static void Log(string message)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("[Play Games Plugin] " + message);
            }
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        internal PlayGamesLocalUser()
        {
        }

        // "0" is the id of a user who is not signed in.
        public string id
        {
            get { return "0"; }
        }

        public string userName
        {
            get { return string.Empty; }
        }

        public bool authenticated
        {
            get { return false; }
        }

        public Texture2D image
        {
            get { return null; }
        }

        /// <summary>
        /// Always fails at once, inside the call, with no sign-in attempt; the plugin starts a
        /// sign-in and answers through the callback later.
        /// </summary>
        public void Authenticate(Action<bool, string> callback)
        {
            PlayGamesPlatform.Log("Authenticate failed: not signed in");
            if (callback != null)
            {
                callback(false, "Not signed in");
            }
        }
    }
}
