/*
 * Wraps an IPurchasingHandler behind the IPurchasing interface. Calls are forwarded to the
 * handler, and the handler's six events are re-raised as this object's events. Subscriptions are
 * made in the constructor and removed in the finalizer. GetStoreProduct also converts the
 * handler's store object into a PurchaseProduct with the handler's converter.
 */
namespace WelbeVel.Purchasing
{
    using System;

    using WelbeVel.Purchasing.Api;

    public sealed class PurchasingManager : IPurchasing
    {
        /// <summary>
        /// Created once per manager and used only by GetStoreProduct.
        /// </summary>
        private readonly ConvertProductHandler convertProductHandler;

        private readonly IPurchasingHandler purchasingHandler;

        /// <summary>
        /// The handler must be non-null. Events are wired here, before any Initialize call, so
        /// early callbacks reach this object's subscribers.
        /// </summary>
        public PurchasingManager(IPurchasingHandler purchasingHandler)
        {
            this.purchasingHandler = purchasingHandler;
            this.convertProductHandler = new ConvertProductHandler();

            this.purchasingHandler.OnInitializedEvent += this.OnInitialized;
            this.purchasingHandler.OnInitializedFailedEvent += this.OnInitializedFailed;
            this.purchasingHandler.OnPurchaseCompletedEvent += this.OnPurchasedCompleted;
            this.purchasingHandler.OnPurchaseFailedEvent += this.OnPurchaseFailed;
            this.purchasingHandler.OnPurchaseRestoredEvent += this.OnPurchaseRestored;
            this.purchasingHandler.OnPurchaseRefundedEvent += this.OnPurchaseRefunded;
        }

        public event Action OnInitializedEvent;

        public event Action<string> OnInitializedFailedEvent;

        public event Action<Transaction> OnPurchaseCompletedEvent;

        public event Action<string, string, string> OnPurchaseFailedEvent;

        public event Action<bool> OnPurchaseRestoredEvent;

        public event Action<string> OnPurchaseRefundedEvent;

        ~PurchasingManager()
        {
            this.purchasingHandler.OnInitializedEvent -= this.OnInitialized;
            this.purchasingHandler.OnInitializedFailedEvent -= this.OnInitializedFailed;
            this.purchasingHandler.OnPurchaseCompletedEvent -= this.OnPurchasedCompleted;
            this.purchasingHandler.OnPurchaseFailedEvent -= this.OnPurchaseFailed;
            this.purchasingHandler.OnPurchaseRestoredEvent -= this.OnPurchaseRestored;
            this.purchasingHandler.OnPurchaseRefundedEvent -= this.OnPurchaseRefunded;
        }

        public void BuyProduct(string productId)
        {
            this.purchasingHandler.BuyProduct(productId);
        }

        public PurchaseProduct GetStoreProduct(string productId)
        {
            // result can be null when the handler is not initialized or the id is unknown, and
            // with UnityIapHandler the converter is null before initialization. Both are passed on
            // as they are.
            object result = this.purchasingHandler.GetStoreProduct(productId);
            IProductConverter converter = this.purchasingHandler.GetProductConverter();

            return this.convertProductHandler.ConvertFromPluginProductToProduct(converter, result);
        }

        public void Initialize(params object[] parameterObjects)
        {
            // Passing the object[] itself matches the params parameter in normal form, so it is
            // not wrapped in another array and the handler sees the same elements, for example
            // [products, publicKey].
            this.purchasingHandler.Initialize(parameterObjects);
        }

        public bool IsInitialized()
        {
            return this.purchasingHandler.IsInitialized();
        }

        public bool IsProductPurchased(string productId)
        {
            return this.purchasingHandler.IsProductPurchased(productId);
        }

        public void RestorePurchases()
        {
            this.purchasingHandler.RestorePurchases();
        }

        /// <summary>
        /// Each relay uses a null-conditional invoke, so an event with no subscribers is dropped.
        /// </summary>
        private void OnInitialized()
        {
            this.OnInitializedEvent?.Invoke();
        }

        private void OnInitializedFailed(string reason)
        {
            this.OnInitializedFailedEvent?.Invoke(reason);
        }

        private void OnPurchasedCompleted(Transaction transaction)
        {
            this.OnPurchaseCompletedEvent?.Invoke(transaction);
        }

        private void OnPurchaseFailed(string productIdentifier, string message, string reason)
        {
            this.OnPurchaseFailedEvent?.Invoke(productIdentifier, message, reason);
        }

        private void OnPurchaseRestored(bool successFullyRestored)
        {
            this.OnPurchaseRestoredEvent?.Invoke(successFullyRestored);
        }

        private void OnPurchaseRefunded(string productIdentifier)
        {
            this.OnPurchaseRefundedEvent?.Invoke(productIdentifier);
        }
    }
}
