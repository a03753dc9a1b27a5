// The gamer service settings: leaderboards and achievements with their ids on each game service, loaded from
// Resources/GCGamerSettings (written from its caller SocialGameService).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EldeTo.Social
{
    /// <summary>
    /// The id of a leaderboard or an achievement on one game service.
    /// </summary>
    [Serializable]
    public class ServiceSpecificData
    {
        public GameService Service;
        public string Id = string.Empty;
    }

    [Serializable]
    public class Leaderboard
    {
        public string Id = string.Empty;
        public int Decimals;
        public bool Clamp;
        public float MinValue;
        public float MaxValue;
        public ScoreSortOrder SortOrder;
        public ScoreSubmit Submit;
        public List<ServiceSpecificData> ServiceData = new List<ServiceSpecificData>();

        /// <summary>
        /// The last score the service accepted.
        /// </summary>
        [NonSerialized]
        public float Value;

        public ServiceSpecificData GetServiceData(GameService service)
        {
            foreach (ServiceSpecificData data in ServiceData)
            {
                if (data.Service == service)
                    return data;
            }
            return null;
        }
    }

    [Serializable]
    public class Achievement
    {
        public string Id = string.Empty;
        public float MinValue;
        public float MaxValue = 100f;
        public AchievementSubmit Submit;
        public AchievementSubmissionType SubmissionType;
        public List<ServiceSpecificData> ServiceData = new List<ServiceSpecificData>();

        /// <summary>
        /// The last value and percentage the service accepted.
        /// </summary>
        [NonSerialized]
        public float Value;
        [NonSerialized]
        public float Percentage;

        public ServiceSpecificData GetServiceData(GameService service)
        {
            foreach (ServiceSpecificData data in ServiceData)
            {
                if (data.Service == service)
                    return data;
            }
            return null;
        }
    }

    [Serializable]
    public class GamerSettings : ScriptableObject
    {
        /// <summary>
        /// The game service whose ids are reported.
        /// </summary>
        public GameService ActiveService;
        public bool ShowNotifications;
        public bool UseCustomLeaderboardUI;
        public bool UseCustomAchievementUI;

        public List<Leaderboard> Leaderboards = new List<Leaderboard>();
        public List<Achievement> Achievements = new List<Achievement>();

        public Leaderboard GetLeaderboard(string id)
        {
            foreach (Leaderboard leaderboard in Leaderboards)
            {
                if (leaderboard.Id == id)
                    return leaderboard;
            }
            return null;
        }

        public Achievement GetAchievement(string id)
        {
            foreach (Achievement achievement in Achievements)
            {
                if (achievement.Id == id)
                    return achievement;
            }
            return null;
        }

        /// <summary>
        /// The achievement whose id on the active service is the given one.
        /// </summary>
        public Achievement FindWithServiceId(string serviceId)
        {
            foreach (Achievement achievement in Achievements)
            {
                ServiceSpecificData data = achievement.GetServiceData(ActiveService);
                if (data != null && data.Id == serviceId)
                    return achievement;
            }
            return null;
        }

        private static GamerSettings settings = null;

        /// <summary>
        /// Loaded on first use; null when the asset is missing, and tried again on the next use.
        /// </summary>
        public static GamerSettings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = Resources.Load<GamerSettings>("GCGamerSettings");
                }
                return settings;
            }
        }
    }
}
