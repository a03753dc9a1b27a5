/*
 * Plain result containers for the currency, statistics, inventory, consume and game-data calls.
 * They hold no logic.
 */
using System.Collections.Generic;

namespace EldeTo.Cloud
{
    #region Currency

    public class CloudUserCurrencyResult
    {
        public string UserId { get; set; }
        public string VirtualCurrency { get; set; }
        public int BalanceChange { get; set; }
        public int Balance { get; set; }
    }

    #endregion

    #region Statistics

    public class CloudUserStatisticsResult
    {
        public string UserId { get; set; }
        /// <summary>
        /// The dictionary and array fields in these types are never initialized, so they stay null
        /// until assigned.
        /// </summary>
        public Dictionary<string, int> UserStatistics;
    }

    #endregion

    #region Inventory

    public class CloudItem
    {
        public string ItemId { get; set; }
        public string StoreId { get; set; }
        public int Count { get; set; }
    }

    public class CloudInventoryResult
    {
        public Dictionary<string, int> VirtualCurrencies;
        /// <summary>
        /// A fixed-size array in which each CloudItem pairs an ItemId with its StoreId and Count.
        /// </summary>
        public CloudItem[] Items;
    }

    public class CloudConsumeResult
    {
        public string ItemId { get; set; }
        public int RemainingUses { get; set; }
    }

    #endregion

    #region GameData

    public class UserDataResult
    {
        public Dictionary<string, string> Data;
        /// <summary>
        /// Stays 0 when not assigned.
        /// </summary>
        public int Version;
    }

    public class GameDataResult
    {
        public Dictionary<string, string> GameData;
    }

    public class UserStatisticsResult
    {
        public Dictionary<string, int> UserStatistics;
    }

    #endregion
}
