// Stand-in for Unity's Social and UnityEngine.SocialPlatforms (engine part). The default platform is a local one
// on which nobody is signed in: Authenticate and the reports answer false, the native screens do not open.
// A platform package (Google Play Games) may replace Social.Active with its own ISocialPlatform.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's ILocalUser also inherits the IUserProfile members and adds friends, underage and
    /// LoadFriends; this stub keeps only these five.
    /// </summary>
    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
        Texture2D image { get; }
        void Authenticate(Action<bool, string> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
    }

    /// <summary>
    /// Unity's ISocialPlatform also loads scores, achievements and users and creates leaderboards;
    /// only reporting and the two native screens exist here.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    internal sealed class LocalPlatform : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser
        {
            get { return this; }
        }

        public string id
        {
            get { return "0"; }
        }

        public string userName
        {
            get { return "Uninitialized"; }
        }

        public bool authenticated
        {
            get { return false; }
        }

        public Texture2D image
        {
            get { return null; }
        }

        public void Authenticate(Action<bool, string> callback)
        {
            if (callback != null)
                callback(false, "No social platform is available");
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public void ShowAchievementsUI()
        {
        }

        public void ShowLeaderboardUI()
        {
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { return active ?? (active = new LocalPlatform()); }
            set { active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
