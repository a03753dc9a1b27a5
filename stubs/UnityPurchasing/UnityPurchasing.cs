// Stand-in for Unity IAP's UnityPurchasing, store controller, listener, extensions and products: the store
// answers unpaid. Initialize succeeds with the configured products (placeholder price "-", title = product id);
// a purchase is declined, unless a test set StandardPurchasingModule.TestPaysNextPurchase for the next one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface ISamsungAppsExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IMicrosoftExtensions
    {
        void RestoreTransactions();
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; private set; }

        public Product WithID(string id)
        {
            foreach (var product in all)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (var definition in builder.products)
            {
                products.Add(new Product(definition, new ProductMetadata("-", definition.id, string.Empty, string.Empty, 0m)));
            }

            var store = new Store(listener, new ProductCollection(products.ToArray()));
            // OnInitialized is called before Initialize returns, unlike Unity IAP, whose
            // initialization is asynchronous and answers once the store has replied.
            listener.OnInitialized(store, store);
        }

        public static void ClearTransactionLog()
        {
            // The stand-in store keeps no transaction log.
        }

        // The controller and its extensions. Receipts only come from purchases that a test let pay.
        private class Store : IStoreController, IExtensionProvider, IAppleExtensions, ISamsungAppsExtensions, IMicrosoftExtensions
        {
            private static int lastTransaction;

            private readonly IStoreListener listener;
            private Action<Product> deferredListener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (!StandardPurchasingModule.TestPaysNextPurchase)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }

                StandardPurchasingModule.TestPaysNextPurchase = false;
                lastTransaction++;
                product.transactionID = "TEST-" + lastTransaction;
                product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                // The result of ProcessPurchase is ignored, so Pending keeps nothing for
                // ConfirmPendingPurchase, unlike Unity IAP, which holds such a purchase until it
                // is confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public void ConfirmPendingPurchase(Product product)
            {
                // Nothing is queued: a pending purchase is not sent again.
            }

            public T GetExtension<T>()
            {
                return this is T ? (T)(object)this : default(T);
            }

            public void RegisterPurchaseDeferredListener(Action<Product> callback)
            {
                // The callback is kept but never called here; in Unity IAP it is called when Apple
                // defers a purchase.
                deferredListener = callback;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                // The callback always gets true, after the replays and before this returns; in
                // Unity IAP the store answers later and may pass false.
                RestoreTransactions();
                callback(true);
            }

            // Sends again the owned (paid, not consumable) products.
            public void RestoreTransactions()
            {
                foreach (var product in products.all)
                {
                    if (product.hasReceipt && product.definition.type != ProductType.Consumable)
                    {
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                }
            }
        }
    }
}
