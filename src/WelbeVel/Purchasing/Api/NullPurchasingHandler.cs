/*
 * A purchasing handler that does nothing: buying, restoring and initializing have no effect, it
 * always reports itself not initialized and no product as purchased, and this class never raises
 * its events. Store lookups return an empty PurchaseProduct. PurchasingHandlerFactory creates it
 * when no other handler matches.
 */
using WelbeVel.Purchasing.Api;
using System;

namespace WelbeVel.Purchasing.Api {

	public class NullPurchasingHandler : IPurchasingHandler {

		private readonly IProductConverter productConverter;

		#pragma warning disable 67
	    public event Action OnInitializedEvent;
	    public event Action<string> OnInitializedFailedEvent;
		public event Action<Transaction> OnPurchaseCompletedEvent;
		public event Action<string, string, string> OnPurchaseFailedEvent;
		public event Action<bool> OnPurchaseRestoredEvent;
		public event Action<string> OnPurchaseRefundedEvent;
		#pragma warning restore 67

		public NullPurchasingHandler() {
			// Pairs it with NullProductConverter, so callers still get a converter they can use.
			productConverter = new NullProductConverter();
		}

		public void BuyProduct(string productId) {
		}
			
		public object GetStoreProduct (string productId) {
			return new PurchaseProduct();
	    }

		public IProductConverter GetProductConverter() {
			return productConverter;
		}

		public bool IsInitialized() {
		    return false;
		}

	    public bool IsProductPurchased(string productId) {
	        return false;
	    }

        public void RestorePurchases() {
		}

		public void Initialize(params object[]  parameterObjects) {
		}
	}
}
