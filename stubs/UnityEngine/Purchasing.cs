// Stand-in for the in-app store: it starts at once with the products the builder lists, and every
// purchase answers unpaid (payment declined). Only a test's own call to
// StoreStandIn.ApproveNextPurchase can let a single purchase pay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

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
        UserCancelled,
        PaymentDeclined,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>
    /// For tests only: lets the next single purchase pay.
    /// </summary>
    public static class StoreStandIn
    {
        private static int approved;

        /// <summary>
        /// For tests only: lets the next single purchase pay. The approval is used up by that
        /// purchase.
        /// </summary>
        public static void ApproveNextPurchase()
        {
            Interlocked.Exchange(ref approved, 1);
        }

        internal static bool TakeApproval()
        {
            return Interlocked.Exchange(ref approved, 0) == 1;
        }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    /// <summary>
    /// Store-specific ids of one product: each Add gives an id and the stores that use it.
    /// </summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        // Store name to the id that store uses.
        private readonly Dictionary<string, string> idsByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                idsByStore[store] = id;
            }
        }

        internal string IdFor(string store)
        {
            string id;
            return store != null && idsByStore.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return idsByStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        /// <summary>
        /// Lists a product; its store-specific id is the one storeIDs gives for this platform's
        /// store, or else the id itself.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs == null ? null : storeIDs.IdFor(CurrentStore());
            products.RemoveAll(p => p.definition.id == id);
            products.Add(new Product(new ProductDefinition(id, storeId ?? id)));
            return this;
        }

        // The store of the platform the program runs on; none on a desktop player.
        private static string CurrentStore()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.OSXPlayer:
                    return AppleAppStore.Name;
                case RuntimePlatform.Android:
                    return GooglePlay.Name;
                default:
                    return null;
            }
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        internal ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }

        // Every product the builder lists can be bought (and is then declined).
        public bool availableToPurchase { get; private set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        /// <summary>
        /// The product with that general id, or null.
        /// </summary>
        public Product WithID(string id)
        {
            return products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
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
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Hands the listener, at once, a controller holding the builder's products (or reports
        /// that there are none).
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var controller = new StoreController(listener, new List<Product>(builder.products));
            listener.OnInitialized(controller, new ExtensionProvider());
        }
    }

    internal class StoreController : IStoreController
    {
        private readonly IStoreListener listener;
        private readonly List<Product> listed;

        public StoreController(IStoreListener listener, List<Product> listed)
        {
            this.listener = listener;
            this.listed = listed;
            products = new ProductCollection(listed);
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            if (product == null || !listed.Contains(product))
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (StoreStandIn.TakeApproval())
            {
                Debug.Log("Store stand-in: purchase of " + product.definition.id + " approved by a test");
                listener.ProcessPurchase(new PurchaseEventArgs(product));
                return;
            }
            Debug.Log("Store stand-in: no payment taken for " + product.definition.id);
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }

    internal class ExtensionProvider : IExtensionProvider, IAppleExtensions
    {
        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        // Nothing was ever paid here, so there is nothing to restore; the request itself succeeds.
        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("Store stand-in: no purchases to restore");
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}
