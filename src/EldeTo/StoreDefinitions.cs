/*
 * Defines the catalog model that Unity serializes. A Catalog holds named CatalogGroups, and each
 * group holds CatalogItems with price tags, per-store data, attributes and bundle entries. Lookups
 * are linear scans in list order: they return the first match or null, or build a fresh array for
 * queries with several results. CatalogItem resolves its title, description and real-money price
 * from the runtime ProductMetadata when that is set, and otherwise from serialized fields
 * translated through LocalizationService, with currencies looked up in EconomySettings. The Copy
 * methods on store data, content and price tags return separate instances.
 */
using UnityEngine;
using System.Collections.Generic;
using EldeTo.Localization;
using Sirenix.OdinInspector;

#pragma warning disable 0649
namespace EldeTo
{
    /// <summary>
    /// Root container. Nothing enforces unique group names or item IDs, so every Find method
    /// returns the first match in list order.
    /// </summary>
    [System.Serializable]
    public class Catalog
    {
        [SerializeField]
        public string Name = string.Empty;

        [SerializeField]
        public List<CatalogGroup> groups = new List<CatalogGroup>();

        /// <summary>
        /// Exact, case-sensitive comparison on Name. Returns null when no group matches or the list
        /// is empty.
        /// </summary>
        public CatalogGroup FindGroup(string groupName)
        {
            foreach (var group in groups)
            {
                if (group.Name == groupName)
                {
                    return group;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans groups in order, so an ItemId that appears in two groups resolves to the item in
        /// the earlier group.
        /// </summary>
        public CatalogItem FindItem(string itemId)
        {
            foreach (var group in groups)
            {
                foreach (var item in group.items)
                {
                    if (item.ItemId == itemId)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches StoreId without looking at which DravodoreStore the entry belongs to, so equal
        /// StoreIds on different stores resolve to the first item reached.
        /// </summary>
        public CatalogItem FindItemWithStoreId(string storeId)
        {
            foreach (var group in groups)
            {
                foreach (var item in group.items)
                {
                    foreach (var storedata in item.StoreDatas)
                    {
                        if (storedata.StoreId == storeId)
                        {
                            return item;
                        }
                    }    
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new array on each call and returns an empty one rather than null when nothing
        /// matches. Items with a null StoreDatas list are not skipped here, unlike in
        /// CatalogGroup.FindItemsWithStore.
        /// </summary>
        public CatalogItem[] FindItemsWithStore(DravodoreStore store)
        {
            List<CatalogItem> items = new List<CatalogItem>();
            foreach (var group in groups)
            {
                foreach (var item in group.items)
                {
                    foreach (var storeData in item.StoreDatas)
                    {
                        if (storeData.Store == store)
                        {
                            items.Add(item);
                        }
                    }
                }
            }
            return items.ToArray();
        }

        /// <summary>
        /// Returns an empty array for an unknown group, so callers can iterate without a null
        /// check. The array is new, but its items are the same instances the group holds.
        /// </summary>
        public CatalogItem[] FindItemsWithGroup(string groupId)
        {
            var group = FindGroup(groupId);
            return group != null ? group.items.ToArray() : new CatalogItem[0];
        }

        /// <summary>
        /// Skips null or empty ItemIds, whereas GetGroupItemIds and CatalogGroup.GetItemIds include
        /// them.
        /// </summary>
        public string[] GetItemIds()
        {
            List<string> result = new List<string>(
                );

            foreach (CatalogGroup g in groups)
            {
                foreach (var i in g.items)
                {
                    if (!string.IsNullOrEmpty(i.ItemId))
                    {
                        result.Add(i.ItemId);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// An unknown name yields an empty array. IDs are copied exactly, empty ones included.
        /// </summary>
        public string[] GetGroupItemIds(string name)
        {
            List<string> result = new List<string>(
                );

            CatalogGroup group = FindGroup(name);
            if(group != null)
            {
                foreach (var i in group.items)
                {
                    result.Add(i.ItemId);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Flattens the groups in order into a new array that shares item instances with the
        /// groups.
        /// </summary>
        public CatalogItem[] GetAllItems()
        {
            List<CatalogItem> result = new List<CatalogItem>();

            foreach (CatalogGroup g in groups)
            {
                result.AddRange(g.items);
            }

            return result.ToArray();
        }

    }

    [System.Serializable]
    public class CatalogGroup
    {
        [SerializeField]
        public Sprite Sprite;

        /// <summary>
        /// Holds the literal &lt;Name&gt; until it is set, and FindGroup compares against this
        /// value exactly.
        /// </summary>
        public string Name = "<Name>";

        [SerializeField]
        public List<CatalogItem> items = new List<CatalogItem>();

        public CatalogItem FindItem(string itemId)
        {
            foreach (var item in items)
            {
                if (item.ItemId == itemId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Skips items whose StoreDatas is null instead of iterating them.
        /// </summary>
        public CatalogItem[] FindItemsWithStore(DravodoreStore store)
        {
            List<CatalogItem> list = new List<CatalogItem>();

            foreach (var i in items)
            {
                if (i.StoreDatas != null)
                {
                    foreach (var j in i.StoreDatas)
                    {
                        if (j.Store == store)
                        {
                            list.Add(i);
                        }
                    }
                }
            }
            return list.ToArray();
        }

        public string[] GetItemIds()
        {
            List<string> result = new List<string>();
            
            foreach (var item in items)
            {
                result.Add(item.ItemId);
            }

            return result.ToArray();
        }
    }

    /// <summary>
    /// One item's entry for one store. Store starts as Simulator and both strings start empty.
    /// StoreId is the value Catalog.FindItemWithStoreId matches against.
    /// </summary>
    [System.Serializable]
    public class StoreSpecificData    
    {
        public DravodoreStore Store = DravodoreStore.Simulator;
        public string StoreId = string.Empty;
        public string Payload = string.Empty;

        [SerializeField]
        public StoreContent HostedContent = new StoreContent();

        /// <summary>
        /// HostedContent is copied through StoreContent.Copy, so the copy gets its own content
        /// object, and HostedContent must be non-null for this to succeed. The remaining fields are
        /// an enum and strings, which are not shared mutably.
        /// </summary>
        public StoreSpecificData Copy()
        {
            var copy = new StoreSpecificData()
            {
                Store = this.Store,
                StoreId = StoreId,
                Payload = Payload,
                HostedContent = this.HostedContent.Copy(),
            };
            return copy;
        }

    }

    [System.Serializable]
    public class StoreContent
    {
        public ContentHosted Hosted;
        public string Url = string.Empty;
        public string Name = string.Empty;

        public StoreContent Copy()
        {
            var copy = new StoreContent()
            {
                Hosted = this.Hosted,
                Url = Url,
                Name = Name,
            };
            return copy;
        }
    }


    [System.Serializable]
    public class BundleItem
    {
        public BundleItemType Type;
        public string ItemId = string.Empty;
        public int Quantity;

        /// <summary>
        /// The only declared constructor, so code creating an entry must supply a BundleItemType.
        /// ItemId starts empty and Quantity starts at 0.
        /// </summary>
        public BundleItem(BundleItemType Type)
        {
            this.Type = Type;
        }
    }


    [System.Serializable]
    public class BundleContainer
    {
        public bool Container;
        public string Key = string.Empty;

        [SerializeField]
        public List<BundleItem> items = new List<BundleItem>();
    }

    [System.Serializable]
    public class ItemAttribute
    {
        public string Attribute = string.Empty;
        public string Value = string.Empty;
    }

    [System.Serializable]
    public class PriceTag
    {
        public string Currency;
        public int Price;
        public PriceType PriceType;
        public int Time;

        public PriceTag Copy()
        {
            var copy = new PriceTag()
            {
                Currency = Currency,
                Price = Price,
                PriceType = PriceType,
                Time = Time,
            };
            return copy;
        }

        /// <summary>
        /// Uses the plural name only when Price is greater than 1, so 0, 1 and negative prices take
        /// the singular. For example, Price 3 gives "3 " followed by the translated Plural, and
        /// Price 1 gives "1 " followed by the translated Name. A currency unknown to
        /// EconomySettings leaves just the number and a trailing space.
        /// </summary>
        public override string ToString()
        {
            VirtualCurrency currency = EconomySettings.Settings.GetCurrency(Currency);
            if (Price > 1)
            {
                return Price.ToString() + " " + (currency != null ? EldeTo.Localization.LocalizationService.Translate(currency.Plural) : string.Empty);
            }

            return Price.ToString() + " " + (currency != null ? EldeTo.Localization.LocalizationService.Translate(currency.Name) : string.Empty);

        }
    }

    [System.Serializable]
    public class CatalogItem
    {
        public Sprite Sprite;
        public string ItemId = string.Empty;

        public string Title = string.Empty;
        public string Description = string.Empty;
        public string ItemClass = string.Empty;
        public string Parent = string.Empty;

        public bool Fetch;

        /// <summary>
        /// Excluded from serialization, so it is null after loading until code assigns it. When
        /// set, it takes precedence for the title, the description and the RM price.
        /// </summary>
        [System.NonSerialized]
        public UnityEngine.Purchasing.ProductMetadata Metadata;

        public PurchaseType PurchaseType = PurchaseType.Free;

        public int InitialCount = 0;

        #region Price Tags

        [SerializeField]
        public List<PriceTag> Prices = new List<PriceTag>();

        #endregion

        [SerializeField]
        public List<StoreSpecificData> StoreDatas = new List<StoreSpecificData>();

        [SerializeField]
        public List<ItemAttribute> Attributes = new List<ItemAttribute>();

        [SerializeField]
        public List<BundleItem> BundleItems = new List<BundleItem>();


        #region Purchasing

        public string GetStorePrice()
        {
            return "0.99";
        }



        #endregion

        #region Price Tags

        /// <summary>
        /// An item counts as purchasable with real money when any tag's Currency is the literal
        /// "RM". The tag's Price is not examined.
        /// </summary>
        public bool CanBePurchasedWithRealMoney()
        {
            foreach (var p in Prices)
            {
                if (p.Currency == "RM")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns 0 both for a missing currency and for a zero price. GetPriceInfo returns null
        /// for a missing currency, so it can tell the two apart.
        /// </summary>
        public int GetPriceTag(string currency)
        {

            foreach (var tag in Prices)
            {
                if (tag.Currency == currency)
                {
                    return tag.Price;
                }
            }

            return 0;
        }

        public PriceTag GetPriceInfo(string currency)
        {

            foreach (var tag in Prices)
            {
                if (tag.Currency == currency)
                {
                    return tag;
                }
            }

            return null;
        }

        /// <summary>
        /// For RM, the metadata's localized price wins when metadata is set. Otherwise the stored
        /// RM Price is read as hundredths, so 199 becomes 1.99. Other currencies return Price
        /// unchanged, and a currency with no tag returns 0.
        /// </summary>
        public decimal GetPriceValue(string currency)
        {
            if ((currency == "RM") &&
                (Metadata != null))
            {
                return Metadata.localizedPrice;
            }

            foreach (var p in Prices)
            {
                if (p.Currency == currency)
                {
                    if (p.Currency == "RM")
                    {
                        decimal priceValue = p.Price;
                        priceValue /= 100;
                        return priceValue;
                    }

                    return p.Price;
                }
            }
            return 0;
        }

        /// <summary>
        /// For RM, the metadata's ready-made string is preferred. Otherwise Price divided by 100 is
        /// formatted with "C", the current culture's currency format, so 499 shows as 4.99 with the
        /// local symbol. Virtual currencies use PriceTag.ToString, prefixed by the currency Symbol
        /// when one is set. No matching tag, or a currency EconomySettings does not know, yields
        /// "?".
        /// </summary>
        public string GetPrice(string currency)
        {
            if (currency == "RM")
            {
                 if ((Metadata != null) &&
                    (Metadata.localizedPriceString != null))
                {
                    return Metadata.localizedPriceString;
                }

                foreach (var p in Prices)
                {
                    if (p.Currency == currency)
                    {
                        decimal priceValue = p.Price;
                        priceValue /= 100;
                        return priceValue.ToString("C");
                    }
                }
            }
            else
            {
                foreach (var p in Prices)
                {
                    if (p.Currency == currency)
                    {
                        VirtualCurrency vc = EconomySettings.Settings.GetCurrency(p.Currency);
                        if (vc != null)
                        {
                            return string.IsNullOrEmpty(vc.Symbol) ? p.ToString() : vc.Symbol + " " + p.ToString();
                        }
                    }
                }
            }
            return "?";
        }


        /// <summary>
        /// Cuts the title at the first " (", so "Gold Pack (Extra)" becomes "Gold Pack". A title
        /// that starts with " (" or has no such marker is kept whole, and a null or empty title
        /// becomes "Item Title".
        /// </summary>
        string FixTitle(string title)
        {
            if (title != null && title.Length > 0)
            {
                int p = title.IndexOf(" (");

                if (p < 0)
                    return title;

                return p > 0 ? title.Substring(0, p) : title;
            }

            return "Item Title";

        }

        /// <summary>
        /// A metadata title wins and is shortened by FixTitle. Otherwise the serialized Title is
        /// used as the key passed to LocalizationService.Translate.
        /// </summary>
        public string GetTitle()
        {
            return ((Metadata != null) && (Metadata.localizedTitle != null)) 
            ? FixTitle(Metadata.localizedTitle) : LocalizationService.Translate(Title);
        }

        /// <summary>
        /// Same precedence as GetTitle, but the metadata description is returned without trimming.
        /// </summary>
        public string GetDescription()
        {
            return ((Metadata != null) && (Metadata.localizedDescription != null)) 
            ? Metadata.localizedDescription : LocalizationService.Translate(Description);
        }

        /// <summary>
        /// Skips tags without a currency, exactly as GetPriceCurrencyCodes does, so the two arrays
        /// line up index by index. A tag whose currency cannot be resolved still contributes "?" to
        /// keep that alignment.
        /// </summary>
        public string[] GetPriceList()
        {
            List<string> prices = new List<string>();

            foreach (var p in Prices)
            {
                if (!string.IsNullOrEmpty(p.Currency))
                {
                    prices.Add(GetPrice(p.Currency));
                }
            }
            return prices.ToArray();
        }

        public string[] GetPriceCurrencyCodes()
        {
            List<string> currencies = new List<string>();

            foreach (var p in Prices)
            {
                if (!string.IsNullOrEmpty(p.Currency))
                {
                    currencies.Add(p.Currency);
                }
            }
            return currencies.ToArray();
        }

        #endregion

        #region Currency

        /// <summary>
        /// Checks every tag without stopping early. Because empty tag currencies are skipped,
        /// passing null never matches.
        /// </summary>
        public bool CanBePurchasedWithCurrency(string currency)
        {
            bool result = false;

            foreach (var p in Prices)
            {
                if (!string.IsNullOrEmpty(p.Currency))
                {                
                    if (p.Currency == currency)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        #endregion


        #region Store

        /// <summary>
        /// Returns the StoreId of the first entry for that store, or null when the item has no
        /// entry for it.
        /// </summary>
        public string GetStoreId(DravodoreStore store)
        {
            foreach (var storeData in StoreDatas)
            {
                if (storeData.Store == store)
                {
                    return storeData.StoreId;
                }
            }
            return null;
        }

        public StoreSpecificData GetStoreData(DravodoreStore store)
        {
            foreach (var storeData in StoreDatas)
            {
                if (storeData.Store == store)
                {
                    return storeData;
                }
            }
            return null;
        }

        /// <summary>
        /// Built on GetStoreData, so it sees the same first-match entry.
        /// </summary>
        public bool HasStoreData(DravodoreStore store)
        {
            return GetStoreData(store) != null;
        }

        #endregion

        #region Amazon

        /// <summary>
        /// Maps PurchaseType to the strings CONSUMABLE, ENTITLED or SUBSCRIPTION. Any other value,
        /// including the default Free, falls back to CONSUMABLE.
        /// </summary>
        public string AmazonType()
        {
            switch (PurchaseType)
            {
                case PurchaseType.Consumable:
                    return "CONSUMABLE";
                case PurchaseType.NonConsumable:
                    return "ENTITLED";
                case PurchaseType.Subscription:
                    return "SUBSCRIPTION";
            }
            return "CONSUMABLE";
        }

        #endregion

    }
}
#pragma warning restore 0649
