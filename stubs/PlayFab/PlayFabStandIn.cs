// Stand-in for the PlayFab game server: the in-memory title and player accounts behind PlayFabClientAPI.
// The public calls are the stand-in's own, for a test to put title data, news, catalog items,
// read-only player data and cloud script functions there, and to clear everything.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabStandIn
    {
        internal static readonly List<PlayFabAccount> Accounts = new List<PlayFabAccount>();
        internal static readonly Dictionary<string, string> TitleData = new Dictionary<string, string>();
        internal static readonly List<TitleNewsItem> News = new List<TitleNewsItem>();
        internal static readonly Dictionary<string, CatalogEntry> Catalog = new Dictionary<string, CatalogEntry>();
        internal static readonly Dictionary<string, Func<string, object, object>> CloudScripts =
            new Dictionary<string, Func<string, object, object>>();
        internal static readonly HashSet<string> UsedReceipts = new HashSet<string>();
        internal static int CloudScriptRevision;
        internal static PlayFabAccount Current;
        private static int lastId;

        public static void SetTitleData(string key, string value)
        {
            if (value == null)
            {
                TitleData.Remove(key);
            }
            else
            {
                TitleData[key] = value;
            }
        }

        public static string AddNews(string title, string body, DateTime timestamp)
        {
            var item = new TitleNewsItem { NewsId = NewId(), Title = title, Body = body, Timestamp = timestamp };
            News.Add(item);
            return item.NewsId;
        }

        // prices: virtual currency code to price; usageCount set makes the item consumable.
        public static void AddCatalogItem(string itemId, string itemClass, Dictionary<string, uint> prices,
            int? usageCount = null)
        {
            Catalog[itemId] = new CatalogEntry
            {
                ItemClass = itemClass,
                Prices = new Dictionary<string, uint>(prices),
                UsageCount = usageCount
            };
        }

        public static void SetUserReadOnlyData(string playFabId, string key, string value)
        {
            // An unknown playFabId makes Find return null, so this call throws
            // NullReferenceException, whereas the live service answers such a request with an
            // error result.
            Find(playFabId).ReadOnlyData.Merge(new Dictionary<string, string> { { key, value } });
        }

        // The handler gets the calling player's PlayFabId and the function parameter, and returns the function result.
        public static void SetCloudScript(string functionName, Func<string, object, object> handler)
        {
            CloudScripts[functionName] = handler;
            CloudScriptRevision++;
        }

        public static void Reset()
        {
            Accounts.Clear();
            TitleData.Clear();
            News.Clear();
            Catalog.Clear();
            CloudScripts.Clear();
            UsedReceipts.Clear();
            CloudScriptRevision = 0;
            Current = null;
            lastId = 0;
            PlayFabSettings.TitleId = null;
        }

        internal static string NewId()
        {
            // Ids come from one counter shared by accounts and news items and are written as 16
            // uppercase hex digits, so the first is 0000000000000001 and the next
            // 0000000000000002, starting again after Reset; the live PlayFab service assigns its
            // own ids, which do not follow this sequence.
            lastId++;
            return lastId.ToString("X16");
        }

        internal static PlayFabAccount Find(string playFabId)
        {
            return Accounts.Find(a => a.PlayFabId == playFabId);
        }

        internal static PlayFabAccount CreateAccount()
        {
            var account = new PlayFabAccount { PlayFabId = NewId() };
            Accounts.Add(account);
            return account;
        }
    }

    internal class PlayFabAccount
    {
        public string PlayFabId;
        public string Username;
        public string Email;
        public string Password;
        public string DisplayName;
        // "CustomId", "GameCenterId" or "FacebookId" to the linked identity.
        public readonly Dictionary<string, string> Links = new Dictionary<string, string>();
        public readonly PlayFabDataStore UserData = new PlayFabDataStore();
        public readonly PlayFabDataStore ReadOnlyData = new PlayFabDataStore();
        public readonly PlayFabDataStore PublisherData = new PlayFabDataStore();
        public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public readonly Dictionary<string, int> Currencies = new Dictionary<string, int>();
        public readonly List<ItemInstance> Inventory = new List<ItemInstance>();
    }

    internal class PlayFabDataStore
    {
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public uint Version;

        // Keys given are written, a null value removes its key, other keys stay.
        public void Merge(Dictionary<string, string> data)
        {
            foreach (var pair in data)
            {
                if (pair.Value == null)
                {
                    Values.Remove(pair.Key);
                }
                else
                {
                    Values[pair.Key] = pair.Value;
                }
            }
            Version++;
        }

        public Dictionary<string, UserDataRecord> Get(List<string> keys)
        {
            var result = new Dictionary<string, UserDataRecord>();
            foreach (var pair in Values)
            {
                if (keys == null || keys.Contains(pair.Key))
                {
                    result[pair.Key] = new UserDataRecord { Value = pair.Value };
                }
            }
            return result;
        }
    }

    internal class CatalogEntry
    {
        public string ItemClass;
        public Dictionary<string, uint> Prices;
        public int? UsageCount;
    }
}
