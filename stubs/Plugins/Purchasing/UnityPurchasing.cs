// Stands in for Unity IAP (UnityEngine.Purchasing and UnityEngine.Purchasing.Extension).
// This is a billing stand-in that answers unpaid: there is no store behind it. Initialization succeeds with the
// configured products (no prices, no receipts); every purchase ends in the listener's failure callback
// (PurchasingUnavailable); a restore finds nothing. Nothing ever reports a purchase as made.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }

    public interface IStoreExtension
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled,
        PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum StoreSpecificPurchaseErrorCode { Unknown }

    public class ProductDefinition
    {
        public string id { get; }

        public ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    /// <summary>No store is asked, so there is no price: 0 and an empty string.</summary>
    public class ProductMetadata
    {
        public decimal localizedPrice { get; }
        public string localizedPriceString { get; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>Nothing is ever bought through this stand-in.</summary>
        public bool hasReceipt => false;

        public Product(ProductDefinition definition)
        {
            this.definition = definition;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        public ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    /// <summary>Nothing is ever bought, so no product comes with it.</summary>
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
    }

    public class PurchaseFailureDescription
    {
        public PurchaseFailureReason reason { get; }

        public PurchaseFailureDescription(PurchaseFailureReason reason)
        {
            this.reason = reason;
        }
    }

    /// <summary>A product's ID per store name; filled by collection initializers { id, new[] { "Store" } }.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                idByStore[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => idByStore.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error, string message);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IDetailedStoreListener : IStoreListener
    {
        void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool, string> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface ITransactionHistoryExtensions : IStoreExtension
    {
        StoreSpecificPurchaseErrorCode GetLastStoreSpecificPurchaseErrorCode();
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored and no store is picked in this stub, unlike Unity IAP, where the
        /// purchasing module chooses the platform's store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type and per-store IDs are dropped, so each definition here holds only its
        /// id, while Unity IAP keeps both in the ProductDefinition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            if (products.Find(p => p.id == id) == null)
            {
                products.Add(new ProductDefinition(id));
            }
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable, "No products were configured.");
                return;
            }
            // The listener is called before Initialize returns in this stub, unlike Unity IAP,
            // which answers later once the store has replied.
            var store = new UnpaidStore(listener, builder.products.ConvertAll(d => new Product(d)).ToArray());
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store behind the stand-in: it takes no payment, so every purchase fails.</summary>
    internal class UnpaidStore : IStoreController, IExtensionProvider, IAppleExtensions, ITransactionHistoryExtensions
    {
        private readonly IStoreListener listener;

        public ProductCollection products { get; }

        public UnpaidStore(IStoreListener listener, Product[] all)
        {
            this.listener = listener;
            products = new ProductCollection(all);
        }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            PurchaseFailureReason reason = product != null ? PurchaseFailureReason.PurchasingUnavailable : PurchaseFailureReason.ProductUnavailable;
            product ??= new Product(new ProductDefinition(productId));
            if (listener is IDetailedStoreListener detailed)
            {
                detailed.OnPurchaseFailed(product, new PurchaseFailureDescription(reason));
            }
            else
            {
                listener.OnPurchaseFailed(product, reason);
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default;
        }

        /// <summary>The restore runs and finds no transactions.</summary>
        public void RestoreTransactions(Action<bool, string> callback)
        {
            callback?.Invoke(true, null);
        }

        /// <summary>Nothing is ever deferred, so the listener is never called.</summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
        }

        public StoreSpecificPurchaseErrorCode GetLastStoreSpecificPurchaseErrorCode()
        {
            // Always Unknown here, as no store stands behind it, while Unity IAP reports the code
            // the store last gave.
            return StoreSpecificPurchaseErrorCode.Unknown;
        }
    }
}
