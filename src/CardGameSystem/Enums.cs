using System;

namespace CardGameSystem
{
    /// <summary>
    /// PokerHand of Cards
    /// </summary>
    [System.Serializable]
    public enum PokerHand
    {
        /// <summary>
        /// Each hand has its own power of two, so hands can be OR-ed into a mask even without
        /// Flags; Pair | Flush gives 33.
        /// </summary>
        None = 0,
        Pair = 1,
        JacksOrBetter = 2,
        TwoPairs = 4,
        ThreeOfKind = 8,
        Straight = 16,
        Flush = 32,
        FullHouse = 64,
        FourOfKind = 128,
        StraightFlush = 256,
        FiveOfKind = 512,
        RoyalFlush = 1024
    }
    /// <summary>
    /// Rank relation between cards
    /// </summary>
    [System.Serializable]
    public enum RankOrder
    {
        None = 0,
        Same = 1,
        /// <summary>
        /// From here the values are implicit: Any is 2 and UseMatchList is 17. Inserting a member
        /// shifts every later stored value.
        /// </summary>
        Any,
        Odd,
        Even,
        IncByOne,
        DecByOne,
        Increase,
        Decrease,
        SameOrIncByOne,
        SameOrIncrease,
        SameOrDecByOne,
        SameOrDecrease,
        IncByValue,
        DecByValue,
        UseRankList,
        IncOrDecByOne,
        UseMatchList
    }
    /// <summary>
    /// Type of statistics
    /// </summary>
    [System.Serializable]
    public enum StatsType
    {
        Integer,
        Time,
        String
    }
    /// <summary>
    /// Suit of cards
    /// </summary>
    [Flags, System.Serializable]
    public enum Suit
    {
        None = 0,
        Diamond = 1,
        Heart = 2,
        Club = 4,
        Spade = 8,

        /// <summary>
        /// Special lies outside Any (15), so a mask test against Any never matches it.
        /// </summary>
        Special = 16,

        Red = Diamond | Heart,
        Black = Club | Spade,
        Any = Diamond | Heart | Club | Spade
    }
    /// <summary>
    /// Suit relation between cards
    /// </summary>
    [System.Serializable]
    public enum SuitOrder
    {
        None = 0,       // No match
        Same = 1,       // Same suit
        Any = 2,        // Any suit
        Diamond = 3,
        Heart = 4,
        Club = 5,
        Spade = 6,
        Red = 7,
        Black = 8,
        AlternativeColor = 9,       // Different color (Alterantiv ex Spade and Heart)
        UseSuitList = 10            // Use suit list in SuitOrderData
    }
}
