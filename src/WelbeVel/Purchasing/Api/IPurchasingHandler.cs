/*
 * Results come only through the events, since BuyProduct, Initialize and RestorePurchases return
 * nothing; IsInitialized and IsProductPurchased are direct queries, and GetStoreProduct gives the
 * store's own object, which the IProductConverter from GetProductConverter maps to
 * PurchaseProduct.
 */
using System;

namespace WelbeVel.Purchasing.Api {
	/// <summary>
	/// One store behind PurchasingManager: buys, restores and reports purchases through its events.
	/// </summary>
	public interface IPurchasingHandler {

		event Action OnInitializedEvent;
		event Action<string> OnInitializedFailedEvent;
		event Action<Transaction> OnPurchaseCompletedEvent;
		event Action<string, string, string> OnPurchaseFailedEvent;
		event Action<bool> OnPurchaseRestoredEvent;
		event Action<string> OnPurchaseRefundedEvent;

		void BuyProduct(string productId);

		object GetStoreProduct(string productId);

		IProductConverter GetProductConverter();

		void Initialize(params object[] parameterObjects);

		bool IsInitialized();

		bool IsProductPurchased(string productId);

		void RestorePurchases();
	}
}
