// The result of a purchase, unlock or restore: the items it delivered (written from its callers).
using System.Collections.Generic;

namespace EldeTo
{
    public class PurchaseResult
    {
        public List<PurchasedItem> PurchaseData;
    }

    /// <summary>
    /// One delivered item: catalogue id, the store's id for it, how many, and the purchase type
    /// as text.
    /// </summary>
    public class PurchasedItem
    {
        public string ItemId;
        public string StoreId;
        public int Count;
        public string PurchaseType;
    }
}
