/*
 * Implements the store side of purchasing on Unity IAP. It is the IStoreListener that
 * UnityPurchasing calls back, and it turns those callbacks into plain events. Initialize builds
 * the product configuration and starts UnityPurchasing, and OnInitialized then stores the
 * controller and extension provider that IsInitialized checks and that lookups and purchases need.
 * Purchases start with BuyProduct and are reported through ProcessPurchase or OnPurchaseFailed.
 * Restoring uses the Apple extension and runs only on iOS and macOS players.
 */
namespace WelbeVel.Purchasing.Impl
{
    using System;
    using System.Collections.Generic;

    using WelbeVel.Purchasing.Api;

    using UnityEngine;
    using UnityEngine.Purchasing;

    public class UnityIapHandler : IStoreListener, IPurchasingHandler
    {
        private IStoreController storeController;

        private IExtensionProvider storeExtensionProvider;

        private IProductConverter productConverter;

        /// <summary>
        ///     Initialization succeeded
        /// </summary>
        public event Action OnInitializedEvent;

        public event Action<string> OnInitializedFailedEvent;

        /// <summary>
        ///     Purchasing has succeeded
        /// </summary>
        public event Action<Transaction> OnPurchaseCompletedEvent;

        /// <summary>
        ///     Purchasing failed
        /// </summary>
        public event Action<string, string, string> OnPurchaseFailedEvent;

        /// <summary>
        ///     Restoring the purchases..
        /// </summary>
        public event Action<bool> OnPurchaseRestoredEvent;

        /// <summary>
        ///     Purchase got refunded
        /// </summary>
        public event Action<string> OnPurchaseRefundedEvent;

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // The failure reason is passed on as its enum name.
            this.OnInitializedFailedEvent?.Invoke(error.ToString());
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var product = e.purchasedProduct;
            if (product == null)
            {
                throw new NullReferenceException(nameof(product));
            }

            string productIdentifier = product.definition.id;
            string transactionId = product.transactionID;
            string receipt = product.receipt;
            // Only the product id, transaction id and receipt are forwarded.
            var purchasedTransaction = new Transaction(productIdentifier, transactionId, receipt);
            this.OnPurchaseCompletedEvent?.Invoke(purchasedTransaction);
            // Returns Complete right after subscribers have run, so the transaction is finished
            // here and no pending state is kept.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            if (product == null)
            {
                throw new ArgumentNullException(nameof(product));
            }
            
            
            string productId = product.definition.id;
            var reasonString = reason.ToString();
            // The reason name fills both the message and the error argument.
            this.OnPurchaseFailedEvent?.Invoke(productId, reasonString, reasonString);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.storeController = controller;
            this.storeExtensionProvider = extensions;
            // The converter exists only after initialization succeeds; GetProductConverter returns
            // null before that.
            this.productConverter = new UnityIapConverter(this.storeController);
            this.OnInitializedEvent?.Invoke();
        }

        public void BuyProduct(string productId)
        {
            if (productId == null)
            {
                throw new ArgumentNullException(nameof(productId));
            }

            // Before initialization, or for an unknown or unavailable product, the request is
            // dropped without any failure event.
            if (!this.IsInitialized())
            {
                return;
            }

            var product = this.GetStoreProduct(productId) as Product;
            if (product != null && product.availableToPurchase)
            {
                this.storeController.InitiatePurchase(product);
            }
        }

        public object GetStoreProduct(string productId)
        {
            if (productId == null)
            {
                throw new ArgumentNullException(nameof(productId));
            }

            return this.IsInitialized() ? this.storeController.products.WithID(productId) : null;
        }

        public IProductConverter GetProductConverter()
        {
            return this.productConverter;
        }

        public void Initialize(params object[] parameterObjects)
        {
            // Once initialized, further calls do nothing.
            if (this.IsInitialized())
            {
                return;
            }

            var configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            
            
            // Index 0 must be the id-to-type-name dictionary and index 1 the public key, so a
            // one-element array throws here. Values of the wrong type become null and are skipped,
            // and each type name is parsed by name into ProductType, for example "Consumable".
            if (parameterObjects.Length > 0)
            {
                var products = parameterObjects[0] as IDictionary<string, string>;
                string publicKey = parameterObjects[1] as string;
                if (!string.IsNullOrEmpty(publicKey))
                {
                    configurationBuilder
                             .Configure<IGooglePlayConfiguration>()
                             .SetPublicKey(publicKey);
                }

                if (products != null)
                {
                    foreach (KeyValuePair<string, string> p in products)
                    {
                        configurationBuilder.AddProduct(p.Key, (ProductType)Enum.Parse(typeof(ProductType), p.Value));
                    }
                }
            }

            UnityPurchasing.Initialize(this, configurationBuilder);
        }

        public bool IsInitialized()
        {
            // True only after OnInitialized has stored both objects.
            return this.storeController != null && this.storeExtensionProvider != null;
        }

        public bool IsProductPurchased(string productId)
        {
            if (productId == null)
            {
                throw new ArgumentNullException(nameof(productId));
            }

            var product = GetStoreProduct(productId) as Product;
            // A product counts as purchased when it has a receipt; an unknown id or an
            // uninitialized store gives false.
            return product != null && product.receipt != null;
        }

        public void RestorePurchases()
        {
            if (!this.IsInitialized())
            {
                return;
            }

            // On other platforms this returns without raising OnPurchaseRestoredEvent, so
            // listeners get no result there.
            if (Application.platform != RuntimePlatform.IPhonePlayer
                && Application.platform != RuntimePlatform.OSXPlayer)
            {
                return;
            }

            var apple = this.storeExtensionProvider.GetExtension<IAppleExtensions>();
            // Unity IAP reports the outcome later through TransactionsRestored.
            apple.RestoreTransactions(this.TransactionsRestored);
        }

        private void TransactionsRestored(bool result)
        {
            this.OnPurchaseRestoredEvent?.Invoke(result);
        }
    }
}
