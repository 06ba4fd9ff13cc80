using System.Collections.Generic;
using WelbeVel.Purchasing.Api;
using WelbeVel.Purchasing.Impl;

/// <summary>
/// Purchasing setup for this game; the overrides add nothing beyond the base class behaviour.
/// </summary>
public class BusSimulatorPurchasingConfiguration : PurchasingConfiguration
{
	/// <summary>
	/// Initializes a new instance of the <see cref="BusSimulatorPurchasingConfiguration"/> class.
	/// </summary>
	public BusSimulatorPurchasingConfiguration()
	{
	}
	protected override void Initialize(IDictionary<string, string> products)
	{
		// The manager must exist before base.Initialize runs, which comes after this line.
		purchasingManager = new global::WelbeVel.Purchasing.PurchasingManager(new UnityIapHandler());

		base.Initialize (products);
	}

	/// <summary>
	/// Called when OnPurchaseCompleted has been called.
	/// </summary>
	/// <param name="transaction">Transaction.</param>
	protected override void OnPurchaseCompleted(WelbeVel.Purchasing.Api.Transaction transaction)
	{
		base.OnPurchaseCompleted(transaction);
	}

	/// <summary>
	/// Called when OnPurchaseFailed has been called.
	/// </summary>
	/// <param name="productIdentifier">Product identifier.</param>
	/// <param name="message">Message.</param>
	/// <param name="error">Error.</param>
	protected override void OnPurchaseFailed(string productIdentifier, string message, string error)
	{
		base.OnPurchaseFailed(productIdentifier, message, error);
	}

	/// <summary>
	/// Called when OnPurchaseRefunded has been called.
	/// </summary>
	/// <param name="productIdentifier">Product identifier.</param>
	protected override void OnPurchaseRefunded(string productIdentifier)
	{
		base.OnPurchaseRefunded(productIdentifier);
	}

	/// <summary>
	/// Called when OnPurchaseRestored has been called.
	/// </summary>
	/// <param name="isSucces">If set to <c>true</c> is succes.</param>
	protected override void OnPurchaseRestored(bool isSucces)
	{
		base.OnPurchaseRestored(isSucces);
	}

	/// <summary>
	/// Retrieve the type of the product you buy. 
	/// Tell the purchasemanager that you need your item(s).
	/// </summary>
	/// <param name="transaction">Transaction.</param>
	protected override void PollSuccesfullyPurchases(Transaction transaction)
	{	

		base.PollSuccesfullyPurchases(transaction);
	}
}
