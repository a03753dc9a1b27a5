/*
 * Holds the economy configuration as a ScriptableObject asset, which is loaded once from Resources
 * and cached in a static field for the service layer. Its lists define currencies, virtual goods,
 * statistics, game and user data, per-store setups and catalogs, and most lookups are linear scans
 * by id. Every catalog query goes through FindCatalog, so an unknown name resolves to the first
 * catalog. The class also builds the map from item id to store SKU and a JSON product description
 * for the Amazon store.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Globalization;
using Sirenix.OdinInspector;

namespace EldeTo
{
	[System.Serializable]
	public class EconomySettings : ScriptableObject
	{
		//EldeTo Public Settings
		public DravodoreStore Store;

		/// <summary>
		/// SetupSettings puts the "RM" entry at index 0 when this list is empty. GetCurrencyIndex
		/// and GetCurrencyId map between ids and positions in this list.
		/// </summary>
		[SerializeField]
		public List<VirtualCurrency> currencies = new List<VirtualCurrency>();
		[SerializeField]
		public List<VirtualGood> virtualGoods = new List<VirtualGood>();
		[SerializeField]
		public List<GameStatistic> statistics = new List<GameStatistic>();
		[SerializeField]
		public List<GameDataValue> gamedata = new List<GameDataValue>();
		[SerializeField]
		public List<UserDataValue> userdata = new List<UserDataValue>();

		//EldeTo Settings Editors
		[SerializeField]
		public List<StoreSetup> stores = new List<StoreSetup>();

		//This belongs to EldeTo Server, anyone can access it to read-only and check prices for specified store
		[SerializeField]
		public List<Catalog> catalogs = new List<Catalog>();

		//Internal crap
		public int activeCatalog = 0;

		/// <summary>
		/// Caches the loaded asset. It stays null, and loading is retried on every access, while
		/// the resource can't be found.
		/// </summary>
		private static EconomySettings settings = null;
		public static EconomySettings Settings
		{
			get
			{
				if (settings == null)
				{
					try
					{
						// Loads the asset named GCEconomySettings from a Resources folder. A
						// missing asset yields null rather than an exception, so callers must
						// null-check Settings.
						settings = Resources.Load<EconomySettings>("GCEconomySettings");
					}
					catch (Exception ex)
					{
						Debug.Log("Failed to load economy settings: " + ex.Message);
					}
				}

				return settings;
			}
		}

		// Current store
		public StoreSetup GetStoreSetup()
		{
			//We are working with only one store setup of the store we are distributing our game, ID available in settings inspector
			foreach (StoreSetup setup in stores)
			{
				// The first setup whose Store equals this asset's Store field is returned. This
				// gives the same result as FindStoreSetup(Store).
				if (setup.Store == Store)
					return setup;
			}

			return null;
		}
		public StoreSetup FindStoreSetup(DravodoreStore store)
		{
			foreach(StoreSetup setup in stores)
			{
				if (setup.Store == store)
					return setup;
			}

			return null;
		}

		public string ItemIdToStoreId(string itemId)
		{
			//Search
			CatalogItem item = FindItemWithItemId(itemId);
			// Searches only the default catalog. An unknown id gives String.Empty, not null, and
			// StoreIdToItemId below behaves the same way.
			return item != null ? item.GetStoreId(Store) : String.Empty;
		}

		public string StoreIdToItemId(string storeId)
		{
			CatalogItem item = FindItemWithStoreId(storeId);
			return item != null ? item.ItemId : String.Empty;
		}

		public void LocalizeMetadata()
		{
			foreach (CatalogItem item in GetCatalogItems())
			{
				// Only items that fail CanBePurchasedWithRealMoney get metadata built here, from
				// their "RM" price, title and description, with a zero decimal price. Other items
				// keep their existing Metadata.
				if (!item.CanBePurchasedWithRealMoney())
				{
					item.Metadata = new ProductMetadata(item.GetPrice("RM"), item.Title, item.Description, "RM", new decimal(0.0));
				}
			}
		}

		public void SetupSettings()
		{
			// Seeds the list only when it is empty, so calling this again keeps the existing
			// currencies.
			if (currencies.Count == 0)
			{
				//Create RM Store Currency
				currencies.Add(new VirtualCurrency());
				currencies[0].Id = "RM";
				currencies[0].Name = String.Empty;
				currencies[0].Plural = String.Empty;
			}
		}

		public Catalog FindCatalog(string catalogName)
		{
			//Searches inside store for catalog with specific name
			foreach(Catalog catalog in catalogs)
			{
				// Names are compared with ordinal string equality, so case must match. The default
				// empty name matches only a catalog whose Name is empty; otherwise the fallback
				// below applies.
				if (catalog.Name == catalogName)
					return catalog;
			}

			//Return default catalog
			if (catalogs.Count > 0)
				return catalogs[0];

			return null;
		}

		public CatalogGroup FindGroupWithName(string groupName, string catalogName = "")
		{
			Catalog catalog = FindCatalog(catalogName);
			return catalog != null ? catalog.FindGroup(groupName) : null;
		}

		public CatalogItem FindItemWithItemId(string itemId, string catalogName = "")
		{
			Catalog catalog = FindCatalog(catalogName);
			return catalog != null ? catalog.FindItem(itemId) : null;
		}

		public CatalogItem FindItemWithStoreId(string storeId, string catalogName = "")
		{
			Catalog catalog = FindCatalog(catalogName);
			return catalog != null ? catalog.FindItemWithStoreId(storeId) : null;
		}

		//Virtual currencies
		public string[] GetCurrencyList()
		{
			List<string> list = new List<string>();
			foreach(VirtualCurrency currency in currencies)
			{
				list.Add(currency.Id);
			}
			return list.ToArray();
		}

		public int[] GetCurrencyIndexes()
		{
			int[] array = new int[currencies.Count];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = i;
			}
			return array;
		}

		/// <summary>
		/// Returns -1 when no currency has the id. If ids repeat, the first match wins.
		/// </summary>
		public int GetCurrencyIndex(string id)
		{
			for (int i = 0; i < currencies.Count; i++)
			{
				if (currencies[i].Id == id)
					return i;
			}
			return -1;
		}

		public string GetCurrencyId(int index)
		{
			// An out-of-range index gives String.Empty. For valid positions this is the inverse of
			// GetCurrencyIndex.
			if (index >= 0 && index < currencies.Count)
				return currencies[index].Id;
			return string.Empty;
		}

		public VirtualCurrency GetCurrency(string id)
		{
			for (int i = 0; i < currencies.Count; i++)
			{
				if (currencies[i].Id == id)
					return currencies[i];
			}
			return null;
		}

		//Virtual Goods
		public VirtualGood GetVirtualGood(string id)
		{
			// Returns null for an unknown id. EconomyService's set, add and sub methods then skip
			// clamping, but MaxVirtualGood and MinVirtualGood dereference the result.
			for (int i = 0; i < virtualGoods.Count; i++)
			{
				if (virtualGoods[i].Id == id)
					return virtualGoods[i];
			}
			return null;
		}

		public string[] GetCatalogItemIds(string catalogName = "")
		{
			Catalog catalog = FindCatalog(catalogName);
			return catalog != null ? catalog.GetItemIds() : new string[0];
		}

		public string[] GetVirtualGoodList()
		{
			List<string> list = new List<string>();
			foreach(VirtualGood good in virtualGoods)
			{
				list.Add(good.Id);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Consumable, NonConsumable and Subscription pass. Free, Child and any other type are left
		/// out of the SKU map and the store JSON below.
		/// </summary>
		public static bool IsPurchasableInStore(PurchaseType type)
		{
			//Is If Consumable?
			if (type == PurchaseType.Consumable)
				return true;
			//Is Non-Consumable?
			if (type == PurchaseType.NonConsumable)
				return true;
			//Is Subscription?
			if (type == PurchaseType.Subscription)
				return true;

			return false;
		}

		public CatalogItem[] GetCatalogItems(string catalogName = "")
		{
			//Returns any purchase item with their variant info
			List<CatalogItem> items = new List<CatalogItem>();
			Catalog catalog = FindCatalog(catalogName);
			if (catalog != null)
			{
				// Items keep their group order. An item listed in two groups appears twice.
				foreach(CatalogGroup group in catalog.groups)
				{
					items.AddRange(group.items);
				}
			}

			return items.ToArray();
		}

		public CatalogItem[] GetStoreItems(DravodoreStore store, string catalogName = "")
		{
			Catalog catalog = FindCatalog(catalogName);
			return catalog != null ? catalog.FindItemsWithStore(store) : new CatalogItem[0];
		}

		//UGC
		public List<GameDataValue> GetGameData()
		{
			//Read-only pass of the value
			return gamedata;
		}

		public List<string> GetGameDataKeys()
		{
			List<string> list = new List<string>();
			foreach (GameDataValue data in gamedata)
			{
				list.Add(data.Id);
			}
			return list;
		}

		public bool HasGameData()
		{
			return gamedata.Count > 0;
		}

		public List<UserDataValue> GetUserData()
		{
			//Read-only pass of the value
			return userdata;
		}

		public List<string> GetUserDataKeys()
		{
			List<string> list = new List<string>();
			foreach(UserDataValue data in userdata)
			{
				list.Add(data.Id);
			}
			return list;
		}

		public bool HasUserData()
		{
			return userdata.Count > 0;
		}

		public bool HasStatistics()
		{
			return statistics.Count > 0;
		}

		public GameStatistic[] GetStatisticsWithLocalId(int localId)
		{
			//Multiple statistics with same managed id is allowed
			List<GameStatistic> temporary = new List<GameStatistic>();
			foreach(GameStatistic statistic in statistics)
			{
				if (statistic.LocalId == localId)
					temporary.Add(statistic);
			}

			return temporary.ToArray();
		}

		public GameStatistic GetStatistic(int localId, string dataId)
		{
			foreach(GameStatistic statistic in statistics)
			{
				// Both LocalId and DataId must match, and the first match wins.
				if (statistic.LocalId == localId && statistic.DataId == dataId)
					return statistic;
			}

			return null;
		}

		public GameStatistic[] GetStatisticsWithDataId(string dataId)
		{
			List<GameStatistic> temporary = new List<GameStatistic>();
			foreach (GameStatistic statistic in statistics)
			{
				if (statistic.DataId == dataId)
					temporary.Add(statistic);
			}

			return temporary.ToArray();
		}

		//Dynamic json generator
		public Dictionary<string, string> GetStoreSKU(DravodoreStore store, string catalogName = "")
		{
			//Store SKU is external representation of ItemId as string, iterate over catalog and generate dynamic
			//json descriptor for purchasing items by outer store id//
			Dictionary<string, string> result = new Dictionary<string, string>();

			Catalog catalog = FindCatalog(catalogName);

			if (catalog != null)
			{
				CatalogItem[] items = catalog.FindItemsWithStore(store);
				foreach (CatalogItem item in items)
				{
					// An item needs a non-empty ItemId and a store-purchasable type. A null store
					// id is skipped, but an empty one is still added. Dictionary.Add throws if two
					// items share an ItemId.
					if (!String.IsNullOrEmpty(item.ItemId) && IsPurchasableInStore(item.PurchaseType))
					{
						string SSKU = item.GetStoreId(store);
						if (SSKU != null)
							result.Add(item.ItemId, SSKU);
					}
				}
			}

			return result;
		}

		public string BuildAmazonJson()
		{
			//Amazon supported regions (market id's)
			string[] arrayRegion = { "BR", "DE", "AU", "IN", "JP", "CN", "IT", "GB", "FR", "ES", "CA", "US" };

			string json = "{\n";

			// Uses the default catalog, which is dereferenced without a null check, so at least
			// one catalog must exist.
			Catalog catalog = FindCatalog(String.Empty);

			CatalogItem[] items = catalog.FindItemsWithStore(DravodoreStore.Amazon);
			foreach (CatalogItem item in items)
			{
				//Has AmazonId and can be purchased with real money
				if (!String.IsNullOrEmpty(item.GetStoreId(DravodoreStore.Amazon)) && !String.IsNullOrEmpty(item.ItemId) && IsPurchasableInStore(item.PurchaseType))
				{
					if (item != items[0]) json += ",\n";

					//Parse a real money in USD price setted for Amazon //
					decimal priceUSD = decimal.Parse(item.GetStorePrice(), System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowCurrencySymbol, CultureInfo.InvariantCulture);

					json += "\"" + item.GetStoreId(DravodoreStore.Amazon) + "\": ";
					json += "{\n";
					json += "\"itemType\":";
					json += "\"" + item.AmazonType() + "\",\n";
					json += "\"title\":";
					json += "\"" + item.Title + "\",\n";
					json += "\"description\":";
					json += "\"" + item.Description + "\",\n";
					json += "\"smallIconUrl\":";
					json += "\"http://www.site.com/image.jpg\",\n";
					json += "\"price\":";
					json += priceUSD.ToString("0.00") + ",\n";
					json += "\"languageTitleMap\":";
					json += "{";
					json += "\"US\":\"" + item.Title + "\"";
					json += "},\n";
					json += "\"languageDescriptionMap\":";
					json += "{";
					json += "\"US\":\"" + item.Description + "\"";
					json += "},\n";
					json += "\"currencyPriceMap\":";
					json += "{";
					// Every region in arrayRegion gets the same figure. Commas go between entries
					// only, not after the last one.
					for (int i = 0; i < arrayRegion.Length; i++)
					{
						string region = arrayRegion[i];
						json += "\"" + region + "\":" + priceUSD.ToString("0.00");
						if (i < arrayRegion.Length - 1) json += ",";
					}
					json += "}";
					json += "\n}";
				}
			}
			json += "\n}";

			return json;
		}

	}

}
