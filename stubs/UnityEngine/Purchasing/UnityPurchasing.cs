// Stand-in for Unity IAP's store (UnityEngine.Purchasing; the store is not on this machine).
// Initialize lists the configured products on a later frame. The store answers unpaid: a
// purchase fails (UserCancelled) on a later frame, unless a test has called
// UnityPurchasing.ApproveNextPurchaseForTest(), which makes the next purchase go through
// ProcessPurchase with a receipt.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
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

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    /// <summary>The store module; it is also the Google Play configuration (no store here uses the key).</summary>
    public class StandardPurchasingModule : IGooglePlayConfiguration
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }

        public void SetPublicKey(string key) { }
    }

    public class ConfigurationBuilder
    {
        readonly StandardPurchasingModule module;

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        ConfigurationBuilder(StandardPurchasingModule module) { this.module = module; }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(module); }

        public T Configure<T>() { return (T)(object)module; }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static bool approveNext;
        static int transactions;

        static UnityPurchasing()
        {
            Engine.OnReset += () => { approveNext = false; };
        }

        /// <summary>Starts the store; on a later frame the listener gets the controller with
        /// every configured product at a plain price of $0.99.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var list = new List<Product>();
            foreach (ProductDefinition d in builder.products)
                list.Add(new Product(d, new ProductMetadata("$0.99", d.id, "", "USD", 0.99m)));
            var store = new Store(listener, new ProductCollection(list));
            Later.Do(() => listener.OnInitialized(store, store));
        }

        /// <summary>Test only: the next purchase is paid and goes to ProcessPurchase.</summary>
        public static void ApproveNextPurchaseForTest() { approveNext = true; }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            public ProductCollection products { get; private set; }

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                if (!approveNext)
                {
                    Debug.Log("Store: purchase of " + product.definition.id + " not paid");
                    Later.Do(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled));
                    return;
                }
                approveNext = false;
                Later.Do(() =>
                {
                    product.transactionID = "T" + (++transactions);
                    product.receipt = "receipt-" + product.definition.id + "-" + product.transactionID;
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }

            public T GetExtension<T>() { return (T)(object)this; }

            /// <summary>Nothing was ever paid, so there is nothing to restore; reports success.</summary>
            public void RestoreTransactions(Action<bool> callback) { Later.Do(() => callback(true)); }
        }
    }
}
