/*
 * Static entry point for promotions that forwards each call to the promotion service currently
 * selected in BaseService. When no service is selected it returns neutral results: a count of
 * zero, a null item, an empty array, or a ServiceNotAvailable error. Claiming a reward does not go
 * through the promotion service; it credits the item's currency and amount through Inventory.
 */
using UnityEngine;

namespace EldeTo.Promotion
{
    public class PromotionService : BaseService<IPromotionService>
    {
        public static void LoadPromotions(DravodoreStore store, System.Action<PromotionResult> resultCallback = null, System.Action<ServiceError> errorCallback = null)
        {
            if (Current != null)
            {
                Current.LoadPromotions(store, resultCallback, errorCallback);
            }
            else if (errorCallback != null)
            {
                // The error is reported only when a callback was given; without one, the call does
                // nothing.
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Promotion service not foud or not selected." });
            }
        }

        public static int Count
        {
            get
            {
                return (Current != null) ? Current.Count : 0;
            }
        }

        public static PromotionItem GetPromotionItem(int index)
        {
            return (Current != null) ? Current.GetPromotionItem(index) : null;
        }

        public static PromotionItem[] GetPromotionItems(PromotionItemType type)
        {
            // Returning an empty array rather than null lets callers iterate the result without a
            // null check.
            return (Current != null) ? Current.GetPromotionItems(type) : new PromotionItem[0];
        }

        public static void ClaimReward(PromotionItem promoItem)
        {
            if (Inventory.Current != null)
            {
                Inventory.Current.ClaimReward(promoItem.Name, promoItem.InstallId, promoItem.Currency, promoItem.Amount);
            }
        }
    }
}
