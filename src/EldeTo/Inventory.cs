/*
 * Keeps one in-memory economy state per user id (items with optional timed grants, currencies and
 * virtual goods, statistics, user data, game data, install rewards and pending bit operations),
 * saves it to a per-user file and pushes local changes to the cloud service. Get builds an
 * instance from the economy settings and then overlays the saved file; Connect makes one instance
 * Current, and most static entry points act on Current. Most values keep a LocalValue and a
 * CloudValue, and sync pushes only their difference. Cloud calls run through a shared task
 * counter; when the last one finishes and any of them changed data, the state is saved and
 * InventoryStateChanged is raised once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyveTix.Extensions;

using EldeTo.Factory;
using EldeTo.Cloud;
using EldeTo.Economy;

namespace EldeTo
{
    /// <summary>
    /// One instance exists per user id, created only through Get and cached in the static
    /// inventories dictionary. The static Current points at the connected user's instance.
    /// </summary>
    public class Inventory
    {
        /// <summary>
        /// Chooses both the file extension and the serializer; _SaveState and _LoadState branch on
        /// it, so a file written in one format is read back only while this flag has the same
        /// value.
        /// </summary>
        private static bool UseJsonFile = true;

        /// <summary>
        /// Cache of every loaded inventory keyed by user id. Get adds to it, and Remove and Rename
        /// drop entries from it.
        /// </summary>
        public static Dictionary<string, Inventory> inventories = new Dictionary<string, Inventory>();

        /// <summary>
        /// Per-item state: a count kept in two copies for sync, plus an optional timed grant that
        /// makes the item usable while the grant runs, even at a count of zero.
        /// </summary>
        private class ItemState
        {
            /// <summary>
            /// LocalValue holds the count including unsynced changes. CloudValue holds the count
            /// last confirmed by the cloud; Cloud_UpdateItems treats CloudValue minus LocalValue as
            /// uses still to be reported.
            /// </summary>
            public int LocalValue;
            public int CloudValue;
            /// <summary>
            /// A grant is active while the time since GrantDate is shorter than GrantTime.
            /// </summary>
            public DateTime GrantDate;
            public TimeSpan GrantTime;
            /// <summary>
            /// Marks that a timed grant was set. IsRevoked compares it with HasTime to catch grants
            /// that have just run out.
            /// </summary>
            public bool hasTime;

            public ItemState()
            {
            }

            public override string ToString()
            {
                return "L:" + LocalValue + " C:" + CloudValue + " GrantDate:" + GrantDate + " GrantTime:" + GrantTime + " hasTime:" + hasTime;
            }

            /// <summary>
            /// Dates and durations are stored as raw tick counts, so FromJSON can rebuild them with
            /// the DateTime and TimeSpan tick constructors.
            /// </summary>
            public JSON ToJSON()
            {
                JSON json = new JSON();

                json["local"] = LocalValue;
                json["cloud"] = CloudValue;

                json["date"] = GrantDate.Ticks;
                json["time"] = GrantTime.Ticks;
                json["has"] = hasTime;

                return json;
            }

            /// <summary>
            /// A missing field falls back to 0, now, zero or false, so partial or older JSON still
            /// loads. A missing date becomes DateTime.Now, which, with a zero GrantTime, still
            /// leaves HasTime false.
            /// </summary>
            public void FromJSON(JSON json)
            {
                LocalValue = json.HasField("local") ? json.ToInt("local") : 0;
                CloudValue = json.HasField("cloud") ? json.ToInt("cloud") : 0;

                GrantDate = json.HasField("date") ? new DateTime(json.ToLong("date")) : DateTime.Now;
                GrantTime = json.HasField("time") ? TimeSpan.FromTicks(json.ToLong("time")) : TimeSpan.Zero;
                hasTime = json.HasField("has") ? json.ToBoolean("has") : false;
            }

            /// <summary>
            /// Example: granted at 10:00 for 2 hours. At 11:30 timeUsed is 1.5 h, which is under 2
            /// h, so it returns true. At 12:05 it returns false. With a zero or negative GrantTime
            /// it is always false.
            /// </summary>
            public bool HasTime()
            {
                DateTime now = DateTime.Now;

                TimeSpan timeUsed = now - GrantDate;
                TimeSpan timeLeft = GrantTime - timeUsed;

                return timeUsed < GrantTime;
            }

            /// <summary>
            /// Reports true only once per expiry: it clears the grant and hasTime, so later calls
            /// return false until a new grant is set.
            /// </summary>
            public bool IsRevoked()
            {
                if (hasTime && !HasTime())
                {
                    GrantTime = TimeSpan.Zero;
                    hasTime = false;

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Writes fields in a fixed order: two ints, two longs, then a bool. Load must read
            /// them back in exactly this order.
            /// </summary>
            public void Save(BinaryWriter writer)
            {
                writer.Write(LocalValue);
                writer.Write(CloudValue);

                // ToBinary keeps the DateTime kind alongside the ticks, unlike the tick-only value
                // used in ToJSON.
                writer.Write(GrantDate.ToBinary());
                writer.Write(GrantTime.Ticks);
                writer.Write(hasTime);
            }

            /// <summary>
            /// Reads the layout written by Save. The object initializer evaluates its assignments
            /// top to bottom, which keeps the read order.
            /// </summary>
            public static ItemState Load(BinaryReader reader)
            {
                ItemState state = new ItemState()
                {
                    LocalValue = reader.ReadInt32(),
                    CloudValue = reader.ReadInt32(),

                    GrantDate = DateTime.FromBinary(reader.ReadInt64()),
                    GrantTime = TimeSpan.FromTicks(reader.ReadInt64()),
                    hasTime = reader.ReadBoolean()
                };

                return state;
            }
        }

        /// <summary>
        /// Shared by currencies and virtual goods, which live in the same Currencies dictionary
        /// under their ids.
        /// </summary>
        private class CurrencyValue
        {
            public int LocalValue;
            public int CloudValue;
        }

        /// <summary>
        /// A queued bit change on a user data key. Cloud_UpdateBits replays it to the cloud and
        /// drops it once the call succeeds.
        /// </summary>
        private class BitValue
        {
            public string KeyName;
            public int BitIndex;
            public BitOperation Operation;

            public BitValue()
            {

            }

            public JSON ToJSON()
            {
                // The operation enum is stored as its integer value and cast back in FromJson.
                return new JSON() { ["key"] = KeyName, ["index"] = BitIndex, ["task"] = (int)Operation };
            }

            public void FromJson(JSON json)
            {
                KeyName = json.HasField("key") ? json.ToString("key") : string.Empty;
                BitIndex = json.HasField("index") ? json.ToInt("index") : 0;
                Operation = (BitOperation)(json.HasField("task") ? json.ToInt("task") : 0);
            }
        }

        /// <summary>
        /// A queued request to set a user data key's whole bit string. While any of these are
        /// pending, Cloud_UpdateBits sends them instead of individual bit changes.
        /// </summary>
        private class BitField
        {
            public string KeyName;
            public string KeyValue;

            public BitField()
            {

            }

            public JSON ToJSON()
            {
                return new JSON() { ["key"] = KeyName, ["value"] = KeyValue };
            }

            public void FromJson(JSON json)
            {
                KeyName = json.HasField("key") ? json.ToString("key") : string.Empty;
                KeyValue = json.HasField("value") ? json.ToString("value") : string.Empty;
            }
        }

        /// <summary>
        /// Statistic with local and cloud copies. Stored decides in Cloud_SetUserStatistics whether
        /// the value is sent to the cloud or only marked as synced.
        /// </summary>
        private class GameStatisticsValue
        {
            public int LocalValue;
            public int CloudValue;

            public DataStored Stored;
        }

        /// <summary>
        /// User data is kept as strings whatever its Type. The typed getters parse LocalValue on
        /// each call.
        /// </summary>
        private class UserDataValue
        {
            public string LocalValue;
            public string CloudValue;

            public GameDataType Type;
            public DataStored Stored;
        }


        /// <summary>
        /// Game data has a single value and no pending-change copy. It is only read locally and
        /// updated from the cloud.
        /// </summary>
        private class GameDataValue
        {
            public string Value;
            public GameDataType Type;

            public DataStored Stored;
        }

        /// <summary>
        /// A record of a reward tied to an install id. It is created by ClaimReward and delivered
        /// once by DeliverReward.
        /// </summary>
        private class CashReward
        {
            public string Title;
            public string InstallId;
            public string Currency;
            public int Reward;
            public string State; // R = Reserved, D = Delivered

            public CashReward()
            {

            }

            public JSON ToJSON()
            {
                // ToJSON and FromJSON use the same five keys, so rewards round-trip through the
                // JSON save file.
                return new JSON() { ["title"] = Title, ["id"] = InstallId, ["currency"] = Currency, ["reward"] = Reward, ["state"] = State };
            }

            public void FromJSON(JSON json)
            {
                Title = json.HasField("title") ? json.ToString("title") : string.Empty;
                InstallId = json.HasField("id") ? json.ToString("id") : string.Empty;
                Currency = json.HasField("currency") ? json.ToString("currency") : string.Empty;
                Reward = json.HasField("reward") ? json.ToInt("reward") : 0;
                State = json.HasField("state") ? json.ToString("state") : string.Empty;
            }

            /// <summary>
            /// Save and Load write and read the five fields in the same order. Here, Reward is the
            /// only non-string field.
            /// </summary>
            public void Save(BinaryWriter writer)
            {
                writer.Write(Title);
                writer.Write(InstallId);
                writer.Write(Currency);
                writer.Write(Reward);
                writer.Write(State);
            }

            public static CashReward Load(BinaryReader reader)
            {
                return new CashReward()
                {
                    Title = reader.ReadString(),
                    InstallId = reader.ReadString(),
                    Currency = reader.ReadString(),
                    Reward = reader.ReadInt32(),
                    State = reader.ReadString(),
                };
            }
        }

        /// <summary>
        /// Kept private so every instance goes through Get, which registers it in the cache and
        /// loads its file.
        /// </summary>
        private Inventory(string id)
        {
            Id = id;
        }

        #region Public Events
        /// <summary>
        /// Raised by Connect after Current is set and the login data has been applied.
        /// </summary>
        public static event UserConnected UserConnected;
        private static void CallUserConnected(Inventory inventory)
        {
            if (UserConnected != null)
                UserConnected(Current);
        }

        /// <summary>
        /// Raised by Disconnect with the id of the inventory that was just saved, before Current is
        /// cleared.
        /// </summary>
        public static event UserDisconnected UserDisconnected;
        private static void CallUserDisconnected(string inventoryId)
        {
            if (UserDisconnected != null)
                UserDisconnected(inventoryId);
        }

        /// <summary>
        /// Raised after local changes through the setters, after purchases and grants, and once per
        /// batch of cloud calls that changed data.
        /// </summary>
        public static event InventoryStateChanged InventoryStateChanged;
        private static void CallInventoryStateChanged()
        {
            if (InventoryStateChanged != null)
                InventoryStateChanged();
        }
        #endregion

        /// <summary>
        /// Set only by Connect and Disconnect. Every static helper that acts on the current user
        /// checks it for null first.
        /// </summary>
        public static Inventory Current { get; private set; }
        /// <summary>
        /// Returns an empty string while no user is connected, so callers can compare ids without a
        /// null check.
        /// </summary>
        public static string CurrentId { get { return Current != null ? Current.Id : string.Empty; } }

        /// <summary>
        /// Writes each item's id and its ItemState.ToString line to the Unity log.
        /// </summary>
        public void DebugItemStates()
        {
            Debug.Log("INVENTORY: " + Id);

            foreach (string itemId in Items.Keys)
            {
                Debug.Log("ITEM: " + itemId + "\n" + Items[itemId]);
            }
        }

        /// <summary>
        /// While true, _UpdateState sends nothing to the cloud. Local changes keep accumulating as
        /// Local and Cloud differences and go out once it is cleared.
        /// </summary>
        public static bool Paused { get; set; }

        #region Task Counter
        /// <summary>
        /// Counts cloud requests that are still waiting for an answer. taskChanges remembers
        /// whether any of them changed data, so the save and event happen once per batch instead of
        /// once per callback.
        /// </summary>
        private object taskLock = new object();
        private int taskCount;
        private bool taskChanges;

        /// <summary>
        /// Called just before each cloud request is issued, so the counter cannot reach zero while
        /// that request is still open.
        /// </summary>
        private void AddTask()
        {
            lock (taskLock)
            {
                taskCount++;
            }
        }

        /// <summary>
        /// Each request's success or error callback calls this exactly once. Example: three
        /// requests start (count 3), one succeeds with changes and two fail; the final decrement
        /// brings the count to 0 with taskChanges set, so the state is saved once.
        /// </summary>
        private void DeckTask(bool hasChanges)
        {
            lock (taskLock)
            {
                if (hasChanges) taskChanges = true;

                taskCount--;

                if (taskCount == 0 && taskChanges)
                {
                    taskChanges = false;

                    // Saving before raising the event means listeners see a state that is already
                    // on disk.
                    _SaveState();
                    CallInventoryStateChanged();
                }
            }
        }
        #endregion

        public string Id { get; private set; }

        /// <summary>
        /// Returns the cached instance or builds a new one. A null or empty id returns null instead
        /// of creating an entry.
        /// </summary>
        public static Inventory Get(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (inventories.ContainsKey(id))
                    return inventories[id];

                Inventory inventory = new Inventory(id);

                // Defaults from the economy settings are set first, so the saved file overwrites
                // only the entries it contains. Catalog entries added since the last save keep
                // their initial counts.
                inventory.InitState();
                inventory._LoadState();

                inventories.Add(id, inventory);

                return inventory;
            }

            return null;
        }

        /// <summary>
        /// Switching users always saves and disconnects the previous one first. A null or empty id
        /// leaves Current null and raises no event.
        /// </summary>
        public static void Connect(string id)
        {
            // make sure we aren't connected to a different user
            Disconnect();

            // Applying the login data next re-reads cloud values carried on the profile into this
            // same cached instance, then the connected event fires.
            Current = Get(id);

            if (Current != null)
            {
                // make sure user profile data is reset
                UpdateLoginData(UserProfile.Get(id));

                CallUserConnected(Current);
            }
        }

        /// <summary>
        /// Does nothing when no user is connected. The cached instance stays in inventories, so a
        /// later Connect with the same id reuses it.
        /// </summary>
        public static void Disconnect()
        {
            // save state always
            if (Current != null)
            {
                Current._SaveState();

                CallUserDisconnected(Current.Id);

                Current = null;
            }
        }

        /// <summary>
        /// Drops the cached instance and deletes its file. A Current that points at this instance
        /// is left unchanged.
        /// </summary>
        public static void Remove(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (inventories.ContainsKey(id))
                    inventories.Remove(id);

                if (File.Exists(FileName(id)))
                    File.Delete(FileName(id));
            }
        }

        /// <summary>
        /// Counts a user as having an inventory if it is cached or a file exists for that id, even
        /// one that was never loaded.
        /// </summary>
        public static bool HasInventory(string userId)
        {
            if (!string.IsNullOrEmpty(userId))
            {
                return inventories.ContainsKey(userId) || File.Exists(FileName(userId));
            }

            return false;
        }

        /// <summary>
        /// Runs only when the source exists and the target has neither a cache entry nor a file, so
        /// an existing inventory is never overwritten.
        /// </summary>
        public static void Rename(string sourceId, string targetId)
        {
            if (HasInventory(sourceId) && !HasInventory(targetId))
            {
                string sourceName = FileName(sourceId);
                string targetName = FileName(targetId);

                // A cached source is saved first so the moved file carries its latest in-memory
                // state.
                if (inventories.ContainsKey(sourceId))
                    inventories[sourceId]._SaveState();

                File.Move(sourceName, targetName);
                
                // The file has already moved, so this only drops the cache entry. The next Get on
                // targetId loads the moved file.
                Remove(sourceId);
            }
        }

        /// <summary>
        /// Only the five catalog-backed dictionaries are cleared. Reward and bit lists keep their
        /// contents.
        /// </summary>
        private void ResetState()
        {
            Items.Clear();
            Statistics.Clear();
            UserData.Clear();
            GameData.Clear();
            Currencies.Clear();
        }

        /// <summary>
        /// The Init steps only add ids that are missing. Clearing first makes the result depend
        /// only on the current settings.
        /// </summary>
        private void InitState()
        {
            // make sure everything is clear
            ResetState();

            InitItems();
            InitCurrencies();
            InitVirtualGoods();
            InitUserData();
            InitGameData();
            InitStatistics();
        }

        /// <summary>
        /// Keyed by catalog item id. Ids from the cloud or from a save file are added even when the
        /// catalog does not list them.
        /// </summary>
        private Dictionary<string, ItemState> Items = new Dictionary<string, ItemState>();

        /// <summary>
        /// Takes every catalog item; empty ids are skipped, and a repeated id keeps its first
        /// entry.
        /// </summary>
        private void InitItems()
        {
            CatalogItem[] catalogItems = EconomySettings.Settings.GetCatalogItems(string.Empty);

            foreach (CatalogItem item in catalogItems)
            {
                if (!string.IsNullOrEmpty(item.ItemId))
                {
                    if (!Items.ContainsKey(item.ItemId))
                    {
                        // The grant date is set a year back with a zero duration, so HasTime is
                        // false and IsRevoked never fires for a fresh item.
                        Items.Add(item.ItemId, new ItemState()
                        {
                            LocalValue = item.InitialCount,
                            CloudValue = item.InitialCount,

                            GrantDate = DateTime.Now.AddYears(-1),
                            GrantTime = TimeSpan.Zero
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Only the local count is cleared. Because CloudValue is unchanged, the next
        /// Cloud_UpdateItems sends the whole former count as consumed.
        /// </summary>
        public void ResetItem(string itemId)
        {
            if (HasItem(itemId))
            {
                Items[itemId].LocalValue = 0;
            }
        }

        /// <summary>
        /// Holds both currencies and virtual goods. The cloud currency sync and the JSON
        /// "currencies" list treat them alike.
        /// </summary>
        private Dictionary<string, CurrencyValue> Currencies = new Dictionary<string, CurrencyValue>();

        private void InitCurrencies()
        {
            foreach (VirtualCurrency currency in EconomySettings.Settings.currencies)
            {
                if (currency == null || string.IsNullOrEmpty(currency.Id)) continue;

                if (!Currencies.ContainsKey(currency.Id))
                {
                    Currencies.Add(currency.Id, new CurrencyValue()
                    {
                        LocalValue = currency.InitialCount,
                        CloudValue = currency.InitialCount,
                    });
                }
            }
        }

        /// <summary>
        /// Virtual goods go into the same dictionary as currencies. A goods id equal to a currency
        /// id keeps the currency's initial count.
        /// </summary>
        private void InitVirtualGoods()
        {
            foreach (VirtualGood goods in EconomySettings.Settings.virtualGoods)
            {
                if (string.IsNullOrEmpty(goods.Id)) continue;

                if (!Currencies.ContainsKey(goods.Id))
                {
                    Currencies.Add(goods.Id, new CurrencyValue()
                    {
                        LocalValue = goods.InitialCount,
                        CloudValue = goods.InitialCount,
                    });
                }
            }
        }

        private Dictionary<string, UserDataValue> UserData = new Dictionary<string, UserDataValue>();

        /// <summary>
        /// The dictionary is empty after ResetState, so the else branch runs only for a repeated id
        /// in the settings: the first value stays, and the last Type and Stored win.
        /// </summary>
        private void InitUserData()
        {
            EldeTo.UserDataValue[] userData = EconomySettings.Settings.GetUserData().ToArray();

            foreach (EldeTo.UserDataValue data in userData)
            {
                if (!string.IsNullOrEmpty(data.Id))
                {
                    if (!UserData.ContainsKey(data.Id))
                    {
                        UserData.Add(data.Id, new UserDataValue()
                        {
                            LocalValue = data.Value,
                            CloudValue = data.Value,

                            Type = data.Type,
                            Stored = data.Stored
                        });
                    }
                    else
                    {
                        UserData[data.Id].Stored = data.Stored;
                        UserData[data.Id].Type = data.Type;
                    }
                }
            }
        }

        private Dictionary<string, GameDataValue> GameData = new Dictionary<string, GameDataValue>();

        /// <summary>
        /// Same rules as InitUserData: the first value is kept for a repeated id, while Type and
        /// Stored come from the last occurrence.
        /// </summary>
        private void InitGameData()
        {
            EldeTo.GameDataValue[] gameData = EconomySettings.Settings.GetGameData().ToArray();

            foreach (EldeTo.GameDataValue data in gameData)
            {
                if (!string.IsNullOrEmpty(data.Id))
                {
                    if (!GameData.ContainsKey(data.Id))
                    {
                        GameData.Add(data.Id, new GameDataValue()
                        {
                            Value = data.Value,

                            Type = data.Type,
                            Stored = data.Stored
                        });
                    }
                    else
                    {
                        GameData[data.Id].Stored = data.Stored;
                        GameData[data.Id].Type = data.Type;
                    }
                }
            }
        }

        /// <summary>
        /// Install rewards in claim order. They are saved only in the file formats, never sent by
        /// the cloud sync.
        /// </summary>
        private List<CashReward> RewardData = new List<CashReward>();

        /// <summary>
        /// Folds the inventory of another id into this one. Get loads it from the cache or from its
        /// file, creating it if neither exists. Nothing is saved or raised here; the caller decides
        /// when to persist.
        /// </summary>
        private void _Merge(string id)
        {
            Inventory inventory = Inventory.Get(id);

            // Currency counts add up in LocalValue only, so the next cloud update pushes the sum
            // as a pending change. Currencies missing here are copied over with both values.
            foreach (string currency in inventory.Currencies.Keys)
            {
                CurrencyValue value = inventory.Currencies[currency];

                if (Currencies.ContainsKey(currency))
                {
                    Currencies[currency].LocalValue += value.LocalValue;
                }
                else
                {
                    Currencies.Add(currency, new CurrencyValue() { CloudValue = value.CloudValue, LocalValue = value.LocalValue });
                }
            }

            // Only this inventory's item ids are visited. Items that exist only in the other
            // inventory are not brought over.
            foreach (string itemId in Items.Keys)
            {
                ItemState otherState = inventory.Items.ContainsKey(itemId) ? inventory.Items[itemId] : null;
                ItemState selfState = Items.ContainsKey(itemId) ? Items[itemId] : null;

                if (otherState != null && selfState != null)
                {
                    selfState.LocalValue += otherState.LocalValue;

                    // Packs the two grant flags into one value: 0x01 when only the other is timed,
                    // 0x10 when only this one is, 0x11 when both are. 0x00 and 0x10 match no case,
                    // so this item keeps its own grant.
                    int grantState = (otherState.hasTime ? 0x01 : 0x00) | (selfState.hasTime ? 0x10 : 0x00);

                    switch (grantState)
                    {
                        case 0x01:
                            {
                                // self state is transferable
                                selfState.hasTime = otherState.hasTime;
                                selfState.GrantDate = otherState.GrantDate;
                                selfState.GrantTime = otherState.GrantTime;
                            }
                            break;

                        case 0x11:
                            {
                                // both are time limited latest time should remain

                                selfState.hasTime = otherState.hasTime;
                                // The later date and the longer duration are chosen independently.
                                // Example: self granted on day 1 for 3 days, other on day 2 for 1
                                // day, gives day 2 for 3 days.
                                selfState.GrantDate = otherState.GrantDate > selfState.GrantDate ? otherState.GrantDate : selfState.GrantDate;
                                selfState.GrantTime = otherState.GrantTime > selfState.GrantTime ? otherState.GrantTime : selfState.GrantTime;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only merges into the connected user, and never into itself; a null, empty or equal id
        /// does nothing.
        /// </summary>
        public static void Merge(string id)
        {
            if (Inventory.Current != null)
            {
                if (!string.IsNullOrEmpty(id) && !string.Equals(Inventory.Current.Id, id))
                {
                    Inventory.Current._Merge(id);
                }
            }
        }

        private Dictionary<string, GameStatisticsValue> Statistics = new Dictionary<string, GameStatisticsValue>();

        /// <summary>
        /// A repeated statistic id keeps its first value and takes its Stored setting from the last
        /// occurrence.
        /// </summary>
        private void InitStatistics()
        {
            foreach (GameStatistic stat in EconomySettings.Settings.statistics)
            {
                if (!string.IsNullOrEmpty(stat.Id))
                {
                    if (!Statistics.ContainsKey(stat.Id))
                    {
                        Statistics.Add(stat.Id, new GameStatisticsValue()
                        {
                            LocalValue = stat.Value,
                            CloudValue = stat.Value,

                            Stored = stat.Stored
                        });
                    }
                    else
                    {
                        Statistics[stat.Id].Stored = stat.Stored;
                    }
                }
            }
        }

        #region File Actions 
        /// <summary>
        /// Builds the per-user path under Unity's persistent data folder from the encoded id. The
        /// extension follows UseJsonFile.
        /// </summary>
        private static string FileName(string id)
        {
            if (string.IsNullOrEmpty(id))
                return string.Empty;

            string hashId = id.Encode();

            return Path.Combine(Application.persistentDataPath, "inv_" + hashId + (UseJsonFile ? ".json" : ".dat"));
        }

        /// <summary>
        /// Any I/O or serialization exception is caught and dropped, so callers get no signal when
        /// the write fails.
        /// </summary>
        private void _SaveState()
        {
            if (!string.IsNullOrEmpty(Id))
            {
                try
                {
                    // FileMode.Create truncates an existing file, so the whole state is rewritten
                    // on each save.
                    using (Stream stream = File.Open(FileName(Id), FileMode.Create, FileAccess.Write))
                    {
                        if (UseJsonFile)
                        {
                            SaveStateActionJson(stream);
                        }
                        else
                        {
                            SaveStateAction(stream);
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        public string ToJsonString()
        {
            return ToJson().serialized;
        }

        /// <summary>
        /// Items are written as an object keyed by item id. Every other section is an array of
        /// small records, and FromJson reads the same keys back.
        /// </summary>
        public JSON ToJson()
        {
            JSON root = new JSON();

            Dictionary<string, JSON> items = new Dictionary<string, JSON>();

            foreach (string itemId in Items.Keys)
            {
                items.Add(itemId, Items[itemId].ToJSON());
            }

            root["items"] = items;

            List<JSON> currencies = new List<JSON>();

            foreach (string currency in Currencies.Keys)
            {
                JSON item = new JSON();

                item["currency"] = currency;

                item["local"] = Currencies[currency].LocalValue;
                item["cloud"] = Currencies[currency].CloudValue;

                currencies.Add(item);
            }

            root["currencies"] = currencies;

            List<JSON> stats = new List<JSON>();

            foreach (string key in Statistics.Keys)
            {
                JSON item = new JSON();

                item["key"] = key;

                item["local"] = Statistics[key].LocalValue;
                item["cloud"] = Statistics[key].CloudValue;

                stats.Add(item);
            }

            root["stats"] = stats;

            List<JSON> userData = new List<JSON>();

            foreach (string key in UserData.Keys)
            {
                JSON json = new JSON();

                json["key"] = key;

                json["local"] = UserData[key].LocalValue;
                json["cloud"] = UserData[key].CloudValue;

                userData.Add(json);
            }

            root["userdata"] = userData;

            List<JSON> gameData = new List<JSON>();

            foreach (string key in GameData.Keys)
            {
                // Only game data stored as Cloud or ManualCloud is written. Other game data is
                // rebuilt from the settings on load.
                if (GameData[key].Stored == DataStored.Cloud || GameData[key].Stored == DataStored.ManualCloud)
                {
                    JSON json = new JSON();

                    json["key"] = key;

                    json["value"] = GameData[key].Value;

                    gameData.Add(json);
                }
            }

            root["gamedata"] = gameData;

            List<JSON> rewards = new List<JSON>();

            foreach (CashReward reward in RewardData)
            {
                rewards.Add(reward.ToJSON());
            }

            root["rewards"] = rewards;

            List<JSON> bits = new List<JSON>();

            foreach (BitValue bitValue in BitData)
            {
                bits.Add(bitValue.ToJSON());
            }

            root["bits"] = bits;

            List<JSON> bfields = new List<JSON>();

            foreach (BitField bitField in BitFields)
            {
                bfields.Add(bitField.ToJSON());
            }

            root["bfields"] = bfields;

            return root;
        }

        /// <summary>
        /// Parses the text through the JSON type and hands the result to FromJson.
        /// </summary>
        public void FromJsonString(string json)
        {
            FromJson(new JSON(json));
        }

        /// <summary>
        /// Sections missing from the input leave the current values untouched. Items, currencies
        /// and stats add unknown keys, user data and game data update only keys already defined,
        /// and rewards and bit lists are replaced wholesale.
        /// </summary>
        public void FromJson(JSON json)
        {
            if (json.HasField("items"))
            {
                JSON items = json.ToJSON("items");

                foreach (string itemId in items.fields.Keys)
                {
                    if (Items.ContainsKey(itemId))
                    {
                        // An existing item is overwritten field by field from JSON, and any field
                        // left out falls back to the FromJSON default.
                        Items[itemId].FromJSON(items.ToJSON(itemId));
                    }
                    else
                    {
                        ItemState state = new ItemState();

                        state.FromJSON(items.ToJSON(itemId));

                        Items.Add(itemId, state);
                    }
                }
            }

            if (json.HasField("currencies"))
            {
                JSON[] currencies = json.ToArray<JSON>("currencies");

                foreach (JSON item in currencies)
                {
                    string currency = item.ToString("currency");

                    if (Currencies.ContainsKey(currency))
                    {
                        Currencies[currency].LocalValue = item.ToInt("local");
                        Currencies[currency].CloudValue = item.ToInt("cloud");
                    }
                    else
                    {
                        CurrencyValue value = new CurrencyValue()
                        {
                            LocalValue = item.ToInt("local"),
                            CloudValue = item.ToInt("cloud"),
                        };

                        Currencies.Add(currency, value);
                    }
                }
            }

            if (json.HasField("stats"))
            {
                JSON[] stats = json.ToArray<JSON>("stats");

                foreach (JSON item in stats)
                {
                    string key = item.ToString("key");

                    if (Statistics.ContainsKey(key))
                    {
                        Statistics[key].LocalValue = item.ToInt("local");
                        Statistics[key].CloudValue = item.ToInt("cloud");
                    }
                    else
                    {
                        // Statistics found only in the save file are treated as cloud-stored, so a
                        // changed value is pushed by Cloud_SetUserStatistics.
                        GameStatisticsValue value = new GameStatisticsValue()
                        {
                            Stored = DataStored.Cloud,

                            LocalValue = item.ToInt("local"),
                            CloudValue = item.ToInt("cloud"),
                        };

                        Statistics.Add(key, value);
                    }
                }
            }

            if (json.HasField("userdata"))
            {
                JSON[] data = json.ToArray<JSON>("userdata");

                foreach (JSON item in data)
                {
                    string key = item.ToString("key");

                    // User data keys no longer in the settings are dropped on load, because the
                    // settings define each key's Type and Stored.
                    if (UserData.ContainsKey(key))
                    {
                        UserData[key].LocalValue = item.ToString("local");
                        UserData[key].CloudValue = item.ToString("cloud");
                    }
                }
            }

            if (json.HasField("gamedata"))
            {
                JSON[] data = json.ToArray<JSON>("gamedata");

                foreach (JSON item in data)
                {
                    string key = item.ToString("key");

                    if (GameData.ContainsKey(key))
                    {
                        GameData[key].Value = item.ToString("value");
                    }
                }
            }

            if (json.HasField("rewards"))
            {
                // Clearing before reading means the file's list replaces the in-memory one instead
                // of adding to it.
                RewardData.Clear();

                JSON[] data = json.ToArray<JSON>("rewards");

                foreach (JSON item in data)
                {
                    CashReward reward = new CashReward();

                    reward.FromJSON(item);

                    RewardData.Add(reward);
                }
            }

            if (json.HasField("bits"))
            {
                BitData.Clear();

                JSON[] data = json.ToArray<JSON>("bits");

                foreach (JSON item in data)
                {
                    BitValue value = new BitValue();

                    value.FromJson(item);

                    BitData.Add(value);
                }
            }

            if (json.HasField("bfields"))
            {
                BitFields.Clear();

                JSON[] data = json.ToArray<JSON>("bfields");

                foreach (JSON field in data)
                {
                    BitField value = new BitField();

                    value.FromJson(field);

                    BitFields.Add(value);
                }
            }
        }

        /// <summary>
        /// Disposing the StreamWriter flushes the text and also closes the underlying file stream.
        /// </summary>
        private void SaveStateActionJson(Stream stream)
        {
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(ToJsonString());
            }
        }

        /// <summary>
        /// Binary layout: for each of items, currencies, statistics, user data, cloud game data and
        /// rewards, a count and then the entries. LoadStateAction reads the sections in this same
        /// order, and bit lists are not part of this layout.
        /// </summary>
        private void SaveStateAction(Stream stream)
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(Items.Keys.Count);

                foreach (string itemId in Items.Keys)
                {
                    writer.Write(itemId);

                    Items[itemId].Save(writer);
                }

                writer.Write(Currencies.Keys.Count);

                foreach (string currency in Currencies.Keys)
                {
                    writer.Write(currency);

                    writer.Write(Currencies[currency].LocalValue);
                    writer.Write(Currencies[currency].CloudValue);
                }

                writer.Write(Statistics.Keys.Count);

                foreach (string key in Statistics.Keys)
                {
                    writer.Write(key);

                    writer.Write(Statistics[key].LocalValue);
                    writer.Write(Statistics[key].CloudValue);
                }

                writer.Write(UserData.Keys.Count);

                foreach (string key in UserData.Keys)
                {
                    writer.Write(key);

                    writer.Write(UserData[key].LocalValue);
                    writer.Write(UserData[key].CloudValue);
                }

                // Game data is filtered, so the matching entries are counted in a first pass; the
                // count has to be written before the entries it describes.
                int gameCount = 0;

                foreach (string key in GameData.Keys)
                {
                    if (GameData[key].Stored == DataStored.Cloud || GameData[key].Stored == DataStored.ManualCloud)
                        gameCount++;
                }

                writer.Write(gameCount);

                foreach (string key in GameData.Keys)
                {
                    if (GameData[key].Stored == DataStored.Cloud || GameData[key].Stored == DataStored.ManualCloud)
                    {
                        writer.Write(key);

                        writer.Write(GameData[key].Value);
                    }
                }

                writer.Write(RewardData.Count);

                foreach (CashReward reward in RewardData)
                {
                    reward.Save(writer);
                }
            }
        }

        /// <summary>
        /// A missing file leaves the defaults from InitState in place. A read or parse error is
        /// swallowed and leaves whatever was applied before the failure.
        /// </summary>
        private void _LoadState()
        {
            if (!string.IsNullOrEmpty(Id))
            {
                if (File.Exists(FileName(Id)))
                {
                    try
                    {
                        using (Stream stream = File.Open(FileName(Id), FileMode.Open, FileAccess.Read))
                        {
                            if (UseJsonFile)
                            {
                                LoadStateActionJson(stream);
                            }
                            else
                            {
                                LoadStateAction(stream);
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// The whole file is read as text and then applied through FromJsonString.
        /// </summary>
        private void LoadStateActionJson(Stream stream)
        {
            string json = string.Empty;

            using (StreamReader reader = new StreamReader(stream))
            {
                json = reader.ReadToEnd();
            }

            FromJsonString(json);
        }

        /// <summary>
        /// Reads the sections in the order SaveStateAction wrote them. Each count prefix says how
        /// many entries follow.
        /// </summary>
        private void LoadStateAction(Stream stream)
        {
            using (BinaryReader reader = new BinaryReader(stream))
            {
                int items = reader.ReadInt32();

                for (int i = 0; i < items; i++)
                {
                    string itemId = reader.ReadString();

                    if (HasItem(itemId))
                    {
                        // Saved item states replace the catalog defaults as whole objects,
                        // including grant data.
                        Items[itemId] = ItemState.Load(reader);
                    }
                    else
                    {
                        Items.Add(itemId, ItemState.Load(reader));
                    }
                }

                int currencies = reader.ReadInt32();

                for (int i = 0; i < currencies; i++)
                {
                    string currency = reader.ReadString();

                    int local = reader.ReadInt32();
                    int cloud = reader.ReadInt32();

                    if (Currencies.ContainsKey(currency))
                    {
                        Currencies[currency].LocalValue = local;
                        Currencies[currency].CloudValue = cloud;
                    }
                    else
                    {
                        Currencies.Add(currency, new CurrencyValue()
                        {
                            LocalValue = local,
                            CloudValue = cloud,
                        });
                    }
                }

                int stats = reader.ReadInt32();

                for (int i = 0; i < stats; i++)
                {
                    string key = reader.ReadString();

                    int local = reader.ReadInt32();
                    int cloud = reader.ReadInt32();

                    if (Statistics.ContainsKey(key))
                    {
                        Statistics[key].LocalValue = local;
                        Statistics[key].CloudValue = cloud;
                    }
                    else
                    {
                        // Statistics found only in the file get the default Stored value of the
                        // enum.
                        Statistics.Add(key, new GameStatisticsValue()
                        {
                            LocalValue = local,
                            CloudValue = cloud,
                        });
                    }
                }

                int userData = reader.ReadInt32();

                for (int i = 0; i < userData; i++)
                {
                    string key = reader.ReadString();

                    string local = reader.ReadString();
                    string cloud = reader.ReadString();

                    // The two strings are always read to keep the stream position, but are applied
                    // only to keys the settings define.
                    if (UserData.ContainsKey(key))
                    {
                        UserData[key].LocalValue = local;
                        UserData[key].CloudValue = cloud;
                    }
                }

                int gameData = reader.ReadInt32();

                for (int i = 0; i < gameData; i++)
                {
                    string key = reader.ReadString();

                    if (GameData.ContainsKey(key))
                    {
                        string value = reader.ReadString();

                        GameData[key].Value = value;
                    }
                }

                int rewards = reader.ReadInt32();

                // Rewards are the last section. The list is rebuilt from the file instead of
                // merged.
                RewardData.Clear();

                for (int i = 0; i < rewards; i++)
                {
                    RewardData.Add(CashReward.Load(reader));
                }
            }
        }
        #endregion

        #region Game Data
        public bool HasGameData(string key)
        {
            return GameData.ContainsKey(key);
        }

        /// <summary>
        /// Returns the stored integer for Integer keys, a random value for RandomInteger keys
        /// stored as "min-max", and defaultValue for unknown keys, other types or text that does
        /// not parse.
        /// </summary>
        public int GetGameDataInt(string key, int defaultValue = 0)
        {
            if (GameData.ContainsKey(key))
            {
                if (GameData[key].Type == GameDataType.Integer)
                {
                    int value;

                    if (int.TryParse(GameData[key].Value, out value))
                        return value;
                }

                if (GameData[key].Type == GameDataType.RandomInteger)
                {
                    int min, max;

                    // Example: "5-10" splits into two parts. A negative bound such as "-5-10"
                    // splits into three, so the method falls through to the default.
                    string[] parts = GameData[key].Value.Split('-');

                    if (parts != null && parts.Length == 2)
                    {
                        if (int.TryParse(parts[0], out min) && int.TryParse(parts[1], out max))
                        {
                            // Unity's integer Random.Range excludes max, so "5-10" returns 5 to 9.
                            return UnityEngine.Random.Range(min, max);
                        }
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns the raw text only for keys typed String. Other types give defaultValue, even
        /// though their value is also stored as text.
        /// </summary>
        public string GetGameDataString(string key, string defaultValue = "")
        {
            if (GameData.ContainsKey(key) && GameData[key].Type == GameDataType.String)
            {
                return GameData[key].Value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Parsing uses float.TryParse with the current culture. Unity's float Random.Range
        /// includes both ends of the range.
        /// </summary>
        public float GetGameDataSingle(string key, float defaultValue = 0)
        {
            if (GameData.ContainsKey(key))
            {
                if (GameData[key].Type == GameDataType.Float)
                {
                    float value;

                    if (float.TryParse(GameData[key].Value, out value))
                        return value;
                }

                if (GameData[key].Type == GameDataType.RandomFloat)
                {
                    float min, max;

                    string[] parts = GameData[key].Value.Split('-');

                    if (parts != null && parts.Length == 2)
                    {
                        if (float.TryParse(parts[0], out min) && float.TryParse(parts[1], out max))
                        {
                            return UnityEngine.Random.Range(min, max);
                        }
                    }
                }
            }

            return defaultValue;
        }

        public bool HasUserData(string key)
        {
            return UserData.ContainsKey(key);
        }

        /// <summary>
        /// Reads the local copy, so values that are not yet synced are already visible. The parsing
        /// rules match GetGameDataInt.
        /// </summary>
        public int GetUserDataInt(string key, int defaultValue = 0)
        {
            if (UserData.ContainsKey(key))
            {
                if (UserData[key].Type == GameDataType.Integer)
                {
                    int value;

                    if (int.TryParse(UserData[key].LocalValue, out value))
                        return value;
                }

                if (UserData[key].Type == GameDataType.RandomInteger)
                {
                    int min, max;

                    string[] parts = UserData[key].LocalValue.Split('-');

                    if (parts != null && parts.Length == 2)
                    {
                        if (int.TryParse(parts[0], out min) && int.TryParse(parts[1], out max))
                        {
                            return UnityEngine.Random.Range(min, max);
                        }
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns LocalValue whatever the key's Type, or an empty string for an unknown key.
        /// </summary>
        public string GetUserData(string key)
        {
            return UserData.ContainsKey(key) ? UserData[key].LocalValue : string.Empty;
        }

        public string GetUserDataString(string key, string defaultValue = "")
        {
            if (UserData.ContainsKey(key) && UserData[key].Type == GameDataType.String)
            {
                return UserData[key].LocalValue;
            }

            return defaultValue;
        }

        public float GetUserDataSingle(string key, float defaultValue = 0)
        {
            if (UserData.ContainsKey(key))
            {
                if (UserData[key].Type == GameDataType.Float)
                {
                    float value;

                    if (float.TryParse(UserData[key].LocalValue, out value))
                        return value;
                }

                if (UserData[key].Type == GameDataType.RandomFloat)
                {
                    float min, max;

                    string[] parts = UserData[key].LocalValue.Split('-');

                    if (parts != null && parts.Length == 2)
                    {
                        if (float.TryParse(parts[0], out min) && float.TryParse(parts[1], out max))
                        {
                            return UnityEngine.Random.Range(min, max);
                        }
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Turns one uppercase hex digit into its value 0 to 15. Lowercase letters and any other
        /// character give 0.
        /// </summary>
        private char characterToValue(int c)
        {
            if (c >= '0' && c <= '9') return (char)(c - '0');

            if (c >= 'A' && c <= 'F') return (char)(c - 'A' + 0x0A);

            return (char)0;
        }

        /// <summary>
        /// Inverse of characterToValue. For 10 to 15 it adds the value to '7', so 10 becomes 'A'
        /// and 15 becomes 'F'; values outside 0 to 15 give '0'.
        /// </summary>
        private char valueToCharacter(int v)
        {
            if (v >= 0 && v <= 9) return (char)(v + '0');

            if (v >= 0x0A && v <= 0x0F) return (char)('7' + v);

            return '0';
        }

        /// <summary>
        /// Treats the user data string as hex digits holding 4 bits each. Example: index 6 gives
        /// digit 1 and bit 2; if that digit is '3', it becomes 3 | 4 = 7 and is written back as
        /// '7'. An index past the end of the string throws.
        /// </summary>
        public void AddBit(string key, int index)
        {
            if (UserData.ContainsKey(key))
            {
                string current = UserData[key].LocalValue;

                int idx = index / 4;
                int bit = index - (idx * 4);

                char value = characterToValue(UserData[key].LocalValue[idx]);

                // Strings are immutable, so the digit is replaced by removing it and inserting the
                // new digit at the same position.
                UserData[key].LocalValue = UserData[key].LocalValue.Remove(idx, 1);

                value |= (char)(1 << bit);

                UserData[key].LocalValue = UserData[key].LocalValue.Insert(idx, valueToCharacter(value).ToString());
            }

            // The change is queued for Cloud_UpdateBits even when the key is unknown locally. No
            // event is raised and nothing is saved here.
            BitData.Add(new BitValue() { KeyName = key, BitIndex = index, Operation = BitOperation.Add });
        }

        /// <summary>
        /// Clears one bit by masking with the nibble's other three bits. Example: index 6 on digit
        /// '7' gives 7 &amp; (0x0F ^ 4) = 3, written as '3'.
        /// </summary>
        public void DelBit(string key, int index)
        {
            if (UserData.ContainsKey(key))
            {
                string current = UserData[key].LocalValue;

                int idx = index / 4;
                int bit = index - (idx * 4);

                char value = characterToValue(UserData[key].LocalValue[idx]);

                UserData[key].LocalValue = UserData[key].LocalValue.Remove(idx, 1);

                value &= (char)(0x0F ^ (1 << bit));

                UserData[key].LocalValue = UserData[key].LocalValue.Insert(idx, valueToCharacter(value).ToString());
            }

            BitData.Add(new BitValue() { KeyName = key, BitIndex = index, Operation = BitOperation.Del });
        }

        /// <summary>
        /// Sets the whole bit string locally and queues it. Cloud_UpdateBits sends queued fields
        /// before any single bit change.
        /// </summary>
        public void InitBits(string key, string value)
        {
            if (UserData.ContainsKey(key))
            {
                UserData[key].LocalValue = value;
            }

            BitFields.Add(new BitField() { KeyName = key, KeyValue = value });
        }

        /// <summary>
        /// Uses the same digit and bit split as AddBit. An unknown key returns false, and an index
        /// past the string's end throws.
        /// </summary>
        public bool HasBit(string key, int index)
        {
            if (UserData.ContainsKey(key))
            {
                string userdata = UserData[key].LocalValue;

                int idx = index / 4;
                int bit = index - (idx * 4);

                char value = characterToValue(userdata[idx]);

                return (value & (1 << bit)) == (1 << bit);
            }

            return false;
        }

        /// <summary>
        /// Pending bit operations and field initializations. They are saved only in the JSON format
        /// and are removed as each cloud call succeeds.
        /// </summary>
        private List<BitValue> BitData = new List<BitValue>();
        private List<BitField> BitFields = new List<BitField>();

        /// <summary>
        /// Each overload writes only when the key's declared Type matches the argument's type. A
        /// mismatch is ignored silently. Changes stay local until Cloud_SetUserData runs.
        /// </summary>
        public void SetUserData(string key, int value)
        {
            if (UserData.ContainsKey(key) && UserData[key].Type == GameDataType.Integer)
            {
                UserData[key].LocalValue = value.ToString();

                CallInventoryStateChanged();
            }
        }

        public void SetUserData(string key, string value)
        {
            if (UserData.ContainsKey(key) && UserData[key].Type == GameDataType.String)
            {
                UserData[key].LocalValue = value.ToString();

                CallInventoryStateChanged();
            }
        }

        public void SetUserData(string key, float value)
        {
            if (UserData.ContainsKey(key) && UserData[key].Type == GameDataType.Float)
            {
                UserData[key].LocalValue = value.ToString();

                CallInventoryStateChanged();
            }
        }
        #endregion

        #region Statistics
        /// <summary>
        /// Returns a copy of the keys, so callers can hold or change the array without affecting
        /// the dictionary.
        /// </summary>
        public string[] GetStatisticKeys()
        {
            List<string> codes = new List<string>(Statistics.Keys);

            return codes.ToArray();
        }

        /// <summary>
        /// Reads LocalValue, which already includes changes not yet sent.
        /// </summary>
        public int GetStatistic(string key, int defaultValue = 0)
        {
            return Statistics.ContainsKey(key) ? Statistics[key].LocalValue : defaultValue;
        }

        /// <summary>
        /// Changes only the local value. The next _UpdateState pushes it when the statistic is not
        /// stored Local.
        /// </summary>
        public void SetStatistic(string key, int value)
        {
            if (Statistics.ContainsKey(key))
            {
                Statistics[key].LocalValue = value;

                CallInventoryStateChanged();
            }
        }

        /// <summary>
        /// Unknown keys are ignored. Add and Sub change only LocalValue and raise the state event,
        /// and the cloud sync pushes the new total later.
        /// </summary>
        public void AddStatistic(string key, int amount)
        {
            if (Statistics.ContainsKey(key))
            {
                Statistics[key].LocalValue += amount;

                CallInventoryStateChanged();
            }
        }

        public void SubStatistic(string key, int amount)
        {
            if (Statistics.ContainsKey(key))
            {
                Statistics[key].LocalValue -= amount;

                CallInventoryStateChanged();
            }
        }
        #endregion

        #region Currencies
        /// <summary>
        /// Codes for currencies and virtual goods alike, since both share one dictionary.
        /// </summary>
        public string[] GetCurrencyCodes()
        {
            return new List<string>(Currencies.Keys).ToArray();
        }
        #endregion

        #region Virtual Goods
        public string[] GetVirtualGoodCodes()
        {
            return null;
        }
        #endregion

        #region Items
        /// <summary>
        /// A copy of the item ids, including ids added from the cloud or a save file.
        /// </summary>
        public string[] GetItemCodes()
        {
            return new List<string>(Items.Keys).ToArray();
        }
        #endregion

        #region Economy Actions
        /// <summary>
        /// Changes the count without raising an event or saving. FinishPurchaseItem and
        /// _RestoreItem use it to batch changes and report them once.
        /// </summary>
        public void ModItem(string item, int amount)
        {
            if (HasItem(item))
                Items[item].LocalValue += amount;
        }

        /// <summary>
        /// Lowers the local count, which can go below zero. Cloud_UpdateItems later reports the
        /// difference as consumed uses.
        /// </summary>
        public void UseItem(string item, int amount)
        {
            if (HasItem(item))
            {
                Items[item].LocalValue -= amount;

                CallInventoryStateChanged();
            }
        }

        public int GetItem(string item)
        {
            return HasItem(item) ? Items[item].LocalValue : 0;
        }

        public bool HasItem(string item)
        {
            return !string.IsNullOrEmpty(item) ? Items.ContainsKey(item) : false;
        }

        /// <summary>
        /// An item is usable while its count is positive or a timed grant is still running.
        /// </summary>
        internal bool HasItemToUse(string item)
        {
            if (HasItem(item))
                return Items[item].LocalValue > 0 || Items[item].HasTime();

            return false;
        }

        internal bool HasCurrency(string currency)
        {
            return !string.IsNullOrEmpty(currency) ? Currencies.ContainsKey(currency) : false;
        }

        internal int GetCurrency(string currency)
        {
            return !string.IsNullOrEmpty(currency) && Currencies.ContainsKey(currency) ? Currencies[currency].LocalValue : 0;
        }

        /// <summary>
        /// Like AddCurrency but raises no event. A negative amount deducts, as FinishPurchaseItem
        /// does with the price.
        /// </summary>
        internal void ModCurrency(string currency, int amount)
        {
            if (!string.IsNullOrEmpty(currency) && Currencies.ContainsKey(currency))
                Currencies[currency].LocalValue += amount;
        }

        /// <summary>
        /// A zero amount and unknown codes are skipped, so no event fires without a change.
        /// </summary>
        internal void AddCurrency(string currency, int amount)
        {
            if (!string.IsNullOrEmpty(currency) && Currencies.ContainsKey(currency) && amount != 0)
            {
                Currencies[currency].LocalValue += amount;

                CallInventoryStateChanged();
            }
        }

        internal void SubCurrency(string currency, int amount)
        {
            if (!string.IsNullOrEmpty(currency) && Currencies.ContainsKey(currency) && amount != 0)
            {
                Currencies[currency].LocalValue -= amount;

                CallInventoryStateChanged();
            }
        }

        /// <summary>
        /// Reaches the target by adding the difference. Example: local 30, set to 50, adds 20 and
        /// fires one event; setting it to 30 again does nothing.
        /// </summary>
        internal void SetCurrency(string currency, int value)
        {
            if (!string.IsNullOrEmpty(currency) && Currencies.ContainsKey(currency) && Currencies[currency].LocalValue != value)
            {
                AddCurrency(currency, value - Currencies[currency].LocalValue);
            }
        }

        /// <summary>
        /// Returns the first record with that install id, or null.
        /// </summary>
        private CashReward FindReward(string InstallId)
        {
            foreach (CashReward reward in RewardData)
            {
                if (reward.InstallId == InstallId)
                    return reward;
            }

            return null;
        }

        /// <summary>
        /// Any record counts, whether reserved or delivered, so an install id can be claimed only
        /// once.
        /// </summary>
        public bool HasReward(string InstallId)
        {
            foreach (CashReward reward in RewardData)
            {
                if (reward.InstallId == InstallId)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True only when a matching record is in the delivered state.
        /// </summary>
        public bool HasRewarded(string InstallId)
        {
            foreach (CashReward reward in RewardData)
            {
                if (reward.InstallId == InstallId && reward.State == "D")
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reserves a reward once per install id and saves right away, so the claim survives a
        /// restart. Returns false if the id already has a record.
        /// </summary>
        public bool ClaimReward(string Title, string InstallId, string Currency, int Reward)
        {
            if (!HasReward(InstallId))
            {
                RewardData.Add(new CashReward()
                {
                    Title = Title,
                    InstallId = InstallId,
                    Currency = Currency,
                    Reward = Reward,
                    State = "R"
                });

                _SaveState();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs once per reward: the reward is marked delivered, the currency is credited through
        /// AddCurrency (which raises the state event), the state is saved, and a dialog reports the
        /// reward. The dialog text uses the currency's plural name from the settings.
        /// </summary>
        public void DeliverReward(string InstallId)
        {
            if (HasReward(InstallId) && !HasRewarded(InstallId))
            {
                CashReward reward = FindReward(InstallId);

                if (reward != null)
                {
                    reward.State = "D";

                    AddCurrency(reward.Currency, reward.Reward);

                    _SaveState();

                    if (string.IsNullOrEmpty(reward.Title))
                        reward.Title = "this application";

                    VirtualCurrency currency = EconomySettings.Settings.GetCurrency(reward.Currency);

                    MessageDialog.Show(null, "Download Reward", "Thank you for downloading " + reward.Title + ", you have been rewarded with " + reward.Reward + " " + currency.Plural + ".", new string[] { "OK" }, null);
                }
            }
        }

        /// <summary>
        /// Delivers every reserved reward whose target app is now installed. DeliverReward changes
        /// only the reward's state, not the list, so the loop can go on.
        /// </summary>
        public void CheckRewardStates()
        {
            foreach (CashReward reward in RewardData)
            {
                if (reward.State == "R" && ServiceUtility.IsAppInstalled(reward.InstallId))
                {
                    DeliverReward(reward.InstallId);
                }
            }
        }

        /// <summary>
        /// Applies bundle contents to Inventory.Current rather than to this instance. An item adds
        /// one whatever its quantity, currencies and goods add their quantity, and tables add
        /// nothing.
        /// </summary>
        private void BundleToInventory(List<BundleItem> items)
        {
            if (items != null)
            {
                foreach (BundleItem bundleItem in items)
                {
                    switch (bundleItem.Type)
                    {
                        case BundleItemType.Item:
                            Inventory.Current.ModItem(bundleItem.ItemId, 1);
                            break;
                        case BundleItemType.Currency:
                            Inventory.Current.ModCurrency(bundleItem.ItemId, bundleItem.Quantity);
                            break;
                        case BundleItemType.VirtualGood:
                            Inventory.Current.ModCurrency(bundleItem.ItemId, bundleItem.Quantity);
                            break;
                        case BundleItemType.Table:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// A catalog miss does nothing. The price in the given currency is deducted, except for the
        /// "RM" code, which is also left out of cloud currency sync. Bundle contents and a
        /// non-consumable unit are then added, followed by one save and one event.
        /// </summary>
        public void FinishPurchaseItem(string itemId, string currency)
        {
            CatalogItem sku = EconomySettings.Settings.FindItemWithItemId(itemId, string.Empty);

            if (sku != null)
            {
                if (currency != "RM")
                {
                    int price = sku.GetPriceTag(currency);

                    ModCurrency(currency, -price);
                }

                BundleToInventory(sku.BundleItems);

                if (sku.PurchaseType == PurchaseType.NonConsumable)
                {
                    ModItem(itemId, 1);
                }

                _SaveState();

                CallInventoryStateChanged();
            }
        }

        /// <summary>
        /// Starts a timed grant from now. hasTime becomes true only when the duration is positive,
        /// since HasTime compares an elapsed time near zero with that duration. The state is saved
        /// before the service is told of the grant.
        /// </summary>
        public void GrantItem(string itemId, TimeSpan time)
        {
            if (HasItem(itemId))
            {
                Items[itemId].GrantDate = DateTime.Now;
                Items[itemId].GrantTime = time;
                Items[itemId].hasTime = Items[itemId].HasTime();

                _SaveState();

                EconomyService.CallItemGranted(itemId);

                CallInventoryStateChanged();
            }
        }

        /// <summary>
        /// Ends the grant without saving to disk and without the service revoke call that
        /// UpdateRevokeCheck makes.
        /// </summary>
        public void RevokeItem(string itemId)
        {
            if (HasItem(itemId))
            {
                Items[itemId].GrantTime = TimeSpan.Zero;
                Items[itemId].hasTime = false;

                CallInventoryStateChanged();
            }
        }

        /// <summary>
        /// Sets the local count to exactly 1 when count is positive, otherwise to 0. Example: a
        /// local count of 3 with count 5 applies 1 - 3 = -2, leaving 1.
        /// </summary>
        private void _RestoreItem(string itemId, int count)
        {
            if (count > 0)
            {
                ModItem(itemId, 1 - GetItem(itemId));
            }
            else
            {
                ModItem(itemId, -GetItem(itemId));
            }
        }

        public static void RestoreItem(string itemId, int count)
        {
            if (Inventory.Current != null)
            {
                Inventory.Current._RestoreItem(itemId, count);
            }
        }

        /// <summary>
        /// Clears every expired timed grant, tells the economy service about each one, and saves
        /// once if any expired.
        /// </summary>
        private void UpdateRevokeCheck()
        {
            bool isRevoked = false;

            foreach (string itemId in Items.Keys)
            {
                ItemState item = Items[itemId];

                if (item.IsRevoked())
                {
                    isRevoked = true;

                    EconomyService.CallRevokeItem(itemId);
                }
            }

            if (isRevoked)
            {
                _SaveState();
            }
        }
        #endregion

        #region Cloud Sync
        public static void SaveState()
        {
            if (Inventory.Current != null)
            {
                Inventory.Current._SaveState();
            }
        }

        /// <summary>
        /// Pushes local changes first, then checks grant expiry. Expiry is checked even when the
        /// push was skipped.
        /// </summary>
        public static void UpdateState()
        {
            if (Inventory.Current != null)
            {
                Inventory.Current._UpdateState();
                Inventory.Current.UpdateRevokeCheck();
            }
        }

        /// <summary>
        /// Nothing happens, and the callback is not called, when no user is connected.
        /// </summary>
        public static void UpdateFromCloud(Action callback)
        {
            if (Inventory.Current != null)
            {
                Inventory.Current.Cloud_GetUserInventory(callback);
            }
        }

        /// <summary>
        /// Does nothing unless the user is logged in and sync is not paused. Each step starts its
        /// own requests, and the task counter saves once after the last of them answers.
        /// </summary>
        private void _UpdateState()
        {
            if (CloudService.IsLoggedIn && !Paused)
            {
                Cloud_UpdateCurrencies();

                Cloud_UpdateBits();

                Cloud_SetUserStatistics();
                Cloud_SetUserData();

                Cloud_UpdateItems();
            }
        }

        /// <summary>
        /// Applies the cloud values carried on the login profile to that user's inventory, then
        /// deletes the profile's login data field so later calls do not apply it again.
        /// </summary>
        public static void UpdateLoginData(IUserProfile profile)
        {
            Inventory inventory = Inventory.Get(profile.UserId);

            inventory.Cloud_UpdateCurrencyData(profile);

            inventory.Cloud_UpdateGameData(profile);

            inventory.Cloud_UpdateUserData(profile);
            inventory.Cloud_UpdateUserDataReadOnly(profile);
            inventory.Cloud_UpdateUserItems(profile);

            profile.DelField("login_data");
        }

        /// <summary>
        /// Applies server balances without losing pending local changes. Example: cloud 100 and
        /// local 120 (20 pending); the server now reports 150, so change is 50, local becomes 170
        /// and cloud 150, keeping the 20 pending.
        /// </summary>
        private void UpdateCurrencies(Dictionary<string, int> data)
        {
            if (data != null)
            {
                foreach (string currency in data.Keys)
                {
                    int value = data[currency];

                    if (!Currencies.ContainsKey(currency))
                    {
                        Currencies.Add(currency, new CurrencyValue()
                        {
                            LocalValue = value,
                            CloudValue = value,
                        });
                    }
                    else
                    {
                        int change = value - Currencies[currency].CloudValue;

                        Currencies[currency].LocalValue += change;
                        Currencies[currency].CloudValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Items apply the same delta rule as currencies. Unknown ids are added with no timed
        /// grant, and empty ids are skipped.
        /// </summary>
        private void UpdateItems(CloudItem[] items)
        {
            if (items != null)
            {
                foreach (CloudItem item in items)
                {
                    if (!string.IsNullOrEmpty(item.ItemId))
                    {
                        int value = item.Count;

                        if (Items.ContainsKey(item.ItemId))
                        {
                            int change = value - Items[item.ItemId].CloudValue;

                            Items[item.ItemId].LocalValue += change;
                            Items[item.ItemId].CloudValue = value;
                        }
                        else
                        {
                            Items.Add(item.ItemId, new ItemState()
                            {
                                LocalValue = value,
                                CloudValue = value,

                                hasTime = false,
                                GrantDate = DateTime.Now,
                                GrantTime = TimeSpan.Zero,
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes currencies and items from the service. On success the task is marked as
        /// changed so the result is saved; an error only closes the task.
        /// </summary>
        private void Cloud_GetUserInventory(Action callback)
        {
            AddTask();

            CloudService.GetUserInventory(delegate (CloudInventoryResult result) {
                UpdateCurrencies(result.VirtualCurrencies);
                UpdateItems(result.Items);

                // The callback runs before DeckTask, so on the last open task it sees the new
                // values before they are saved and the event fires.
                if (callback != null)
                    callback();

                DeckTask(true);
            },
            delegate (ServiceError error) {
                if (callback != null)
                    callback();

                DeckTask(false);
            });
        }

        private void Cloud_UpdateCurrencyData(IUserProfile profile)
        {
            Dictionary<string, int> data = CloudService.GetCurrencies(profile);

            UpdateCurrencies(data);
        }

        private void Cloud_UpdateUserItems(IUserProfile profile)
        {
            CloudItem[] items = CloudService.GetUserItems(profile);

            UpdateItems(items);
        }

        /// <summary>
        /// While any field initialization is pending, only those are sent this round; bit changes
        /// wait for a round with no pending fields. Each entry is removed only after its cloud call
        /// succeeds, so failures are retried on the next update.
        /// </summary>
        private void Cloud_UpdateBits()
        {
            // always update initial fields

            if (BitFields.Count > 0)
            {
                // Working on a copy keeps the loop valid if a callback removes the entry from the
                // list before the loop ends.
                BitField[] fields = BitFields.ToArray();

                for (int i = 0; i < fields.Length; i++)
                {
                    BitField bit = fields[i];

                    Cloud_InitBits(bit.KeyName, bit.KeyValue, delegate (bool success) {
                        if (success)
                            BitFields.Remove(bit);
                    });
                }
            }
            else
            {
                BitValue[] bits = BitData.ToArray();

                for (int i = 0; i < bits.Length; i++)
                {
                    BitValue bitValue = bits[i];

                    if (bitValue.Operation == BitOperation.Add)
                    {
                        Cloud_AddBit(bitValue.KeyName, bitValue.BitIndex, delegate (bool success) {
                            if (success)
                                BitData.Remove(bitValue);
                        });
                    }
                    else
                    {
                        Cloud_DelBit(bitValue.KeyName, bitValue.BitIndex, delegate (bool success) {
                            if (success)
                                BitData.Remove(bitValue);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The keys are copied first because the success callbacks write to currency entries while
        /// the loop may still be running.
        /// </summary>
        private void Cloud_UpdateCurrencies()
        {
            string[] keys = new string[Currencies.Count];

            Currencies.Keys.CopyTo(keys, 0);

            foreach (string currency in keys)
            {
                // MONEY IS ONLY STORED LOCALLY NOT IN CLOUD
                if (currency == "RM")
                    continue;

                // Sends only the pending difference. Example: local 120 and cloud 100 send an add
                // of 20; local 90 sends a subtraction of 10; equal values send nothing.
                int value = Currencies[currency].LocalValue - Currencies[currency].CloudValue;

                if (value > 0)
                {
                    Cloud_AddCurrency(currency, value);
                }
                else if (value < 0)
                {
                    Cloud_SubCurrency(currency, -value);
                }
            }
        }

        /// <summary>
        /// Only consumption is pushed: a local count above the cloud count sends nothing.
        /// </summary>
        private void Cloud_UpdateItems()
        {
            string[] keys = new string[Items.Count];
            
            Items.Keys.CopyTo(keys, 0);
            
            foreach (string itemId in Items.Keys)
            {
                if (string.IsNullOrEmpty(itemId))
                    continue;

                if (Items[itemId].LocalValue != Items[itemId].CloudValue)
                {
                    // Example: cloud 5 and local 3 report 2 uses. The service answer then sets
                    // both counts to its remaining uses.
                    int used = Items[itemId].CloudValue - Items[itemId].LocalValue;

                    if (used > 0)
                    {
                        Cloud_ConsumeItem(itemId, used);
                    }
                }
            }
        }

        /// <summary>
        /// Skipped, without opening a task, when no cloud service is active.
        /// </summary>
        private void Cloud_ConsumeItem(string itemId, int used)
        {
            if (BaseService<ICloudService>.Current != null)
            {
                AddTask();

                BaseService<ICloudService>.Current.ConsumeItem(itemId, used, delegate (CloudConsumeResult result) {
                    Items[result.ItemId].LocalValue = result.RemainingUses;
                    Items[result.ItemId].CloudValue = result.RemainingUses;

                    DeckTask(true);
                }, delegate (ServiceError error) {
                    DeckTask(false);
                });
            }
        }

        /// <summary>
        /// Does nothing, and calls no callback, for an unknown key, so the queued entry stays in
        /// BitData.
        /// </summary>
        private void Cloud_AddBit(string key, int bitIndex, Action<bool> callback)
        {
            if (UserData.ContainsKey(key))
            {
                // Each hex digit holds 4 bits, so a string "00FF" gives a size of 16. The service
                // answer replaces both copies of the string.
                int bitSize = UserData[key].LocalValue.Length * 4;

                AddTask();

                CloudService.AddBit(key, bitIndex, bitSize, delegate (UserDataResult result) {
                    string value = result.Data[key];

                    UserData[key].CloudValue = value;
                    UserData[key].LocalValue = value;

                    if (callback != null)
                        callback(true);

                    DeckTask(true);
                }, delegate (ServiceError error) {
                    if (callback != null)
                        callback(false);

                    DeckTask(false);
                });
            }
        }

        private void Cloud_DelBit(string key, int bitIndex, Action<bool> callback)
        {
            if (UserData.ContainsKey(key))
            {
                int bitSize = UserData[key].LocalValue.Length * 4;

                AddTask();

                CloudService.DelBit(key, bitIndex, bitSize, delegate (UserDataResult result) {
                    string value = result.Data[key];

                    UserData[key].CloudValue = value;
                    UserData[key].LocalValue = value;

                    if (callback != null)
                        callback(true);

                    DeckTask(true);
                }, delegate (ServiceError error) {
                    if (callback != null)
                        callback(false);

                    DeckTask(false);
                });
            }
        }

        // used to load initial fields if they do no exist
        private void Cloud_InitBits(string key, string bValue, Action<bool> callback)
        {
            // Opens a task and asks the service to set the key's bits. On success both copies take
            // the value the service returns.
            AddTask();

            CloudService.InitBits(key, bValue, delegate (UserDataResult result) {
                string value = result.Data[key];

                UserData[key].CloudValue = value;
                UserData[key].LocalValue = value;

                if (callback != null)
                    callback(true);

                DeckTask(true);
            }, delegate (ServiceError error) {
                if (callback != null)
                    callback(false);

                DeckTask(false);
            });
        }

        /// <summary>
        /// Increases the cloud balance by amount. The answer carries the new balance and the change
        /// the service applied.
        /// </summary>
        private void Cloud_AddCurrency(string currency, int amount)
        {
            AddTask();

            CloudService.AddCurrency(currency, amount, delegate (CloudUserCurrencyResult result) {
                // Keeps local changes made while the request was open. Example: local 120 and
                // cloud 100 sent +20; local is now 125, and the answer gives balance 120 with a
                // change of 20. delta = 125 - 100 - 20 = 5, so local becomes 125 and cloud 120.
                int delta = Currencies[currency].LocalValue - Currencies[currency].CloudValue - result.BalanceChange;

                Currencies[currency].LocalValue = result.Balance + delta;
                Currencies[currency].CloudValue = result.Balance;

                DeckTask(true);

            }, delegate (ServiceError error) {
                DeckTask(false);
            });
        }

        private void Cloud_SubCurrency(string currency, int amount)
        {
            AddTask();

            // Same rule as Cloud_AddCurrency: changes made while the request was open survive in
            // the local value.
            CloudService.SubCurrency(currency, amount, delegate (CloudUserCurrencyResult result) {
                int delta = Currencies[currency].LocalValue - Currencies[currency].CloudValue - result.BalanceChange;

                Currencies[currency].LocalValue = result.Balance + delta;
                Currencies[currency].CloudValue = result.Balance;

                DeckTask(true);
            }, delegate (ServiceError error) {
                DeckTask(false);
            });
        }

        /// <summary>
        /// Matches Stored exactly, so each call returns the keys of one storage kind.
        /// </summary>
        private string[] UserDataStoredKeys(DataStored stored)
        {
            List<string> keys = new List<string>();

            foreach (string key in UserData.Keys)
            {
                if (UserData[key].Stored == stored)
                    keys.Add(key);
            }

            return keys.ToArray();
        }

        private string[] GameDataStoredKeys(DataStored stored)
        {
            List<string> keys = new List<string>();

            foreach (string key in GameData.Keys)
            {
                if (GameData[key].Stored == stored)
                    keys.Add(key);
            }

            return keys.ToArray();
        }

        /// <summary>
        /// Reads game data carried on the login profile. Keys not defined in the settings are added
        /// as String type.
        /// </summary>
        private void Cloud_UpdateGameData(IUserProfile profile)
        {
            EldeTo.Cloud.GameDataResult result = CloudService.GetGameData(profile);

            if (result != null)
            {
                foreach (string key in result.GameData.Keys)
                {
                    if (GameData.ContainsKey(key))
                    {
                        GameData[key].Value = result.GameData[key];
                    }
                    else
                    {
                        GameData.Add(key, new GameDataValue() { Type = GameDataType.String, Value = result.GameData[key] });
                    }
                }
            }
        }

        /// <summary>
        /// Requests only game data stored as Cloud; ManualCloud keys are not included here.
        /// </summary>
        private void Cloud_GetGameData()
        {
            string[] keys = GameDataStoredKeys(DataStored.Cloud);

            if (keys != null && keys.Length > 0)
            {
                AddTask();

                CloudService.GetGameData(new List<string>(keys), delegate (GameDataResult result) {

                    foreach (string key in result.GameData.Keys)
                    {
                        if (GameData.ContainsKey(key))
                        {
                            GameData[key].Value = result.GameData[key];
                        }
                        else
                        {
                            GameData.Add(key, new GameDataValue() { Type = GameDataType.String, Value = result.GameData[key] });
                        }
                    }

                    DeckTask(true);

                }, delegate (ServiceError error) { 

                    DeckTask(false);
                });
            }
        }

        /// <summary>
        /// Only changed keys stored as Cloud are sent. Changed keys of any other storage kind are
        /// marked synced by copying local into cloud, so they stop showing as pending.
        /// </summary>
        private void Cloud_SetUserData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            foreach (string key in UserData.Keys)
            {
                if (UserData[key].LocalValue != UserData[key].CloudValue)
                {
                    if (UserData[key].Stored == DataStored.Cloud)
                    {
                        data.Add(key, UserData[key].LocalValue);
                    }
                    else
                    {
                        UserData[key].CloudValue = UserData[key].LocalValue;
                    }
                }
            }

            if (data.Count > 0)
            {
                AddTask();

                // The answer replaces both copies for each key it returns. Keys that were sent but
                // are not in the answer stay pending.
                CloudService.SetUserData(data, delegate (UserDataResult result) {
                    foreach (string key in result.Data.Keys)
                    {
                        if (UserData.ContainsKey(key))
                        {
                            UserData[key].LocalValue = result.Data[key];
                            UserData[key].CloudValue = result.Data[key];
                        }
                    }

                    DeckTask(true);
                    
                }, delegate(ServiceError error) {
                
                    DeckTask(false);
                });
            }
        }

        /// <summary>
        /// Overwrites both copies with the profile's values, dropping unsynced local edits to those
        /// keys. Keys the settings do not define are ignored.
        /// </summary>
        private void Cloud_UpdateUserData(IUserProfile profile)
        {
            EldeTo.Cloud.UserDataResult result = CloudService.GetUserData(profile);

            if (result != null)
            {
                if (result.Data != null)
                {
                    foreach (string key in result.Data.Keys)
                    {
                        if (UserData.ContainsKey(key))
                        {
                            UserData[key].LocalValue = result.Data[key];
                            UserData[key].CloudValue = result.Data[key];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as Cloud_UpdateUserData, for the read-only data carried on the profile.
        /// </summary>
        private void Cloud_UpdateUserDataReadOnly(IUserProfile profile)
        {
            EldeTo.Cloud.UserDataResult result = CloudService.GetUserDataReadOnly(profile);

            if (result != null)
            {
                if (result.Data != null)
                {
                    foreach (string key in result.Data.Keys)
                    {
                        if (UserData.ContainsKey(key))
                        {
                            UserData[key].LocalValue = result.Data[key];
                            UserData[key].CloudValue = result.Data[key];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the keys of one storage kind and overwrites both copies with the answer.
        /// </summary>
        private void Cloud_GetUserData(DataStored dataStored)
        {
            string[] keys = UserDataStoredKeys(dataStored);

            if (keys != null && keys.Length > 0)
            {
                AddTask();

                CloudService.GetUserData(new List<string>(keys), delegate (UserDataResult result) {
                    if (result.Data != null)
                    {
                        foreach (string key in result.Data.Keys)
                        {
                            if (UserData.ContainsKey(key))
                            {
                                UserData[key].LocalValue = result.Data[key];
                                UserData[key].CloudValue = result.Data[key];
                            }
                        }
                    }

                    DeckTask(true);

                }, delegate (ServiceError error) {

                    DeckTask(false);
                });
            }
        }

        /// <summary>
        /// Fetches the read-only user data keys and overwrites both copies with the answer.
        /// </summary>
        private void Cloud_GetUserDataReadOnly()
        {
            string[] keys = UserDataStoredKeys(DataStored.CloudReadOnly);

            if (keys != null && keys.Length > 0)
            {
                AddTask();

                CloudService.GetUserReadOnlyData(new List<string>(keys), delegate (UserDataResult result) {
                    if (result.Data != null)
                    {
                        foreach (string key in result.Data.Keys)
                        {
                            if (UserData.ContainsKey(key))
                            {
                                UserData[key].LocalValue = result.Data[key];
                                UserData[key].CloudValue = result.Data[key];
                            }
                        }
                    }

                    DeckTask(true);

                }, delegate (ServiceError error) {

                    DeckTask(false);
                });
            }
        }

        /// <summary>
        /// Statistics stored Local are marked synced in place. Every other changed statistic is
        /// sent with its full local value, not a difference.
        /// </summary>
        private void Cloud_SetUserStatistics()
        {
            Dictionary<string, int> stats = new Dictionary<string, int>();

            foreach (string key in Statistics.Keys)
            {
                if (Statistics[key].LocalValue != Statistics[key].CloudValue)
                {
                    if (Statistics[key].Stored == DataStored.Local)
                    {
                        Statistics[key].CloudValue = Statistics[key].LocalValue;
                    }
                    else
                    {
                        stats.Add(key, Statistics[key].LocalValue);
                    }
                }
            }

            if (stats.Count > 0)
            {
                AddTask();

                // The answer sets both copies. Statistics the server knows but the settings do not
                // are added as cloud-stored.
                CloudService.SetUserStatistics(stats, delegate (UserStatisticsResult result) {
                    foreach (string key in result.UserStatistics.Keys)
                    {
                        if (Statistics.ContainsKey(key))
                        {
                            Statistics[key].CloudValue = result.UserStatistics[key];
                            Statistics[key].LocalValue = result.UserStatistics[key];
                        }
                        else
                        {
                            Statistics.Add(key, new GameStatisticsValue()
                            {
                                LocalValue = result.UserStatistics[key],
                                CloudValue = result.UserStatistics[key],
                                Stored = DataStored.Cloud
                            });
                        }
                    }

                    DeckTask(true);

                }, delegate (ServiceError error) {

                    DeckTask(false);
                });
            }
        }

        /// <summary>
        /// Replaces local statistics with the server's, dropping unsynced local changes. Unknown
        /// keys are added as cloud-stored.
        /// </summary>
        private void GetUserStatistics()
        {
            AddTask();

            CloudService.GetUserStatistics(delegate (UserStatisticsResult result) {
                foreach (string key in result.UserStatistics.Keys)
                {
                    if (Statistics.ContainsKey(key))
                    {
                        Statistics[key].LocalValue = result.UserStatistics[key];
                        Statistics[key].CloudValue = result.UserStatistics[key];
                    }
                    else
                    {
                        Statistics.Add(key, new GameStatisticsValue() { 
                            LocalValue = result.UserStatistics[key],
                            CloudValue = result.UserStatistics[key],
                            Stored = DataStored.Cloud
                        });
                    }
                }

                DeckTask(true);

            }, delegate (ServiceError error) {

                DeckTask(false);
            });
        }
        #endregion
    }
}
