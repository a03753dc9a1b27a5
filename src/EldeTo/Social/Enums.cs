/*
 * Defines the social service contract for invites and sharing, plus enums for achievement and
 * score submission, game service and social client flags, and score formatting.
 */
using System;
using System.Collections.Generic;

namespace EldeTo.Social
{
    // Enums ---------------------------------------------------
    public delegate void ProfileUpdated(UserProfile Profile);

    public interface ISocialService : IBaseService, ILoginService
    {
        /// <summary>
        /// The new modifier hides IBaseService.IsLoggedIn for callers typed as ISocialService.
        /// </summary>
        new bool IsLoggedIn { get; }
        /// <summary>
        /// Invite and Share take a string dictionary of data and a parameterless success callback.
        /// </summary>
        void Invite(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback);
        void Share(Dictionary<string, string> data, Action resultCallback, Action<ServiceError> errorCallback);
    }

    [Serializable]
    public enum AchievementSubmit { Always, Complete }

    [Serializable, Flags]
    public enum GameService
    {
        /// <summary>
        /// Flags with one bit per service, so GameCenter | GooglePlay = 10 names both.
        /// </summary>
        None = 0,
        Local = 1,
        GameCenter = 2,
        GameCircle = 4,
        GooglePlay = 8
    }

    public enum AchievementSubmissionType
    {
        User,
        DaysPlayed,
        TimePlayed,
        GameStarts
    }

    [Serializable]
    public enum ScoreFormat
    {
        Integer, // No format
        Fixed_1Decimal,
        Fixed_2Decimals,
        Fixed_3Decimals,
        Time_ToMinute,
        Time_ToSeconds,
        Time_ToHundredthSeconds,
        Money_Integer,
        Money_2Decimals
    }

    [Serializable]
    public enum ScoreSortOrder { LowToHigh, HighToLow }

    [Serializable]
    public enum ScoreSubmit { Always, Better }

    // Enums ----------------------------------------------------------
    [Flags]
    public enum SocialServiceClient
    {
        /// <summary>
        /// Each client occupies one hex bit, e.g. Facebook | Twitter = 0x000C.
        /// </summary>
        LocalAuto = 0x0001, // Login local with facebook name if possible. Otherwhise use deviceid. 
        LocalUser = 0x0002,
        Facebook = 0x0004,
        Twitter = 0x0008,
        GameCenter = 0x0010,
        GameCircle = 0x0020,
        GooglePlay = 0x0040,
        Google = 0x0080,
        Steam = 0x0100,
        Kongregate = 0x0200,
        Device = 0x0400
    }

    [Flags]
    public enum SocialServiceFeature
    {
        Feed
    }
}
