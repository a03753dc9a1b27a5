// Stand-in for Unity IAP's StandardPurchasingModule, AppStore, FakeStoreUIMode and the store name classes:
// the module of a headless run, where no app store is selected.
namespace UnityEngine.Purchasing
{
    public enum AppStore
    {
        NotSpecified,
        GooglePlay,
        AmazonAppStore,
        CloudMoolah,
        SamsungApps,
        WinRT,
        FacebookStore
    }

    public enum FakeStoreUIMode
    {
        Default,
        StandardUser,
        DeveloperUser
    }

    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule instance;

        // The stand-in's own switch, for tests only: when a test sets it, the next InitiatePurchase pays
        // (ProcessPurchase with a receipt) instead of being declined. It resets after that purchase.
        public static bool TestPaysNextPurchase;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }

        public AppStore appStore
        {
            get { return AppStore.NotSpecified; }
        }

        // Kept only; it does not make purchases pay.
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class WinRT
    {
        public const string Name = "WinRT";
    }

    public static class AmazonApps
    {
        public const string Name = "AmazonAppStore";
    }

    public static class MacAppStore
    {
        public const string Name = "MacAppStore";
    }

    public static class SamsungApps
    {
        public const string Name = "SamsungApps";
    }

    public static class TizenStore
    {
        public const string Name = "TizenStore";
    }
}

namespace UnityEngine.Purchasing.Extension
{
}

namespace UnityEngine.Purchasing.Security
{
}
