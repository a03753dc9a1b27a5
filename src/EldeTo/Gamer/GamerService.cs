// The gamer service front: static calls over the selected IGamerService (leaderboards, achievements), like the other BaseService fronts (written from its callers).
using System;

namespace EldeTo.Gamer
{
    /// <summary>
    /// With no service selected, getters return "None" or false, reports answer false and the UI
    /// calls do nothing.
    /// </summary>
    public class GamerService : BaseService<IGamerService>
    {
        public static string ServiceName
        {
            get { return (Current == null) ? "None" : Current.ServiceName; }
        }

        public static bool IsLoggedIn
        {
            get { return (Current == null) ? false : Current.IsLoggedIn; }
        }

        public static bool Authenticating
        {
            get { return (Current == null) ? false : Current.Authenticating; }
        }

        /// <summary>
        /// Without a selected service, only the error callback is answered, with a
        /// ServiceNotAvailable error and the message "Service not selected."; if that callback is
        /// null, the result callback is never called and nothing reports the failure.
        /// </summary>
        public static void Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (Current != null) Current.Login(resultCallback, errorCallback);
            else if (errorCallback != null) errorCallback(new ServiceError()
                {
                    ErrorCode = ServiceErrorCode.ServiceNotAvailable,
                    ErrorMessage = "Service not selected."
                });
        }

        /// <summary>
        /// The callback is optional: with no service selected and a null callback, the score is
        /// dropped and nothing answers; with a service, the callback is passed on as given, even
        /// when it is null.
        /// </summary>
        public static void ReportScore(string leaderboardId, double score, Action<bool> callback = null)
        {
            if (Current != null) Current.ReportScore(leaderboardId, score, callback);
            else if (callback != null) callback(false);
        }

        /// <summary>
        /// Follows the same rule as ReportScore, with the achievement id and the float progress
        /// value passed on unchanged.
        /// </summary>
        public static void ReportProgress(string achievementId, float value, Action<bool> callback = null)
        {
            if (Current != null) Current.ReportProgress(achievementId, value, callback);
            else if (callback != null) callback(false);
        }

        public static void OpenLeaderboardUI()
        {
            if (Current != null) Current.OpenLeaderboardUI();
        }

        public static void OpenAchievementUI()
        {
            if (Current != null) Current.OpenAchievementUI();
        }

        /// <summary>
        /// PlayGame and StopGame only forward to the selected service; with none selected, this
        /// class keeps no record of the call.
        /// </summary>
        public static void PlayGame()
        {
            if (Current != null) Current.PlayGame();
        }

        public static void StopGame()
        {
            if (Current != null) Current.StopGame();
        }
    }
}
