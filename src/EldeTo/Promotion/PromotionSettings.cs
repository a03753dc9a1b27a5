/*
 * Loads the promotion list asset from Resources under a fixed name and caches it in a static
 * field, so later accesses return the same instance. PromotionData holds the same kind of list
 * outside an asset.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace EldeTo.Promotion
{
    [System.Serializable]
    public class PromotionSettings : ScriptableObject
    {
        private static PromotionSettings settings = null;

        [SerializeField]
        public List<PromotionItem> promos = new List<PromotionItem>();

        public static PromotionSettings Settings
        {
            get
            {
                // A failed or missing load leaves the cache null, so the next access tries to load
                // again and callers must handle a null result.
                if (settings == null)
                {
                    try
                    {
                        settings = Resources.Load<PromotionSettings>("GCPromotionSettings");
                    }
                    catch (Exception e)
                    {
                        Debug.Log("PromotionSettings.Settings failed: " + e.Message);
                    }
                }

                return settings;
            }
        }
    }

    public class PromotionData
    {
        public List<PromotionItem> promos = new List<PromotionItem>();
    }
}
