/*
 * Defines a promotion service contract plus orientation, item type and panel position enums for
 * promotional content.
 */
using System;

namespace EldeTo.Promotion
{
    //  Interfaces --------------------------------------------
    public interface IPromotionService : IBaseService
    {
        /// <summary>
        /// Loading takes a DravodoreStore and reports through callbacks. The getters below return
        /// values directly.
        /// </summary>
        void LoadPromotions(DravodoreStore store, Action<PromotionResult> resultCallback, Action<ServiceError> errorCallback);
        int Count { get; }
        PromotionItem GetPromotionItem(int index);
        /// <summary>
        /// Filters by PromotionItemType and returns an array, while GetPromotionItem reads one
        /// entry by index.
        /// </summary>
        PromotionItem[] GetPromotionItems(PromotionItemType type);
    }

    //  Enums -------------------------------------------------
    [Serializable]
    public enum PromotionItemOrientation
    {
        Portrait,
        Landscape
    }

    [Serializable]
    public enum PromotionItemType
    {
        /// <summary>
        /// Explicit values 0 to 3 keep each item type's number fixed for serialized data even if
        /// members are reordered.
        /// </summary>
        RewardedIcon = 0,
        PromoIcon = 1,
        PromoInterstitial = 2,
        PromoBanner = 3
    }

    // Enums -------------------------------------------------
    public enum PromotionPanelPosition
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
