// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that initializes with the products the code adds,
// none owned, declines every purchase unless a test approved it, and restores nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum AndroidStore { NotSpecified, GooglePlay, AmazonAppStore, SamsungApps }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule instance = new StandardPurchasingModule();
        internal static bool approveNext;

        public AndroidStore androidStore { get { return AndroidStore.GooglePlay; } }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }

        /// <summary>
        /// Test hook (not in Unity IAP): the next InitiatePurchase succeeds instead of being declined.
        /// </summary>
        public static void ApproveNextPurchase()
        {
            approveNext = true;
        }
    }

    /// <summary>
    /// Store-specific product ids: { id, storeName, ... }.
    /// </summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
                ids[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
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

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ProductDefinition
    {
        public string id;
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Every product reports this fixed price and currency, where Unity IAP fills the metadata
        /// in from the store.
        /// </summary>
        public string isoCurrencyCode = "USD";
        public decimal localizedPrice = 0.99m;
    }

    public class Product
    {
        public ProductDefinition definition = new ProductDefinition();
        public ProductMetadata metadata = new ProductMetadata();
        public bool availableToPurchase = true;
        public string receipt;
        public string transactionID;

        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        public Product[] all;

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class ConfigurationBuilder
    {
        internal FakeStore store = new FakeStore();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules passed in are ignored, where Unity IAP sets up its stores from them.
            return new ConfigurationBuilder();
        }

        public T Configure<T>()
        {
            return (T)(object)store;
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // Only the id is kept; the product type and store ids are dropped, where Unity IAP
            // records both for each product.
            Product p = new Product();
            p.definition.id = id;
            store.added.Add(p);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Hands the listener the store at once, with the products the builder got.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            FakeStore store = builder.store;
            store.listener = listener;
            store.products.all = store.added.ToArray();
            Debug.Log("[Purchasing] Initialized with " + store.products.all.Length + " products");
            listener.OnInitialized(store, store);
        }
    }

    class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions, ISamsungAppsExtensions, IGooglePlayConfiguration
    {
        internal List<Product> added = new List<Product>();
        internal IStoreListener listener;
        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(Product product)
        {
            Debug.Log("[Purchasing] InitiatePurchase " + product.definition.id);
            if (StandardPurchasingModule.approveNext)
            {
                StandardPurchasingModule.approveNext = false;
                product.transactionID = "transaction-" + DateTime.Now.Ticks;
                product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\"}";
                Debug.Log("[Purchasing] Purchase approved: " + product.definition.id);
                // The listener's result is ignored, so a purchase left Pending is not offered
                // again, whereas Unity IAP hands it to ProcessPurchase again on later launches
                // until it is confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                Debug.Log("[Purchasing] Purchase declined: " + product.definition.id);
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
            }
        }

        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("[Purchasing] RestoreTransactions: nothing to restore");
            callback(true);
        }

        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
            // The callback is dropped and never called, whereas Unity IAP calls it when Apple
            // defers a purchase.
            Debug.Log("[Purchasing] RegisterPurchaseDeferredListener");
        }

        public void SetPublicKey(string key)
        {
            Debug.Log("[Purchasing] SetPublicKey");
        }
    }
}
