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

    /// <summary>The store module; it holds the Google Play configuration.</summary>
    public class StandardPurchasingModule : IGooglePlayConfiguration
    {
        public string PublicKey { get; private set; }

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }

        public void SetPublicKey(string key) { PublicKey = key; }
    }

    public class ConfigurationBuilder
    {
        readonly StandardPurchasingModule module;

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        ConfigurationBuilder(StandardPurchasingModule module) { this.module = module; }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(module); }

        public T Configure<T>() { return (T)(object)module; }

//REVIEW61         public ConfigurationBuilder AddProduct(string id, ProductType type)
//REVIEW61         {
//REVIEW61             products.Add(new ProductDefinition(id, type));
//REVIEW61             return this;
//REVIEW61         }
    }

    public static class UnityPurchasing
    {
        static bool approveNext;
        static int transactions;

        static UnityPurchasing()
        {
            Engine.OnReset += () => { approveNext = false; StoreRunner.Clear(); };
        }

        /// <summary>Starts the store; on a later frame the listener gets the controller with
        /// every configured product at a plain price of $0.99.</summary>
//REVIEW80         public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
//REVIEW80         {
//REVIEW80             var list = new List<Product>();
//REVIEW80             foreach (ProductDefinition d in builder.products)
//REVIEW80                 list.Add(new Product(d, new ProductMetadata("$0.99", d.id, "", "USD", 0.99m)));
//REVIEW80             var store = new Store(listener, new ProductCollection(list));
//REVIEW80             StoreRunner.Later(() => listener.OnInitialized(store, store));
//REVIEW80         }

        /// <summary>Test only: the next purchase is paid and goes to ProcessPurchase.</summary>
        public static void ApproveNextPurchaseForTest() { approveNext = true; }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            public ProductCollection products { get; private set; }

//REVIEW98             public Store(IStoreListener listener, ProductCollection products)
//REVIEW98             {
//REVIEW98                 this.listener = listener;
//REVIEW98                 this.products = products;
//REVIEW98             }

            public void InitiatePurchase(Product product)
            {
                if (!approveNext)
                {
                    Debug.Log("Store: purchase of " + product.definition.id + " not paid");
                    StoreRunner.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled));
                    return;
                }
                approveNext = false;
                StoreRunner.Later(() =>
                {
                    product.transactionID = "T" + (++transactions);
                    product.receipt = "receipt-" + product.definition.id + "-" + product.transactionID;
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }

            public T GetExtension<T>() { return (T)(object)this; }

            /// <summary>Nothing was ever paid, so there is nothing to restore; reports success.</summary>
            public void RestoreTransactions(Action<bool> callback) { StoreRunner.Later(() => callback(true)); }
        }
    }

    /// <summary>Hidden component that runs the store's answers on a later frame.</summary>
    internal class StoreRunner : MonoBehaviour
    {
        static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
        static StoreRunner runner;

//REVIEW134         internal static void Later(Action action)
//REVIEW134         {
//REVIEW134             if (runner == null) runner = new GameObject("[Store]").AddComponent<StoreRunner>();
//REVIEW134             pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
//REVIEW134         }

        internal static void Clear() { pending.Clear(); runner = null; }

        void Update()
        {
            var due = pending.FindAll(p => p.Key < Time.frameCount);
            pending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var p in due) p.Value();
        }
    }
}
