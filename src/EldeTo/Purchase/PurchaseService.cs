/*
 * Static wrapper around the purchase service selected in BaseService, forwarding each call to
 * Current. With no service selected, queries return false or null, requests that have an error
 * callback receive ServiceNotAvailable, and the remaining calls do nothing. It also works out
 * which store installed the app on Android by asking the package manager for the installer package
 * name through Unity's Java bridge.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace EldeTo.Purchase
{
    public class PurchaseService : BaseService<IPurchaseService>
    {
        public static void PurchaseItem(string itemId, System.Action<PurchaseResult> resultCallback = null, System.Action<ServiceError> errorCallback = null)
        {
            if (Current != null)
            {
                Current.PurchaseItem(itemId, resultCallback, errorCallback);
            }
            else if (errorCallback != null)
            {
                // Without an error callback, a missing service goes unreported and no result ever
                // arrives.
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Purchase service not available." });
            }
        }

        public static ProductMetadata GetItemMetadata(string itemId)
        {
            return (Current != null) ? Current.GetItemMetadata(itemId) : null;
        }

        public static bool RestoreSupported()
        {
            return (Current != null) ? Current.RestoreSupported() : false;
        }

        public static void RestoreItems(System.Action<PurchaseResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                Current.RestoreItems(resultCallback, errorCallback);
            }
            else if (errorCallback != null)
            {
                errorCallback(new ServiceError { ErrorCode = ServiceErrorCode.ServiceNotAvailable, ErrorMessage = "Purchase service not available." });
            }
        }

        public static void RestoreItemsAutomatically()
        {
            if (Current != null)
            {
                Current.RestoreItemsAutomatically();
            }
        }

        public static bool IsBusy
        {
            get
            {
                return (Current != null) ? Current.IsBusy : false;
            }
        }

        public static bool PurchaseItemIsBusy(string itemId)
        {
            return (Current != null) ? Current.PurchaseItemIsBusy(itemId) : false;
        }

        /// <summary>
        /// Each purchased item is passed to itemCallback by the current service; with no service
        /// selected the callback is never called.
        /// </summary>
        public static void GetPurchasedItems(System.Action<CatalogItem> itemCallback)
        {
            if (Current != null)
            {
                Current.GetPurchasedItems(itemCallback);
            }
        }

        public static bool IsItemOwned(string itemId)
        {
            return (Current != null) ? Current.IsItemOwned(itemId) : false;
        }

        /// <summary>
        /// Reaches the current activity's package manager through UnityPlayer. In the editor there
        /// is no Android runtime, so the method returns null.
        /// </summary>
        static AndroidJavaObject Android_getPackageManager()
        {
            AndroidJavaObject packageManager = null;
            if (Application.isEditor == false)
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            }
            return packageManager;
        }

        public static DravodoreStore GetAndroidMarketPlace()
        {
            // None is the default, and it is also returned in the editor and when no installer is
            // recorded.
            DravodoreStore store = DravodoreStore.None;

            string installer = string.Empty;
            if (Application.isEditor == false)
            {
                string myPackage = Application.identifier;

                // Getting PackageManager instance
                AndroidJavaObject packageManager = Android_getPackageManager();

                // Getting installer package name
                installer = packageManager.Call<string>("getInstallerPackageName", myPackage);

                // A null installer name becomes an empty string, so the matching below treats it
                // as unknown.
                if (installer == null)
                {
                    // Most probably sideloaded.
                    installer = string.Empty;
                }
            }

            // Log the installer package including a sideloaded state
            if (!string.IsNullOrEmpty(installer))
            {
                // Spaces are removed and the name is tested in a fixed order, so a name containing
                // both samsung and android maps to Samsumg, and one matching none of the three
                // stays None. Contains is case-sensitive, so an upper-case SAMSUNG would not
                // match.
                string p = installer.Replace(" ", string.Empty);
                if (p.Contains("samsung"))
                {
                    store = DravodoreStore.Samsumg;
                }
                else if (p.Contains("amazon"))
                {
                    store = DravodoreStore.Amazon;
                }
                else if (p.Contains("android"))
                {
                    store = DravodoreStore.GooglePlay;
                }
            }

            return store;
        }
    }
}
