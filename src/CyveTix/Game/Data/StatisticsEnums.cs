using System;
using UnityEngine.Purchasing;

namespace CyveTix.Game.Data
{
    // Enums -------------------------------------------------------------
    public enum ValueCalculation
    {
        /// <summary>
        /// The numbers are explicit, so reordering members does not change stored values.
        /// </summary>
        None = 0,
        Addition = 1,
        Subraction = 2,
        Multiplication = 3,
        Division = 4,
        Percentage = 5
    }

    /// <summary>
    /// How should a new value be sorted into leaderboard
    /// </summary>
    [Serializable]
    public enum ValueSort
    {
        AlwaysReplace = 0, // Shold always replace
        LowToHigh = 1, // Submit score if score is lower than currently in leaderboard
        HighToLow = 2, // Submit score if score is higher than currently in leaderboard
        Additive = 3 // Should be added to last score
    }

    [Serializable]
    public enum ValueType
    {
        /// <summary>
        /// Numbering is implicit: Integer 0, Double 1, Time 2. Adding a member in between shifts
        /// serialized data.
        /// </summary>
        Integer,
        Double,     // 64-bit
        Time
    }

    public enum StatValue
    {
        Current = 0,
        Last = 1,
        Best = 2,
        Worst = 3
    }
}
