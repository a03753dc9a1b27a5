/*
 * Defines a store purchase service contract: product metadata, purchasing and restoring through
 * callbacks, busy checks, and ownership queries.
 */
using System;
using EldeTo.Economy;
using UnityEngine.Purchasing;

namespace EldeTo.Purchase
{
    // Interfaces ----------------------------------------------
    public interface IPurchaseService : IBaseService
    {
        bool IsBusy { get; }
        ProductMetadata GetItemMetadata(string itemId);
        void PurchaseItem(string itemId, Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback);
        /// <summary>
        /// Busy state is checked both for the whole service through IsBusy and for one item here.
        /// </summary>
        bool PurchaseItemIsBusy(string itemId);
        bool RestoreSupported();
        void RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback);
        void RestoreItemsAutomatically();
        bool IsItemOwned(string itemId);
        void GetPurchasedItems(Action<CatalogItem> itemCallback);
    }
}
