/*
 * Keeps one persistent object that initializes the social, cloud, purchase, gamer, promotion and
 * news services in Awake, and selects the purchase service named UnityIAPService once it reports
 * success. In Start it hands control to an ILoginController on the same object and polls every
 * second until the controller says it is login time. It then runs the login and, if that succeeds,
 * starts a repeating inventory update. Pausing the app saves the economy state.
 */
using UnityEngine;
using EldeTo.Purchase;
using EldeTo.Gamer;
using EldeTo.Cloud;
using EldeTo.Promotion;
using EldeTo.Services;
using EldeTo.Social;
using EldeTo.News;
using EldeTo.Economy;
using ZalveTia;

namespace EldeTo
{
    public class ServiceManager : MonoBehaviour
    {
        public static ServiceManager Instance { get; private set; }

        [Header("Inventory updated on every (seconds)")]
        public int InventoryTimer = 15;

        private bool InventoryUpdateRunning;

        private ILoginController loginController;

        void OnDestroy()
        {
            // Only the surviving instance subscribed in Awake, so a duplicate that is being
            // destroyed must not unsubscribe.
            if (Instance == this)
            {
                BaseService<IPurchaseService>.InitializeFailed -= PurchaseService_InitializeFailed;
                BaseService<IPurchaseService>.InitializeSucceeded -= PurchaseService_InitializeSucceeded;
            }
        }

        void Awake()
        {
            // Any later copy destroys its GameObject, so services are initialized and the purchase
            // events subscribed only once.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);

                // Callback getting the initialization result...
                BaseService<IPurchaseService>.InitializeFailed += PurchaseService_InitializeFailed;
                BaseService<IPurchaseService>.InitializeSucceeded += PurchaseService_InitializeSucceeded;

                // All other services must be explicitly initialized.
                BaseService<ISocialService>.InitServices(gameObject);
                BaseService<ICloudService>.InitServices(gameObject);
                // The purchase handlers were attached above, so they are already in place if
                // initialization reports its result during this call.
                BaseService<IPurchaseService>.InitServices(gameObject);
                BaseService<IGamerService>.InitServices(gameObject);
                BaseService<IPromotionService>.InitServices(gameObject);
                BaseService<INewsService>.InitServices(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        void Start()
        {
            StartLoginProcess();
        }

        void StartLoginProcess()
        {
            // Login starts only when the same GameObject carries an ILoginController. Without one,
            // no polling begins and OpenLoginDialog has no controller to use.
            loginController = GetComponent<ILoginController>();
            if (loginController != null)
            {
                // init login services-inventory, plugins, etc
                loginController.Initialize();

                // start time-checking
                InvokeLoginProcess();
            }
        }

        public void OpenLoginDialog()
        {
            LaunchLoginProcess();
        }

        void LaunchLoginProcess()
        {
            // Every successful login calls StartInventoryUpdate, whose IsInvoking check stops
            // repeated logins from stacking timers.
            loginController.LaunchLoginProcess((success) =>
            {
                if (success)
                {
                    // Start inventory monitoring if login start after entering
                    StartInventoryUpdate();
                }
                else
                {
                    Debug.Log("ServiceManager.StartLoginProcess() - failed");
                }
            });
        }

        // Invoke regual checking for login periodic time
        void InvokeLoginProcess()
        {
            // Polling starts one second after this call and repeats every second until
            // CheckLoggingTime cancels it.
            InvokeRepeating("CheckLoggingTime", 1.0f, 1.0f);
        }

        // Checking for login periodic time
        void CheckLoggingTime()
        {
            if (loginController.IsLoginTime())
            {
                // The poll is cancelled before the login launches, so automatic login runs once;
                // OpenLoginDialog can still launch it again by hand.
                CancelInvoke("CheckLoggingTime");
                LaunchLoginProcess();
            }
        }

        private void PurchaseService_InitializeSucceeded(IPurchaseService service)
        {
            // Other purchase services that finish initializing are ignored; only this name becomes
            // the selected service.
            if (service.ServiceName == "UnityIAPService")
            {
                BaseService<IPurchaseService>.SelectService(service.ServiceName);
            }
        }

        private void PurchaseService_InitializeFailed(ServiceError error)
        {
            Debug.Log("ServiceManager.PurchaseService_InitializeFailed() - reason: " + error.ErrorMessage);
        }

        /// <summary>
        /// Reads as paused when there is no manager. Setting it changes only the flag, not the
        /// repeating UpdateInventory invoke.
        /// </summary>
        public static bool InventoryPaused
        {
            get
            {
                return (Instance != null) ? !Instance.InventoryUpdateRunning : true;
            }

            set
            {
                if (Instance != null)
                {
                    Instance.InventoryUpdateRunning = !value;
                }
            }
        }

        public void StartInventoryUpdate()
        {
            if (!IsInvoking("UpdateInventory"))
            {
                // Example: with InventoryTimer at 15, the first update runs 15 seconds after this
                // call and then every 15 seconds.
                InvokeRepeating("UpdateInventory", InventoryTimer, InventoryTimer);
            }
        }

        public void StopInventoryUpdate()
        {
            if (IsInvoking("UpdateInventory"))
            {
                CancelInvoke("UpdateInventory");
            }
        }

        private void UpdateInventory()
        {
            Inventory.UpdateState();
        }

        void OnApplicationPause(bool pause)
        {
            // save the inventory now - the app may not live until the next inventory update
            if (pause)
            {
                EconomyService.Save();
            }
        }
    }
}
