/*
 * Describes one promotion entry as a serializable record: its store, type, placement, orientation,
 * active flag, store and install identifiers, icon URL, and a reward given as a currency plus an
 * amount. The icon sprite is kept beside these fields, and LoadIcon reports through its callback
 * whether an icon was obtained.
 */
using UnityEngine;

namespace EldeTo.Promotion
{
    [System.Serializable]
    public class PromotionItem
    {
        public DravodoreStore Store;
        public PromotionItemType Type;
        public string Name = string.Empty;
        public string Description = string.Empty;
        public string Placement = string.Empty;
        public PromotionItemOrientation Orientation = PromotionItemOrientation.Landscape;
        public bool Active = true;
        public string StoreId = string.Empty;
        public string BundleId = string.Empty;
        public string InstallId = string.Empty;
        public string IconUrl = string.Empty;
        public string Currency = string.Empty;
        public int Amount = 0;
        public string Secret = string.Empty;

        /// <summary>
        /// Because it is a property and not a field, Sprite is not part of Unity's serialized data
        /// and is empty until it is set at run time.
        /// </summary>
        public Sprite Sprite { get; set; }

        public void LoadIcon(System.Action<bool> callback)
        {
            if (!string.IsNullOrEmpty(IconUrl))
            {
            }
            else
            {
                // With no icon URL there is nothing to fetch, so the callback receives false at
                // once.
                callback(false);
            }
        }
    }
}
