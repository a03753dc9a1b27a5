/*
 * Wraps Unity IAP as the game's purchase and validation service. Initialize registers catalog
 * items from EconomySettings with a ConfigurationBuilder, applies store-specific options and
 * starts UnityPurchasing, which answers later through OnInitialized or OnInitializeFailed.
 * PurchaseItem stores the caller's callbacks in purchaseActions, keyed by item id, and starts the
 * store purchase; ProcessPurchase or OnPurchaseFailed later find that entry, remove it and invoke
 * the matching callback. Ownership of non-consumables and subscriptions is cached in itemStates,
 * which is loaded from and saved to a binary file under persistentDataPath, and updated from
 * receipts at startup, from finished purchases and from restores. Restores run per platform
 * (Apple, Microsoft, Samsung) and can start automatically, after a version-check dialog, once a
 * configured scene becomes active.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing.Extension;
using System;
using System.IO;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using EldeTo.Economy;
using EldeTo.Purchase;
using EldeTo.Validation;

namespace EldeTo.Services
{
    public class UnityIAPService : MonoBehaviour, IPurchaseService, IStoreListener, IValidationService, IBaseService
    {
        /// <summary>
        /// PlayerPrefs key holding the Application.version at which the automatic restore prompt
        /// was last answered; RestoreItemsWithVersionCheck compares against it and LoadItemStates
        /// deletes it when ClearData is set.
        /// </summary>
        const string InstallKey = "UnityIAPServiceInstallVersion";

        /// <summary>
        /// Set only in OnInitialized; together with mInitializing it drives IsInitialized, so a
        /// service that is still initializing never reports ready.
        /// </summary>
        bool isInitialized;
        /// <summary>
        /// True from the start of Initialize until OnInitialized or OnInitializeFailed runs, or
        /// until Initialize finds no builder or module; it blocks a second Initialize and makes
        /// IsBusy true.
        /// </summary>
        bool mInitializing;
        /// <summary>
        /// True while a platform restore runs; SaveItemStates writes nothing meanwhile, so the file
        /// is written once after the restore callback clears the flag, and IsBusy refuses new
        /// purchases.
        /// </summary>
        bool isRestoreProcessing;
        /// <summary>
        /// Dirty flag for itemStates; SetProductState sets it only when a tracked value really
        /// changes, and SaveItemStates writes the file only when it is set, then clears it.
        /// </summary>
        bool itemStatesChanged;

        /// <summary>
        /// ClearData, read in LoadItemStates, wipes the Unity IAP transaction log, the
        /// install-version key and the saved state file before states are loaded, so each run with
        /// it set starts with no saved ownership.
        /// </summary>
        [InfoBox("[+]   UNITY IAP")]
        [InfoBox("[-]   UNITY IAP - VALIDATE", InfoMessageType.Warning)]
        [InfoBox("[+]   UNITY IAP - TANGLE DATA")]

        [Title("Test Properties")]
        public bool ClearData;
        
        /// <summary>
        /// UseTestPurchase switches InitStores to test settings (fake store UI, mock Microsoft
        /// billing, Amazon sandbox file, Samsung always-succeed mode) and also lets
        /// RestoreItemsAutomatically run where RestoreSupported is false.
        /// </summary>
        [Title("Purchase Properties")]
        public bool UseTestPurchase;

        /// <summary>
        /// Copied to the purchasing module inside InitStores only when UseTestPurchase is set, so
        /// it has no effect otherwise.
        /// </summary>
        [Tooltip("You have to enable also UseTestPurchase")]
        public FakeStoreUIMode FakeStoreUIMode;

        /// <summary>
        /// When false, RestoreItemsWithVersionCheck does nothing, so the automatic flow started
        /// from the restore scene ends without a dialog or a restore.
        /// </summary>
        public bool RestoreAutomatically;

        /// <summary>
        /// Set the first time the active scene's name matches RestoreScene and never reset, so the
        /// automatic restore starts at most once per instance.
        /// </summary>
        bool RestoreSceneOpened;
        /// <summary>
        /// Set once the delayed version check has been scheduled; OnInitialized reads it so a
        /// restore scene opened before initialization finished still gets its check, but only once.
        /// </summary>
        bool RestoreCheckOpened;
        bool automaticRestore;

        /// <summary>
        /// Cached ownership per item id; MapProducts seeds each non-consumable and subscription
        /// with false, LoadItemStates overlays saved values and may add keys from the file, and
        /// SetProductState only updates keys already present.
        /// </summary>
        private Dictionary<string, bool> itemStates = new Dictionary<string, bool>();
        /// <summary>
        /// Every state passed to SetProductState, including ids not tracked in itemStates; the
        /// Apple restore clears it first so UpdateRestoredItems sees only states set during that
        /// restore.
        /// </summary>
        private Dictionary<string, bool> restores = new Dictionary<string, bool>();

        /// <summary>
        /// Compared case-sensitively with each newly active scene's name; an empty value disables
        /// the automatic restore.
        /// </summary>
        public string RestoreScene = string.Empty;
        /// <summary>
        /// Text of the YES/NO dialog shown by RestoreItemsWithVersionCheck.
        /// </summary>
        public string RestoreMessage = "This is new version or clean install of the game. Do you want to now restore previously purchased items? (You can restore items any time manually).";

        /// <summary>
        /// Both stay null until OnInitialized; members that read storeController without a null
        /// check must only run after initialization.
        /// </summary>
        private IStoreController storeController;
        private IExtensionProvider storeExtensions;

        /// <summary>
        /// Pair of caller callbacks kept for one in-flight purchase until a finalizer or
        /// OnPurchaseFailed removes it and calls one of them.
        /// </summary>
        private class PurchaseAction
        {
            public PurchaseAction(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
            {
                this.resultCallback = resultCallback;
                this.errorCallback = errorCallback;
            }

            public Action<PurchaseResult> resultCallback { get; private set; }
            public Action<ServiceError> errorCallback { get; private set; }
        }

        /// <summary>
        /// In-flight purchases keyed by item id; any entry makes IsBusy true, so PurchaseItem
        /// starts at most one purchase at a time.
        /// </summary>
        private Dictionary<string, PurchaseAction> purchaseActions = new Dictionary<string, PurchaseAction>();

        /// <summary>
        /// True only after OnInitialized has run and no initialization is in progress; IsReady and
        /// IsLoggedIn return the same value.
        /// </summary>
        public bool IsInitialized
        {
          get { return isInitialized && !mInitializing; }
        }

        public bool IsReady
        {
          get { return IsInitialized; }
        }

        public bool IsLoggedIn
        {
          get { return IsInitialized; }
        }

        /// <summary>
        /// PurchaseItem refuses new purchases while this holds: during initialization, during a
        /// restore, or while any purchase it started has not finished.
        /// </summary>
        public bool IsBusy
        {
            get { return mInitializing || isRestoreProcessing || purchaseActions.Count > 0; }
        }

        public string ServiceName
        {
            get { return "UnityIAPService"; }
        }

        /// <summary>
        /// Maps the game's store enum to the store-name constants Unity IAP uses in IDs; values
        /// without a case, such as WP8, yield an empty string, so MapProduct would register the
        /// store id under an empty store name.
        /// </summary>
        public static string GetStoreName(DravodoreStore store)
        {
            switch (store)
            {
                case DravodoreStore.AppleStore:
                    return AppleAppStore.Name;
                case DravodoreStore.GooglePlay:
                    return GooglePlay.Name;
                case DravodoreStore.Windows:
                    return WinRT.Name;
                case DravodoreStore.Amazon:
                    return AmazonApps.Name;
                case DravodoreStore.MacStore:
                    return MacAppStore.Name;
                case DravodoreStore.Samsumg:
                    return SamsungApps.Name;
                case DravodoreStore.Tizen:
                    return TizenStore.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Any value other than the three listed, such as Free or Child, falls back to
        /// NonConsumable; MapProducts never passes those two here.
        /// </summary>
        public static UnityEngine.Purchasing.ProductType ConvertPurchaseType(PurchaseType type)
        {
            switch (type)
            {
                case PurchaseType.Consumable:
                    return ProductType.Consumable;
                case PurchaseType.NonConsumable:
                    return ProductType.NonConsumable;
                case PurchaseType.Subscription:
                    return ProductType.Subscription;
            }

            return UnityEngine.Purchasing.ProductType.NonConsumable;
        }

        bool MapStore(DravodoreStore store)
        {
            switch (store)
            {
                case DravodoreStore.Amazon:
                    return true;
                case DravodoreStore.AppleStore:
                    return true;
                case DravodoreStore.Windows:
                    return true;
                case DravodoreStore.WP8:
                    return true;
                case DravodoreStore.GooglePlay:
                    return true;
                case DravodoreStore.Samsumg:
                    return true;
                case DravodoreStore.Tizen:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Unsubscribes from the static scene event so a destroyed service is neither called back
        /// nor kept referenced by it.
        /// </summary>
        void OnDestroy()
        {
            SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
        }

        /// <summary>
        /// Subscribed in Awake so the restore scene is noticed even when it becomes active before
        /// Initialize is called.
        /// </summary>
        void Awake()
        {
            SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        }

        /// <summary>
        /// Starts the automatic restore the first time the configured scene becomes active; if the
        /// service is not ready yet, RestoreItemsAutomatically defers and OnInitialized picks the
        /// case up later.
        /// </summary>
        private void SceneManager_activeSceneChanged(Scene from, Scene to)
        {
            if (RestoreSceneOpened == false && string.IsNullOrEmpty(RestoreScene) == false && string.Compare(RestoreScene, to.name) == 0)
            {
                RestoreSceneOpened = true;

                RestoreItemsAutomatically();
            }
        }

        /// <summary>
        /// Store selection flags set in InitStores; outside it only m_IsSamsungAppsStoreSelected is
        /// read, by RestoreSupported and RestoreItems.
        /// </summary>
        bool m_IsGooglePlayStoreSelected;
        bool m_IsSamsungAppsStoreSelected;
        bool m_IsCloudMoolahStoreSelected;

        /// <summary>
        /// Applies store-specific settings to the builder; it runs after MapProducts because the
        /// Amazon sandbox file is written from builder.products, which must already hold the
        /// catalog.
        /// </summary>
        private void InitStores(ConfigurationBuilder builder, StandardPurchasingModule module)
        {
            // On Google Play the store setup's StoreId is handed to the Google configuration as
            // the public key; nothing is set when the setup or the id is missing.
            m_IsGooglePlayStoreSelected = Application.platform == RuntimePlatform.Android && module.appStore == UnityEngine.Purchasing.AppStore.GooglePlay;
            if (m_IsGooglePlayStoreSelected)
            {
                var cfg = builder.Configure<IGooglePlayConfiguration>();
                if(cfg != null)
                {
                    var setup = EconomySettings.Settings.GetStoreSetup();
                    if(setup != null && string.IsNullOrEmpty(setup.StoreId) == false)
                    {
                        cfg.SetPublicKey(setup.StoreId);
                    }
                }
            }

            m_IsCloudMoolahStoreSelected = Application.platform == RuntimePlatform.Android && module.appStore == UnityEngine.Purchasing.AppStore.CloudMoolah;

            m_IsSamsungAppsStoreSelected = Application.platform == RuntimePlatform.Android && module.appStore == UnityEngine.Purchasing.AppStore.SamsungApps;
            // Each Configure call returns that store's configuration object from the builder;
            // these test settings are applied on every platform while UseTestPurchase is set.
            if(UseTestPurchase)
            {
                module.useFakeStoreUIMode = FakeStoreUIMode;

                var microsoftConfiguration = builder.Configure<IMicrosoftConfiguration>();
                microsoftConfiguration.useMockBillingSystem = true;

                var amazonConfig = builder.Configure<IAmazonConfiguration>();
                amazonConfig.WriteSandboxJSON(builder.products);
                var samsungConfig = builder.Configure<ISamsungAppsConfiguration>();
                samsungConfig.SetMode(SamsungAppsMode.AlwaysSucceed);
            }

            // The Tizen group id is set unconditionally, not only in test mode.
            var tizenStoreConfiguration = builder.Configure<ITizenStoreConfiguration>();
            tizenStoreConfiguration.SetGroupId("100000085616");
        }

        /// <summary>
        /// Registers one catalog item under its ItemId with the id it has for the configured store;
        /// for example ItemId "pack1" with store id "store_pack1" on Google Play becomes
        /// AddProduct("pack1", type, {"store_pack1" under GooglePlay.Name}). An item with no id for
        /// that store is skipped, so later WithID lookups find nothing and PurchaseItem reports it
        /// unavailable.
        /// </summary>
        private void MapProduct(ConfigurationBuilder builder, CatalogItem item)
        {
            bool created = false;
            var productIds = new IDs();

            string storeId = item.GetStoreId(EconomySettings.Settings.Store);
            if (string.IsNullOrEmpty(storeId) == false)
            {
                created = true;
                productIds.Add(storeId, GetStoreName(EconomySettings.Settings.Store));
            }

            if (created)
                builder.AddProduct(item.ItemId, ConvertPurchaseType(item.PurchaseType), productIds);
        }

        /// <summary>
        /// Reads the items for the configured store; when EconomySettings.Settings is null nothing
        /// is registered and LoadItemStates is not called either.
        /// </summary>
        private void MapProducts(ConfigurationBuilder builder, StandardPurchasingModule module)
        {
            if (EconomySettings.Settings != null)
            {
                var items = EconomySettings.Settings.GetStoreItems(EconomySettings.Settings.Store, string.Empty);

                foreach (var item in items)
                {
                    switch (item.PurchaseType)
                    {
                        // Free and Child items are skipped: they get neither a store product nor
                        // an ownership entry.
                        case PurchaseType.Free:
                        case PurchaseType.Child: break;
                        // Consumables are registered with the store but not seeded into
                        // itemStates, so their ownership is not tracked here.
                        case PurchaseType.Consumable:
                            {
                                MapProduct(builder, item);
                                break;
                            }
                        case PurchaseType.NonConsumable:
                        case PurchaseType.Subscription:
                            {
                                // Dictionary.Add throws on a duplicate key, so each non-consumable
                                // or subscription ItemId must appear only once in the store item
                                // list.
                                itemStates.Add(item.ItemId, false);

                                MapProduct(builder, item);
                                break;
                            }
                    }
                }

                // Loaded after seeding so saved values overwrite the default false of known items.
                LoadItemStates();
            }
        }

        /// <summary>
        /// Only logs which platform and Android store Unity IAP selected; it changes no state.
        /// </summary>
        private void CheckStore(StandardPurchasingModule module)
        {
            if(Application.platform == RuntimePlatform.Android)
            {
                switch(module.appStore)
                {
                    case UnityEngine.Purchasing.AppStore.AmazonAppStore: Debug.Log("UnityIAPService platform: Android store: AmazonAppStore"); break;
                    case UnityEngine.Purchasing.AppStore.CloudMoolah: Debug.Log("UnityIAPService platform: Android store: CloudMoolah"); break;
                    case UnityEngine.Purchasing.AppStore.GooglePlay: Debug.Log("UnityIAPService platform: Android store: GooglePlay"); break;
                    case UnityEngine.Purchasing.AppStore.SamsungApps: Debug.Log("UnityIAPService platform: Android store: SamsungApps"); break;
                    case UnityEngine.Purchasing.AppStore.WinRT: Debug.Log("UnityIAPService platform: Windows store."); break;
                    case UnityEngine.Purchasing.AppStore.FacebookStore: Debug.Log("UnityIAPService platform: Facebook store."); break;
                    case UnityEngine.Purchasing.AppStore.NotSpecified: Debug.Log("UnityIAPService platform: Android store: NotSpecified"); break;
                }
            }

            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Debug.Log("UnityIAPService platform: iOS store: AppleStore");
            }

            if(Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("UnityIAPService platform: OSX store: AppleStore");
            }

            if(Application.platform == RuntimePlatform.XboxOne)
            {
                Debug.Log("UnityIAPService platform: XboxOne store: XboxOne");
            }

            if(Application.platform == RuntimePlatform.WindowsEditor)
            {
                Debug.Log("UnityIAPService platform: WindowsEditor store: WindowsEditor");
            }

            if(Application.platform == RuntimePlatform.OSXEditor)
            {
                Debug.Log("UnityIAPService platform: OSXEditor store: OSXEditor");
            }

            if(Application.platform == RuntimePlatform.WSAPlayerARM || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64)
            {
                Debug.Log("UnityIAPService platform: Windows store: WindowsStore");
            }
        }

        /// <summary>
        /// Starts initialization once; while it runs, or after it succeeded, later calls do
        /// nothing. The outcome arrives asynchronously in OnInitialized or OnInitializeFailed,
        /// which clear mInitializing.
        /// </summary>
        public void Initialize(Type type, Dictionary<string, string> setup = null)
        {
            if (isInitialized == false && mInitializing == false)
            {
                mInitializing = true;

                var module = StandardPurchasingModule.Instance();
                var builder = ConfigurationBuilder.Instance(module);

                CheckStore(module);

                if (builder != null && module != null)
                {
                    // MapProducts must come before InitStores, which writes the Amazon sandbox
                    // file from the registered products, and UnityPurchasing.Initialize comes last
                    // because it consumes the finished builder.
                    MapProducts(builder, module);

                    InitStores(builder, module);

                    UnityPurchasing.Initialize(this, builder);
                }
                else
                {
                    // Without a module or builder no Unity IAP callback will arrive, so the flag
                    // is cleared here to let a later call try again.
                    mInitializing = false;
                }
            }
        }

        /// <summary>
        /// Registered with the Apple extension in OnInitialized; a deferred purchase is only
        /// logged, and its purchaseActions entry stays until the store reports success or failure.
        /// </summary>
        void OnDeferred(Product item)
        {
            Debug.Log("Purchase deferred: " + item.definition.id);
        }

        /// <summary>
        /// Logs the fields of a Google Play receipt payload, whose purchase data sits as a JSON
        /// string in its "json" field and is parsed a second time; missing fields become empty, 0
        /// or -1, and nothing is returned or stored.
        /// </summary>
        public void CheckPayload(string payload)
        {
            if(string.IsNullOrEmpty(payload) == false)
            {
                JSON json = new JSON(payload);
                if(json.HasField("json"))
                {
                    json = new JSON(json.ToString("json"));

                    string orderId = json.HasField("orderId") ? json.ToString("orderId") : string.Empty;
                    string packageName = json.HasField("packageName") ? json.ToString("packageName") : string.Empty;
                    string productId = json.HasField("productId") ? json.ToString("productId") : string.Empty;
                    long purchaseTime = json.HasField("purchaseTime") ? json.ToLong("purchaseTime") : 0L;
                    int purchaseState = json.HasField("purchaseState") ? json.ToInt("purchaseState") : -1;
                    string purchaseToken = json.HasField("purchaseToken") ? json.ToString("purchaseToken") : string.Empty;

                    Debug.Log("CheckPayload - orderId: " + orderId);
                    Debug.Log("CheckPayload - packageName: " + packageName);
                    Debug.Log("CheckPayload - productId: " + productId);
                    Debug.Log("CheckPayload - purchaseTime: " + purchaseTime);
                    Debug.Log("CheckPayload - purchaseState: " + purchaseState);
                }
            }
        }

        /// <summary>
        /// Parses a Unity IAP unified receipt by its "Store" field; only Google Play payloads go on
        /// to CheckPayload, while Apple and other stores are ignored.
        /// </summary>
        public void CheckReceipt(string receipt)
        {
            var json = new JSON(receipt);
            
            if(json.HasField("Store"))
            {
                var transactionID = json.HasField("TransactionID") ? json.ToString("TransactionID") : string.Empty;
                var store = json.ToString("Store");

                if(string.IsNullOrEmpty(store) == false)
                {
                    switch(store)
                    {
                        case GooglePlay.Name:
                            {
                                var receiptPayload = json.HasField("Payload") ? json.ToString("Payload") : string.Empty;
                                CheckPayload(receiptPayload);
                                break;
                            }
                        case "AppleStore":
                            {
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Unity IAP calls this once initialization succeeds; it stores the controller, syncs
        /// ownership from receipts, copies store metadata into catalog items and only then marks
        /// the service initialized.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            storeExtensions = extensions;

            if (extensions != null)
            {
                var appleExtensions = extensions.GetExtension<IAppleExtensions>();
                if(appleExtensions != null)
                {
                    appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
                }
            }

            foreach (var item in storeController.products.all)
            {
                // Only non-consumables and subscriptions are synced; a present receipt marks the
                // item owned.
                if(item.definition.type == ProductType.NonConsumable || item.definition.type == ProductType.Subscription)
                {
                    if (item.hasReceipt)
                    {
                        CheckReceipt(item.receipt);
                        SetProductState(item.definition.id, true);
                    }
                    else
                    {
                        // Without a receipt the item is marked unowned only on Google Play; the
                        // old state is read first so an item that was owned is revoked through
                        // EconomyService. On other stores the cached state is kept.
                        var module = StandardPurchasingModule.Instance();
                        if(module.appStore == UnityEngine.Purchasing.AppStore.GooglePlay)
                        {
                            bool owned = GetProductState(item.definition.id);

                            SetProductState(item.definition.id, false);

                            if (owned)
                            {
                                EconomyService.CallRevokeItem(item.definition.id);
                            }
                        }
                    }
                }

                // Every product, consumables included, has its localized price, title, description
                // and currency copied into the matching catalog item; ids missing from the catalog
                // are skipped.
                var catalogItem = EconomyService.GetCatalogItem(item.definition.id);
                if(catalogItem != null)
                {
                    catalogItem.Metadata = new ProductMetadata(item.metadata.localizedPriceString, item.metadata.localizedTitle, item.metadata.localizedDescription, item.metadata.isoCurrencyCode, item.metadata.localizedPrice);
                }
            }

            // Set before the restore check and the success callback so both already see IsReady as
            // true.
            isInitialized = true;
            mInitializing = false;

            // Covers the case where the restore scene became active while initialization was still
            // running.
            if (RestoreSceneOpened && RestoreCheckOpened == false)
            {
                RestoreItemsAutomatically();
            }

            BaseService<IPurchaseService>.CallInitializeSucceeded(this);
        }

        /// <summary>
        /// Runs only where RestoreSupported is true or in test mode. When ready, the version check
        /// is scheduled two seconds later with Invoke, which finds the method by its name, so
        /// renaming RestoreItemsWithVersionCheck breaks the call; when not ready only
        /// automaticRestore is set.
        /// </summary>
        public void RestoreItemsAutomatically()
        {
            if (RestoreSupported() || UseTestPurchase)
            {
                if (IsReady)
                {
                    RestoreCheckOpened = true;
                    Invoke("RestoreItemsWithVersionCheck", 2);
                }
                else
                {
                    automaticRestore = true;
                }
            }
        }

        /// <summary>
        /// Routes the restore through EconomyService; success is ignored and failures are only
        /// logged.
        /// </summary>
        private void RestoreItems()
        {
            EconomyService.RestoreItems((result) =>
            {
            },
            (error) =>
            {
                Debug.Log("UnityIAPService.RestoreItems() - RestoreItems failed for reason: " + error.ErrorMessage);
            });
        }

        private void RestoreItemsWithVersionCheck()
        {
            // we show warning message about restore items that the version number has changed since the last save
            if (RestoreAutomatically)
            {
                // No saved key, or a saved version that differs from the running one, is treated
                // as a new install or update.
                string install = PlayerPrefs.HasKey(InstallKey) ? PlayerPrefs.GetString(InstallKey) : null;

                if (string.IsNullOrEmpty(install) || install != Application.version)
                {
                    MessageDialog.Show(null, "Restore Items", RestoreMessage, new string[] { "YES", "NO" }, (index) =>
                       {
                           // The version is saved whichever button is pressed, so the dialog
                           // appears once per version: after an update from 1.0 to 1.1 it shows
                           // once and returns only after the next version change or after
                           // ClearData deletes the key.
                           PlayerPrefs.SetString(InstallKey, Application.version);

                           // Index 0 is the "YES" entry of the button array.
                           if (index == 0)
                           {
                               RestoreItems();
                           }
                       });
                }
            }
        }

        /// <summary>
        /// Unity sends this message on pause and resume; on resume (pause false) pending ownership
        /// changes are written, and SaveItemStates itself skips when nothing changed.
        /// </summary>
        public void OnApplicationPause(bool pause)
        {
            if (pause == false)
            {
                SaveItemStates();
            }
        }

        /// <summary>
        /// Every failure reason is reported with the NoProductsAvailable code and its text in
        /// ErrorMessage; isInitialized stays false, so Initialize may be called again.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            mInitializing = false;

            BaseService<IPurchaseService>.CallInitializeFailed(this, new ServiceError() { ErrorCode = ServiceErrorCode.NoProductsAvailable, ErrorMessage = error.ToString() });
        }

        /// <summary>
        /// Translates the Unity IAP failure reason into a ServiceError; note ProductUnavailable is
        /// reported with the UnknownApplication code and PurchasingUnavailable with
        /// NoProductsAvailable.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            ServiceError error = null;
            
            switch (reason)
            {
                case PurchaseFailureReason.ExistingPurchasePending:
                    {
                        error = new ServiceError() { ErrorCode = ServiceErrorCode.ExistingPurchasePending, ErrorMessage = "Existing purchase pending." };
                        break;
                    }
                case PurchaseFailureReason.PaymentDeclined:
                    {
                        error = new ServiceError() { ErrorCode = ServiceErrorCode.PaymentDeclined, ErrorMessage = "Payment declined." };
                        break;
                    }
                case PurchaseFailureReason.ProductUnavailable:
                    {
                        error = new ServiceError() { ErrorCode = ServiceErrorCode.UnknownApplication, ErrorMessage = "Product unavailable!" };
                        break;
                    }
                case PurchaseFailureReason.PurchasingUnavailable:
                    {
                        error = new ServiceError() { ErrorCode = ServiceErrorCode.NoProductsAvailable, ErrorMessage = "Product unavailable!" };
                        break;
                    }
                case PurchaseFailureReason.SignatureInvalid:
                    {
                        error = new ServiceError() { ErrorCode = ServiceErrorCode.SignatureInvalid, ErrorMessage = "Signature Invalid!" };
                        break;
                    }
                case PurchaseFailureReason.UserCancelled:
                    {
                        error = new ServiceError() { ErrorCode = ServiceErrorCode.UserCancelled, ErrorMessage = "User cancelled!" };
                        break;
                    }
                case PurchaseFailureReason.DuplicateTransaction:
                    {
                        error = new ServiceError() { ErrorCode = ServiceErrorCode.DuplicateTransaction, ErrorMessage = "Duplicate transaction!" };
                        break;
                    }
                case PurchaseFailureReason.Unknown:
                default:
                    {
                        error = new ServiceError() { ErrorCode = ServiceErrorCode.Unknown, ErrorMessage = "Unknown error!" };
                        break;
                    }
            }

            // Unlike FinalizeFailedPurchase, cached ownership is left unchanged; only the waiting
            // caller is notified, and when no entry exists for the item the error goes nowhere.
            string itemId = product.definition.id;
            lock (purchaseActions)
            {
                if (purchaseActions.ContainsKey(itemId))
                {
                    var action = purchaseActions[itemId];
                    if (action != null)
                    {
                        purchaseActions.Remove(itemId);

                        if (action.errorCallback != null)
                        {
                            action.errorCallback(error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unity IAP calls this for each transaction the store reports, whether or not PurchaseItem
        /// started it; the finalizers update ownership and notify a waiting caller if there is one.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var product = e.purchasedProduct;
            if (product != null)
            {
                string itemId = product.definition.id;

                // A missing store setup is treated as a configuration error and thrown back to
                // Unity IAP instead of being reported through callbacks.
                var store = EconomySettings.Settings.GetStoreSetup();
                if (store != null)
                {
                    // With receipt validation on, the purchase is returned as Pending so the store
                    // keeps the transaction open until ValidationService answers; only the success
                    // path confirms it through ConfirmPendingPurchase.
                    if (store.ValidateReceipt == true)
                    {
                        if (product.hasReceipt)
                        {
                            JSON json = new JSON(product.receipt);
                            
                            // Unified receipt fields; a missing Store or TransactionID becomes
                            // "None" and a missing Payload becomes empty.
                            string sStore = json.HasField("Store") ? json.ToString("Store") : "None";
                            string transactionId = json.HasField("TransactionID") ? json.ToString("TransactionID") : "None";
                            string payload = json.HasField("Payload") ? json.ToString("Payload") : string.Empty;

                            Dictionary<string, string> data = new Dictionary<string, string>();
                            data.Add("Store", sStore);
                            data.Add("ItemId", itemId);
                            data.Add("TransactionId", transactionId);
                            data.Add("Receipt", product.receipt);
                            data.Add("Payload", payload);
                            data.Add("CurrencyCode", product.metadata.isoCurrencyCode);
                            // The price is sent in hundredths as an integer string, truncated
                            // toward zero: a localized price of 1.99 gives "199", and 0.995 gives
                            // "99".
                            data.Add("Price", ((int)(product.metadata.localizedPrice * 100)).ToString());

                            ValidationService.Validate(data, (result) =>
                            {
                                // Confirming first closes the transaction at the store before
                                // ownership is saved and the caller is told.
                                ConfirmPendingPurchase(product);

                                FinalizeSuccessfulPurchase(itemId, product);
                            },
                            (error) =>
                            {
                                FinalizeFailedPurchase(itemId, product, error);
                            });

                            return PurchaseProcessingResult.Pending;
                        }
                        else
                        {
                            // A purchase without a receipt cannot be validated, so it is failed
                            // and returned as Complete, which closes the transaction without
                            // granting the item.
                            FinalizeFailedPurchase(itemId, product, new ServiceError() { ErrorCode = ServiceErrorCode.ValidationError, ErrorMessage = "Product has no receipt." });
                            return PurchaseProcessingResult.Complete;
                        }
                    }
                    else
                    {
                        string errorMessage = string.Empty;
                        bool isValidated = ValidatePurchase(product, out errorMessage);

                        if (isValidated)
                        {
                            FinalizeSuccessfulPurchase(itemId, product);
                        }
                        else
                        {
                            FinalizeFailedPurchase(itemId, product, new ServiceError() { ErrorCode = ServiceErrorCode.ValidationError, ErrorMessage = "Validation failed. " + errorMessage });
                            return PurchaseProcessingResult.Complete;
                        }
                    }
                }
                else
                {
                    throw new Exception("UnityIAPService error. Stores not defined or invalid store selected! Check economy store settings!");
                }
            }

            // A null purchasedProduct falls through to Complete without any callback.
            return PurchaseProcessingResult.Complete;
        }

        private bool ValidatePurchase(Product purchasedProduct, out string errorMessage)
        {
            bool isItemValidated = true;
            errorMessage = string.Empty;

            return isItemValidated;
        }

        /// <summary>
        /// Marks a tracked item unowned and saves, then removes the caller's entry and invokes its
        /// error callback; untracked ids such as consumables only get the callback step.
        /// </summary>
        private void FinalizeFailedPurchase(string itemId, Product purchasedProduct, ServiceError error)
        {
            SetProductState(itemId, false);

            SaveItemStates();

            lock (purchaseActions)
            {
                if (purchaseActions.ContainsKey(itemId))
                {
                    var action = purchaseActions[itemId];
                    purchaseActions.Remove(itemId);

                    if (action.errorCallback != null)
                    {
                        action.errorCallback(error);
                    }
                }
            }
        }

        /// <summary>
        /// Marks a tracked item owned and saves before the result callback runs, so the callback
        /// already sees IsItemOwned as true; the result reports one item with Count 1 and the
        /// store-specific id.
        /// </summary>
        private void FinalizeSuccessfulPurchase(string itemId, Product purchasedProduct)
        {
            SetProductState(itemId, true);

            SaveItemStates();

            lock (purchaseActions)
            {
                if (purchaseActions.ContainsKey(itemId))
                {
                    var action = purchaseActions[itemId];
                    purchaseActions.Remove(itemId);

                    if (action.resultCallback != null)
                    {
                        action.resultCallback(new PurchaseResult()
                        {
                            PurchaseData = new List<PurchasedItem>()
                            {
                                new PurchasedItem()
                                {
                                    ItemId = itemId,
                                    StoreId = purchasedProduct.definition.storeSpecificId,
                                    Count = 1,
                                    PurchaseType = purchasedProduct.definition.type.ToString(),
                                }
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new ProductMetadata from the store's localized data, or returns null when the
        /// id is unknown or has no metadata; storeController must already be set by OnInitialized.
        /// </summary>
        ProductMetadata IPurchaseService.GetItemMetadata(string itemId)
        {
            var product = storeController.products.WithID(itemId);
            if (product != null)
            {
                if (product.metadata != null)
                {
                    return new ProductMetadata(product.metadata.localizedPriceString, product.metadata.localizedTitle, product.metadata.localizedDescription, product.metadata.isoCurrencyCode, product.metadata.localizedPrice);
                }
            }

            return null;
        }

        private void ReportProductData(Product product)
        {
        }

        /// <summary>
        /// Closes a purchase that ProcessPurchase returned as Pending.
        /// </summary>
        public void ConfirmPendingPurchase(Product product)
        {
            storeController.ConfirmPendingPurchase(product);
        }

        /// <summary>
        /// Reads the live receipt from Unity IAP rather than the cached itemStates; before
        /// initialization or for unknown ids it returns false.
        /// </summary>
        public bool IsItemHasReceipt(string itemId)
        {
            if (storeController != null && storeController.products != null)
            {
                var product = storeController.products.WithID(itemId);

                return product == null ? false : product.hasReceipt;
            }

            return false;
        }

        /// <summary>
        /// Reads only the cached itemStates, so it answers even before initialization and returns
        /// false for ids never tracked.
        /// </summary>
        public bool IsItemOwned(string itemId)
        {
            return itemStates.ContainsKey(itemId) ? itemStates[itemId] : false;
        }

        public bool PurchaseItemIsBusy(string itemId)
        {
            lock (purchaseActions)
            {
                return purchaseActions.ContainsKey(itemId);
            }
        }

        /// <summary>
        /// Entry point for buying; refusals and exceptions all arrive through errorCallback and
        /// nothing is thrown. An action is registered only for an existing, purchasable product and
        /// before InitiatePurchase, so the store's later answer finds it.
        /// </summary>
        public void PurchaseItem(string itemId, Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
            try
            {
                if (IsInitialized)
                {
                    // IsBusy counts any pending purchase, so buying any item is refused with
                    // PaymentDeclined while another purchase is in progress.
                    if (IsBusy)
                    {
                        if (errorCallback != null)
                        {
                            errorCallback(new ServiceError() { ErrorCode = ServiceErrorCode.PaymentDeclined, ErrorMessage = "Previous purchase process is unfished. Please, wait a moment." });
                        }
                    }
                    else
                    {
                        if (purchaseActions.ContainsKey(itemId) == false)
                        {
                            // add pending purchase data
                            Product product = storeController.products.WithID(itemId);
                            // WithID returns no product for ids MapProduct did not register, for
                            // example items without an id for the current store.
                            if (product != null && product.availableToPurchase)
                            {
                                lock (purchaseActions)
                                {
                                    purchaseActions.Add(itemId, new PurchaseAction(resultCallback, errorCallback));
                                }

                                storeController.InitiatePurchase(product);
                            }
                            else
                            {
                                if (errorCallback != null)
                                {
                                    errorCallback(new ServiceError() { ErrorCode = ServiceErrorCode.NoProductsAvailable, ErrorMessage = "Product is not found or is not available for purchase." });
                                }
                            }
                        }
                        else
                        {
                            if (errorCallback != null)
                            {
                                errorCallback(new ServiceError() { ErrorCode = ServiceErrorCode.ServiceNotReady, ErrorMessage = "Currently processing this item purchase." });
                            }
                        }
                    }
                }
                else
                {
                    if (errorCallback != null)
                    {
                        // The message tells an initialization still running apart from one that
                        // failed or never started.
                        if (mInitializing)
                        {
                            errorCallback(new ServiceError() { ErrorCode = ServiceErrorCode.ServiceNotReady, ErrorMessage = "Purchase service (UnityIAP) initialization is unfinished. Please, wait a moment!" });
                        }
                        else
                        {
                            errorCallback(new ServiceError() { ErrorCode = ServiceErrorCode.ServiceNotReady, ErrorMessage = "Purchase service (UnityIAP) initialization failed. Please, check your data connection!" });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (errorCallback != null)
                {
                    errorCallback(new ServiceError() { ErrorCode = ServiceErrorCode.Unknown, ErrorMessage = "Excpetion: " + e.Message });
                }
            }
        }

        /// <summary>
        /// True when any non-consumable or subscription in the catalog has count 0 in the current
        /// inventory, so at least one could still be restored; without a catalog or inventory it
        /// returns false.
        /// </summary>
        private bool HasRestorableItems()
        {
            CatalogItem[] items = EconomyService.GetAllItems();
            if (items != null && Inventory.Current != null)
            {
                foreach (var item in items)
                {
                    if (item.PurchaseType == PurchaseType.NonConsumable || item.PurchaseType == PurchaseType.Subscription)
                    {
                        if (Inventory.Current.GetItem(item.ItemId) == 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Platforms where the automatic restore is offered: Apple players including tvOS, Windows
        /// Store players, and the Samsung store on Android.
        /// </summary>
        public bool RestoreSupported()
        {
            return (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.tvOS ||
            Application.platform == RuntimePlatform.WSAPlayerX64 ||
            Application.platform == RuntimePlatform.WSAPlayerX86 ||
            Application.platform == RuntimePlatform.WSAPlayerARM ||
            m_IsSamsungAppsStoreSelected);
        }

        /// <summary>
        /// Starts an Apple restore whose result is reported from the asynchronous callback; when no
        /// Apple extension is returned, neither callback runs and isRestoreProcessing stays false.
        /// </summary>
        private void Apple_RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // Fetch the Apple store-specific subsystem.
            var apple = storeExtensions.GetExtension<IAppleExtensions>();
            if (apple != null)
            {
                isRestoreProcessing = true;
                // Emptied so that UpdateRestoredItems counts only items whose state
                // SetProductState records after this point, while the restore runs.
                restores.Clear();

                apple.RestoreTransactions((success) =>
                {
                    isRestoreProcessing = false;

                    if (success)
                    {
                        // check if response restored only some items where some were not
                        UpdateRestoredItems();

                        // Saved only after isRestoreProcessing was cleared above, since
                        // SaveItemStates writes nothing during a restore.
                        SaveItemStates();

                        if (resultCallback != null)
                        {
                            // The result lists every tracked item, owned or not, with Count 1 for
                            // owned and 0 otherwise: with A owned and B not, it reports A:1 and
                            // B:0.
                            List<PurchasedItem> itemDatas = new List<PurchasedItem>();
                            foreach (KeyValuePair<string, bool> pair in itemStates)
                            {
                                var item = EconomyService.GetCatalogItem(pair.Key);

                                itemDatas.Add(new PurchasedItem()
                                {
                                    ItemId = item.ItemId,
                                    StoreId = item.GetStoreId(EconomySettings.Settings.Store),
                                    Count = (pair.Value ? 1 : 0),
                                    PurchaseType = item.PurchaseType.ToString()
                                });
                            }

                            resultCallback(new PurchaseResult()
                            {
                                PurchaseData = itemDatas
                            });
                        }
                    }
                    else if (errorCallback != null)
                    {
                        errorCallback(new ServiceError() { ErrorCode = ServiceErrorCode.InternalServerError, ErrorMessage = "Restore process failed!" });
                    }
                });
            }
        }

        /// <summary>
        /// Same flow as the Apple restore but without UpdateRestoredItems, so items missing from
        /// the Samsung response keep their cached state.
        /// </summary>
        private void Samsung_RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // Fetch the Samsung store-specific subsystem.
            var samsung = storeExtensions.GetExtension<ISamsungAppsExtensions>();

            if (samsung != null)
            {
                isRestoreProcessing = true;

                samsung.RestoreTransactions((success) =>
                {
                    isRestoreProcessing = false;

                    if (success)
                    {
                        SaveItemStates();

                        if (resultCallback != null)
                        {
                            List<PurchasedItem> itemDatas = new List<PurchasedItem>();
                            foreach (KeyValuePair<string, bool> pair in itemStates)
                            {
                                var item = EconomyService.GetCatalogItem(pair.Key);

                                itemDatas.Add(new PurchasedItem()
                                {
                                    ItemId = item.ItemId,
                                    StoreId = item.GetStoreId(EconomySettings.Settings.Store),
                                    Count = (pair.Value ? 1 : 0),
                                    PurchaseType = item.PurchaseType.ToString()
                                });
                            }

                            resultCallback(new PurchaseResult()
                            {
                                PurchaseData = itemDatas
                            });
                        }
                    }
                    else if (errorCallback != null)
                    {
                        errorCallback(new ServiceError() { ErrorCode = ServiceErrorCode.InternalServerError, ErrorMessage = "Restore process failed!" });
                    }
                });
            }
        }

        /// <summary>
        /// RestoreTransactions is called without a completion callback, so the flag is cleared
        /// right after it and the result reports itemStates as they are when the call returns.
        /// </summary>
        private void Microsoft_RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
            // Fetch the Microsoft store-specific subsystem.
            var windows = storeExtensions.GetExtension<IMicrosoftExtensions>();
            if (windows != null)
            {
                isRestoreProcessing = true;

                windows.RestoreTransactions();
                isRestoreProcessing = false;

                SaveItemStates();

                if (resultCallback != null)
                {
                    List<PurchasedItem> itemDatas = new List<PurchasedItem>();
                    foreach (KeyValuePair<string, bool> pair in itemStates)
                    {
                        var item = EconomyService.GetCatalogItem(pair.Key);

                        itemDatas.Add(new PurchasedItem()
                        {
                            ItemId = item.ItemId,
                            StoreId = item.GetStoreId(EconomySettings.Settings.Store),
                            Count = (pair.Value ? 1 : 0),
                            PurchaseType = item.PurchaseType.ToString()
                        });
                    }

                    resultCallback(new PurchaseResult()
                    {
                        PurchaseData = itemDatas
                    });
                }
            }
        }

        /// <summary>
        /// Refuses with ServiceNotReady before initialization and when HasRestorableItems finds
        /// nothing missing. The platform checks below are independent, and on a platform matching
        /// none of them, such as Android with Google Play, neither callback is called.
        /// </summary>
        public void RestoreItems(Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback)
        {
            if (IsInitialized == false)
            {
                if (errorCallback != null)
                {
                    errorCallback(new ServiceError() { ErrorCode = ServiceErrorCode.ServiceNotReady, ErrorMessage = "Purchase service initialization not ready yet. Please wait a moment." });
                } 
            }
            else if (HasRestorableItems() == false)
            {
                if (errorCallback != null)
                {
                    errorCallback(new ServiceError() { ErrorCode = ServiceErrorCode.ServiceNotReady, ErrorMessage = "Nothing to restore!" });
                } 
            }
            else
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.platform == RuntimePlatform.OSXPlayer)
                {
                    Apple_RestoreItems(resultCallback, errorCallback);
                }

                if (Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerARM)
                {
                    Microsoft_RestoreItems(resultCallback, errorCallback);
                }

                if (m_IsSamsungAppsStoreSelected)
                {
                    Samsung_RestoreItems(resultCallback, errorCallback);
                }
            }
        }

        /// <summary>
        /// Updates itemStates only for keys it already holds and marks them dirty only on a real
        /// change; every call also records the state in restores, tracked or not.
        /// </summary>
        private void SetProductState(string productId, bool state)
        {
            if(itemStates.ContainsKey(productId) && itemStates[productId] != state)
            {
                itemStatesChanged = true;

                itemStates[productId] = state;
            }

            if (restores.ContainsKey(productId))
            {
                restores[productId] = state;
            }
            else
            {
                restores.Add(productId, state);
            }
        }

        private bool GetProductState(string productId)
        {
            return itemStates.ContainsKey(productId) ? itemStates[productId] : false;
        }

        /// <summary>
        /// Returns the same cached ownership flag as GetProductState and IsItemOwned.
        /// </summary>
        public bool IsProductAvailable(string productId)
        {
            return itemStates.ContainsKey(productId) ? itemStates[productId] : false;
        }

        /// <summary>
        /// Reads the layout SaveState writes: an Int32 count, then that many pairs of a
        /// length-prefixed string key and a boolean. Keys not yet tracked are added, and disposing
        /// the reader also closes the stream.
        /// </summary>
        void LoadState(Stream stream)
        {
            using (BinaryReader reader = new BinaryReader(stream))
            {
                int count = reader.ReadInt32();

                for (int i = 0; i < count; i++)
                {
                    string key = reader.ReadString();

                    if (itemStates.ContainsKey(key))
                    {
                        itemStates[key] = reader.ReadBoolean();
                    }
                    else
                    {
                        itemStates.Add(key, reader.ReadBoolean());
                    }
                }
            }
        }

        /// <summary>
        /// Reads the saved state file into itemStates. A missing file makes File.Open throw; the
        /// catch then marks the state dirty and saves, so the first run creates the file from the
        /// seeded defaults. Any other read error is only logged and the file is left in place.
        /// </summary>
        public void LoadItemStates()
        {
            string filePath = Path.Combine(Application.persistentDataPath, UnityIAPServiceData);
            
            try
            {
                if (ClearData)
                {
                    UnityPurchasing.ClearTransactionLog();
                    PlayerPrefs.DeleteKey(InstallKey);

                    if (File.Exists(filePath))
                        File.Delete(filePath);
                }

                // FileMode.Open requires an existing file, which is what sends a first run into
                // the catch.
                using (Stream stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    LoadState(stream);
                }
            }
            catch (Exception e)
            {
                Debug.Log("UnityIAPService.LoadItemStates() - failed for reason: " + e.Message);

                if (File.Exists(filePath) == false)
                {
                    itemStatesChanged = true;

                    SaveItemStates();
                }
            }
        }

        /// <summary>
        /// File name under Application.persistentDataPath used by load, save and delete.
        /// </summary>
        const string UnityIAPServiceData = "UnityIAPServiceData.dat";

        /// <summary>
        /// Writes the key count followed by each key and its boolean, the layout LoadState expects;
        /// disposing the writer also closes the stream.
        /// </summary>
        void SaveState(Stream stream)
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(itemStates.Keys.Count);

                foreach (string key in itemStates.Keys)
                {
                    writer.Write(key);
                    writer.Write(itemStates[key]);
                }
            }
        }

        private void DeleteItemStates()
        {
            string filePath = Path.Combine(Application.persistentDataPath, UnityIAPServiceData);
            if(File.Exists(filePath) == true)
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Writes only when something changed and no restore is running; a failed write is logged
        /// and the dirty flag stays set, so the next call tries again.
        /// </summary>
        public void SaveItemStates()
        {
            try
            {
                if (itemStatesChanged == true && isRestoreProcessing == false)
                {
                    string filePath = Path.Combine(Application.persistentDataPath, UnityIAPServiceData);

                    using (Stream stream = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        SaveState(stream);
                    }

                    itemStatesChanged = false;
                }
            }
            catch (Exception e)
            {
                Debug.Log("UnityIAPService.SaveItemStates() - failed for reason: " + e.Message);
            }
        }

        private void LogKeys(Dictionary<string, bool>.KeyCollection keys)
        {
            foreach (string key in keys)
            {
                Debug.Log("Key: " + key);
            }
        }

        /// <summary>
        /// Reconciles tracked items with the restore: an id marked true in restores becomes owned,
        /// every other tracked id becomes unowned and is revoked if it was owned. With A and B
        /// owned and only A restored, B is revoked and set false. Keys are copied to a list first
        /// because the loop assigns into itemStates while iterating.
        /// </summary>
        private void UpdateRestoredItems()
        {
            List<string> temp = new List<string>();

            List<string> updates = new List<string>(itemStates.Keys);
            foreach (string key in updates)
            {
                bool value = restores.ContainsKey(key) ? restores[key] : false;

                if (value == true)
                {
                    itemStates[key] = true;
                } 
                else
                {
                    if (itemStates[key] == true)
                    {
                        EconomyService.CallRevokeItem(key);
                    }

                    itemStates[key] = false;
                }
            }
        }

        /// <summary>
        /// Calls itemCallback once per owned tracked id with its catalog item, which is null for
        /// ids the catalog does not hold.
        /// </summary>
        public void GetPurchasedItems(Action<CatalogItem> itemCallback)
        {
            foreach (string key in itemStates.Keys)
            {
                if (itemStates[key] == true)
                {
                    if(itemCallback != null)
                    {
                        itemCallback(EconomyService.GetCatalogItem(key));
                    }
                }
            }
        }

        /// <summary>
        /// Validation service that reads TransactionId and ItemId, empty when absent, and reports
        /// them straight back as a successful result without inspecting the receipt.
        /// </summary>
        public void Validate(Dictionary<string, string> data, Action<ValidationResult> resultCallback, Action<ServiceError> errorCallback)
        {
            string transId = data.ContainsKey("TransactionId") ? data["TransactionId"] : string.Empty;
            string itemId = data.ContainsKey("ItemId") ? data["ItemId"] : string.Empty;

            if (resultCallback != null)
            {
                resultCallback(new ValidationResult() { ItemId = itemId, TransactionId = transId });
            }
        }
    }
}
