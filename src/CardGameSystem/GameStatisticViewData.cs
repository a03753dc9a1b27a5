using System;
using UnityEngine;

namespace CardGameSystem
{
    /// <summary>
    /// Statistic data
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(menuName = "Card Game Engine/Statistics/Create Game Data", fileName = "GameStatisticData_")]
    public class GameStatisticViewData : ScriptableObject
    {
        /// <summary>
        /// Name
        /// </summary>
        public string Name;
        /// <summary>
        /// Game id
        /// </summary>
        public string GameId;
        /// <summary>
        /// Game modes
        /// </summary>
        public GameStatisticViewMode[] Modes;
    }

    /// <summary>
    /// View menu
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(menuName = "Card Game Engine/Statistics/Create Menu", fileName = "GameStatisticViewMenu")]
    public class GameStatisticViewMenu : ScriptableObject
    {
        public static GameStatisticViewMenu ViewMenu
        {
            get 
            {
                // Loaded from Resources on every access. The result is null when the asset is
                // missing.
                return Resources.Load<GameStatisticViewMenu> ("GameSettings/GameStatisticViewMenu");
            }
        }
        /// <summary>
        /// Statistic in group
        /// </summary>
        [Header("Number of statistics per group")]
        public int StatsInGroup;
        /// <summary>
        /// Statistics
        /// </summary>
        [Header("Statistic datas")]
        public GameStatisticViewData[] ViewData;

        /// <summary>
        /// Get statistic count
        /// </summary>
        /// <returns>Total number of modes in all view datas</returns>
        public int GetStatisticCount()
        {
            int count = 0;
            // Each view's Modes must be non-null, otherwise this count throws.
            foreach(GameStatisticViewData view in ViewData)
            {
                foreach(GameStatisticViewMode mode in view.Modes)
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// Get GameStatisticViewData from game id
        /// </summary>
        /// <param name="gameId">Game Id</param>
        /// <returns>ViewData or NULL if not found</returns>
        public GameStatisticViewData GetWithGameId(string gameId)
        {
            foreach(GameStatisticViewData view in ViewData)
            {
                // Plain string comparison, so the first view with a matching id is returned.
                if (view.GameId == gameId)
                    return view;
            }
            return null;
        }
    }

    /// <summary>
    /// View game data 
    /// </summary>
    [System.Serializable]
    public class GameStatisticViewMode
    {
        /// <summary>
        /// Mode name
        /// </summary>
        public string Name;
        /// <summary>
        /// Mode id
        /// </summary>
        public int ModeId;
        /// <summary>
        /// Values
        /// </summary>
        public GameStatisticViewValue[] Values;
    }
    /// <summary>
    /// View value
    /// </summary>
    [Serializable]
    public class GameStatisticViewValue
    {
        /// <summary>
        /// Get value name from enum
        /// </summary>
        /// <param name="value">Enum ValueData</param>
        /// <returns>String value, if not found string.Empty</returns>
        public static string ValueToString(ValueData value)
        {
            switch (value)
            {
                case ValueData.GameCount:
                    return "GameCount";
                case ValueData.Solved:
                    return "Solved";
                case ValueData.WinStreak:
                    return "WinStreak";
                case ValueData.BestWinStreak:
                    return "BestWinStreak";
                case ValueData.Lost:
                    return "Lost";
                case ValueData.TotalLost:
                    return "TotalLost";
                case ValueData.LostStreak:
                    return "LostStreak";
                case ValueData.WorstLostStreak:
                    return "WorstLostStreak";
                case ValueData.BestGameTime:
                    return "BestGameTime";
                case ValueData.WorstGameTime:
                    return "WorstGameTime";
                case ValueData.TotalGameTime:
                    return "TotalGameTime";
                case ValueData.BestMoves:
                    return "BestMoves";
                case ValueData.WorstMoves:
                    return "WorstMoves";
                case ValueData.TotalMoves:
                    return "TotalMoves";
                case ValueData.BestScore:
                    return "BestScore";
                case ValueData.WorstScore:
                    return "WorstScore";
                case ValueData.TotalScore:
                    return "TotalScore";
                case ValueData.TotalUndo:
                    return "TotalUndo";
                case ValueData.WinPercentage:
                    return "WinPercentage";
                case ValueData.AverageGameTime:
                    return "AverageGameTime";
            }
            // Reached only for values without a case in the switch.
            return string.Empty;
        }
        /// <summary>
        /// Value
        /// </summary>
        public enum ValueData
        {
            GameCount,
            Solved,
            WinStreak,
            BestWinStreak,
            Lost,
            TotalLost,
            LostStreak,
            WorstLostStreak,
            BestGameTime,
            WorstGameTime,
            TotalGameTime,
            BestMoves,
            WorstMoves,
            TotalMoves,
            BestScore,
            WorstScore,
            TotalScore,
            TotalUndo,
            WinPercentage,
            AverageGameTime
        }
        /// <summary>
        /// Game value type
        /// </summary>
        public enum ValueType
        {
            Integer,
            Time,
            String
        }
        /// <summary>
        /// Name
        /// </summary>
        public string Name;
        /// <summary>
        /// Value type
        /// </summary>
        public ValueType Type;
        /// <summary>
        /// Value
        /// </summary>
        public ValueData Data;

        /// <summary>
        /// ID ( = ValueToString(Data) )
        /// </summary>
        /// <returns>ID Name</returns>
        public string ValueId()
        {
            return ValueToString(Data);
        }
    }
}
