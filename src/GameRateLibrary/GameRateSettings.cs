/*
 * Holds the rate-prompt configuration as a ScriptableObject asset loaded from Resources, along
 * with the per-store app data used to build the rating link. GameRateBox reads AutomaticOpen and
 * the timing fields through the static Settings accessor. OpenRateLink finds the StoreInfo
 * matching SelectedStore and opens a store-specific URL.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameRateLibrary
{
    [CreateAssetMenu(menuName =  "GameRateBox/Create Settings",fileName = "GameRateSettings")]
    public class GameRateSettings : ScriptableObject
    {
        #region singleton
        private static GameRateSettings settings = null;
        public static GameRateSettings Settings
        {
            get 
            {
                // A failed load leaves the field null, so the next access tries again, while a
                // successful load is cached.
                if (settings == null)
                    settings = Resources.Load<GameRateSettings>("GameRateSettings");
                return settings;
            }
        }

        #endregion
        [Header("Store")]
        public Store SelectedStore;

        [Header("Automate properties")]
        public bool AutomaticOpen;
        /// <summary>
        /// HowManyDays is the minimum number of days past the stored date before a prompt.
        /// HowOftenDays only shapes the Remind later delay, as HowOftenDays minus HowManyDays.
        /// </summary>
        public int HowManyDays = 2;
        public int HowOftenDays = 2;
        public int HowManySessions = 10;

        [Header("Store settings")]
        [SerializeField]
        public List<StoreInfo> Stores = new List<StoreInfo>();

        [System.Serializable]
        public class StoreInfo
        {
            public string AppName = string.Empty;
            public string AppLink = string.Empty;

            public Store Store = Store.Amazon;
        }
        [System.Serializable]
        public enum Store
        {
            GooglePlay,
            Amazon,
            Samsung,
            SlideMe,
            /// <summary>
            /// Unity stores enums by number in assets, so these explicit values fix what saved
            /// selections mean. The first four members take 0 to 3.
            /// </summary>
            AppleStore = 8,
            WindowsStore = 10
        }

        public static bool OpenRateBox()
        { 
            return Settings!=null? Settings.AutomaticOpen: false;
        }
        public StoreInfo Active()
        {
            // The first entry whose Store equals SelectedStore wins, and when none matches the
            // method returns null.
            foreach (var item in Stores)
            {
                if (item.Store == SelectedStore)
                    return item;
                
            }
            return null;
        }
        public void OpenRateLink()
        {
            string url = null;
            var storeInfo = Active();
            // The switch reads the loaded asset's SelectedStore, while Active uses this
            // instance's; the two agree when called through Settings.
            switch (Settings.SelectedStore)
            {
                case Store.AppleStore:
                    url = "https://itunes.apple.com/app/id"+ storeInfo.AppLink + "?mt=8";
                    break;
                case Store.Amazon:
                    url = "amzn://apps/android?p=" + storeInfo.AppLink;
                    break;
                case Store.GooglePlay:
                    url = "market://details?id=" + storeInfo.AppLink;
                    break;
                case Store.Samsung:
                    url = "samsungapps://ProductDetail/" + storeInfo.AppLink;
                    break;
                case Store.SlideMe:
                    url = "sam://details?id=" + storeInfo.AppLink;
                    break;
                case Store.WindowsStore:
                    // For the Windows store AppLink is used as the whole URL, while the other
                    // stores append it to a fixed prefix. A store with no case leaves url null, so
                    // nothing opens.
                    url = string.Empty + storeInfo.AppLink;
                    break;
            }

            if (url != null)
                Application.OpenURL(url);
			
        }
    }
}
