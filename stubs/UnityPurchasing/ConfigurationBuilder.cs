// Stand-in for Unity IAP's ConfigurationBuilder, IDs, ProductDefinition, ProductType and the store configuration
// interfaces: keeps the configured products and the configuration values (which never make a purchase pay).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum SamsungAppsMode
    {
        Production,
        AlwaysSucceed
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IMicrosoftConfiguration
    {
        bool useMockBillingSystem { get; set; }
    }

    public interface IAmazonConfiguration
    {
        void WriteSandboxJSON(HashSet<ProductDefinition> products);
    }

    public interface ISamsungAppsConfiguration
    {
        void SetMode(SamsungAppsMode mode);
    }

    public interface ITizenStoreConfiguration
    {
        void SetGroupId(string group);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    // A product's id in each store, by store name.
    public class IDs
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                ids[store] = id;
            }
        }

        internal string ForStore(string store, string fallback)
        {
            string id;
            return ids.TryGetValue(store, out id) ? id : fallback;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly StandardPurchasingModule module;
        private readonly StoreConfiguration configuration = new StoreConfiguration();

        private ConfigurationBuilder(StandardPurchasingModule module)
        {
            this.module = module;
        }

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder(module);
        }

        public T Configure<T>()
        {
            return configuration is T ? (T)(object)configuration : default(T);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs == null ? id : storeIDs.ForStore(module.appStore.ToString(), id);
            products.RemoveWhere(p => p.id == id);
            products.Add(new ProductDefinition(id, storeId, type));
            return this;
        }

        private class StoreConfiguration : IGooglePlayConfiguration, IMicrosoftConfiguration, IAmazonConfiguration,
            ISamsungAppsConfiguration, ITizenStoreConfiguration
        {
            private string publicKey;
            private SamsungAppsMode samsungMode;
            private string tizenGroupId;

            /// <summary>
            /// Only stored here; in Unity IAP, true makes the Windows store use its mock billing
            /// system.
            /// </summary>
            public bool useMockBillingSystem { get; set; }

            public void SetPublicKey(string key)
            {
                publicKey = key;
            }

            public void WriteSandboxJSON(HashSet<ProductDefinition> products)
            {
                // There is no Amazon tester app to write for.
            }

            /// <summary>
            /// Only stored here; in Unity IAP, AlwaysSucceed makes Samsung purchases succeed
            /// without payment.
            /// </summary>
            public void SetMode(SamsungAppsMode mode)
            {
                samsungMode = mode;
            }

            public void SetGroupId(string group)
            {
                tizenGroupId = group;
            }
        }
    }
}
