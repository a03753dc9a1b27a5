/*
 * Holds the house-ad catalogue as a ScriptableObject asset loaded from Resources, with each
 * content carrying links per store. The first read of Settings loads the asset, applies overrides
 * from Unity Remote Settings and subscribes to later remote updates, which apply the overrides
 * again to the same instance. Overrides arrive as JSON whose units entries are matched to links by
 * ad unit, and ToJson writes the links back in that shape.
 */
using UnityEngine;
using CyveTix.Game.Data;
using System.Collections.Generic;

namespace AdMediator
{
    [System.Serializable]
    public class HouseAdSettings : ScriptableObject
    {
        /// <summary>
        /// Remote Settings key whose string value is parsed as the override JSON.
        /// </summary>
        public const string adKey = "ads_google";

        /// <summary>
        /// Cached asset. The Updated subscription is made in the same branch that fills this field,
        /// so it happens once per load.
        /// </summary>
        static HouseAdSettings settings = null;

        [SerializeField]
        public List<HouseAdContent> contents = new List<HouseAdContent>();

        public static HouseAdSettings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = Resources.Load<HouseAdSettings>("HouseAdSettings");
                    // Overrides are applied before the instance is returned, so callers see remote
                    // values from the first access.
                    settings.GetRemoteSettings();
                    UnityEngine.RemoteSettings.Updated += RemoteSettings_Updated;
                }
                return settings;
            }
        }

        static void RemoteSettings_Updated()
        {
            settings.GetRemoteSettings();
        }

        public HouseAdContent FindContentWithId(string adId)
        {
            foreach (var content in contents)
            {
                if (content.AdId == adId)
                {
                    return content;
                }
            }
            return null;
        }


        /// <summary>
        /// Searches the links of every content and returns the first whose AdUnit matches, so a
        /// unit listed under two contents is updated only in the first.
        /// </summary>
        public HouseAdLink FindWithAdUnit(string adUnit)
        {
            foreach (var content in contents)
            {
               var link = content.FindWithAdUnit(adUnit);
               if (link != null)
               {
                   return link;
               }
            }
            return null;
        }

        public void GetRemoteSettings()
        {
            if (UnityEngine.RemoteSettings.HasKey(adKey))
            {
                var jsonString = UnityEngine.RemoteSettings.GetString(adKey);
                FromJsonString(jsonString);
            }
        }

        public void FromJsonString(string jsonString)
        {
            FromJSON(new JSON(jsonString));
        }

        /// <summary>
        /// Each units entry names a unit and may carry enabled, id and url. Missing fields keep the
        /// link's current value, and entries with an empty or unmatched unit are skipped. For
        /// example, {"units":[{"unit":"u1","enabled":false}]} disables link u1 and leaves its AppId
        /// and AppUrl unchanged.
        /// </summary>
        public void FromJSON(JSON json)
        {
            if (json.HasField("units"))
            {
                var jsonUnits = json.ToArray<JSON>("units");
                foreach (var jsonUnit in jsonUnits)
                {
                    if (jsonUnit.HasField("unit"))
                    {
                        var unit = jsonUnit.ToString("unit");
                        if (!string.IsNullOrEmpty(unit))
                        {
                            var link = FindWithAdUnit(unit);
                            if (link != null)
                            {
                                var enabled = jsonUnit.HasField("enabled") ? jsonUnit.ToBoolean("enabled") : link.Enabled;
                                link.Enabled = enabled;

                                var appId = jsonUnit.HasField("id") ? jsonUnit.ToString("id") : link.AppId;
                                link.AppId = appId;

                                var appUrl = jsonUnit.HasField("url") ? jsonUnit.ToString("url") : link.AppUrl;
                                link.AppUrl = appUrl;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers link entries from every content into one units array; HouseAdContent.ToJson
        /// omits links that lack an AdUnit or AppId.
        /// </summary>
        public JSON ToJson()
        {
            JSON json = new JSON();

            List<JSON> list = new List<JSON>();
            for (int i = 0; i < contents.Count; i++)
            {
                var content = contents[i];
                var items = content.ToJson();
                if (items.Length > 0)
                {
                    list.AddRange(items);
                }
            }

            json["units"] = list.ToArray();

            return json;
        }

        public string ToJsonString()
        {
            return ToJson().serialized;
        }
    }



    [System.Serializable]
    public class HouseAdLink
    {
        public string AdUnit;
        public bool Enabled;
        public MediatorStore Store;
        public string AppUrl;
        public string AppId;

        /// <summary>
        /// Writes the fields unit, enabled, store and id.
        /// </summary>
        public JSON ToJson()
        {
            var json = new JSON();
            json["unit"] = AdUnit;
            json["enabled"] = Enabled;
            json["store"] = Store;
            json["id"] = AppId;
            return json;
        }
    }

    [System.Serializable]
    public class HouseAdContent
    {
        [SerializeField]
        public List<HouseAdLink> AdLinks = new List<HouseAdLink>();
        
        public string AdId;
        public Sprite AdSprite;
        public string RewardType;
        public int RewardAmount;

        /// <summary>
        /// Matches on store alone and ignores Enabled, unlike GetLinkForStore.
        /// </summary>
        internal bool HasLinkForStore(MediatorStore store)
        {
            foreach (var adLink in AdLinks)
            {
                if (adLink.Store == store)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first enabled link for the store. Disabled links are skipped, so a later
        /// enabled link for the same store can still match.
        /// </summary>
        internal HouseAdLink GetLinkForStore(MediatorStore store)
        {
            foreach (var adLink in AdLinks)
            {
                if (adLink.Enabled && adLink.Store == store)
                {
                    return adLink;
                }
            }
            return null;
        }

        public HouseAdLink FindWithAdUnit(string adUnit)
        {
            foreach (var adLink in AdLinks)
            {
                if (string.Equals(adLink.AdUnit, adUnit))
                {
                    return adLink;
                }
            }
            return null;
        }

        public JSON[] ToJson()
        {
            List<JSON> list = new List<JSON>();
            foreach (var adLink in AdLinks)
            {
                if (!string.IsNullOrEmpty(adLink.AdUnit) && !string.IsNullOrEmpty(adLink.AppId))
                {
                    list.Add(adLink.ToJson());
                }
            }
            return list.ToArray();
        }
    }    

    /// <summary>
    /// Result of HouseAdMediator.RequestAd. adLink is the registered link object itself, so remote
    /// overrides applied later are visible through it.
    /// </summary>
    public class HouseAdData
    {
        public string adId;
        public Sprite Sprite;
        public HouseAdLink adLink;
        public string RewardType;
        public int RewardAmount;
    }
}
