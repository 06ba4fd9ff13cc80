using System;

namespace WelbeVel.Purchasing.Api {
	/// <summary>
	/// What the game's purchasing configuration needs from a purchasing manager.
	/// </summary>
	public interface IPurchasing {

		event Action<Transaction> OnPurchaseCompletedEvent;
		event Action<string, string, string> OnPurchaseFailedEvent;
		event Action<bool> OnPurchaseRestoredEvent;
		event Action<string> OnPurchaseRefundedEvent;

		void BuyProduct(string productId);

		void Initialize(params object[] parameterObjects);

		void RestorePurchases();
	}
}
