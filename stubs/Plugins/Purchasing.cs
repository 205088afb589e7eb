// Billing stand-in for the store plug-in (UnityEngine.Purchasing). Initialization always succeeds,
// but the store answers unpaid: every purchase fails, no product has a receipt, and it knows no
// prices. Only a test's own PurchaseEventArgs handed to ProcessPurchase can make a purchase succeed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        /// <summary>
        /// The module is ignored here; Unity's builder uses it to pick the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(id, type));
            return this;
        }
    }

    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString = string.Empty;
    }

    public class Product
    {
        public Product(string id, ProductType type) =>
            definition = new ProductDefinition { id = id, storeSpecificId = id, type = type };

        public ProductDefinition definition { get; }
        /// <summary>
        /// Always true in this stub; Unity reports whether the store offers the product.
        /// </summary>
        public bool availableToPurchase => true;
        /// <summary>
        /// Always false here, even for a bought non-consumable; in Unity a product the store holds
        /// a receipt for answers true.
        /// </summary>
        public bool hasReceipt => false;
        public ProductMetadata metadata { get; } = new ProductMetadata();
    }

    public class ProductCollection
    {
        readonly List<Product> _all;

        internal ProductCollection(List<Product> all) => _all = all;

        public Product WithID(string id) => _all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) => this.purchasedProduct = purchasedProduct;

        public Product purchasedProduct { get; }
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        PaymentDeclined,
        Unknown
    }

    public static class UnityPurchasing
    {
        // Answers on the next frame, as a store answers later.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(builder.products));
            Engine.Later(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener _listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                Console.WriteLine("store: purchase of " + product.definition.id + " asked; not paid");
                Engine.Later(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

            /// <summary>
            /// Hands back the store itself, so any T it does not implement throws
            /// InvalidCastException here; Unity looks the extension up among those the store
            /// provides.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            public void RestoreTransactions(Action<bool> callback)
            {
                Console.WriteLine("store: restore asked; nothing was bought");
                // Calls back at once, before RestoreTransactions returns; Unity calls back only
                // when the store has answered.
                callback(true);
            }
        }
    }
}
