namespace WelbeVel.Purchasing.Api {
	/// <summary>
	/// Kind of product; the names match the store's ProductType, so either converts to the other
	/// by name.
	/// </summary>
	public enum PurchaseProductType {
		Consumable,
		NonConsumable,
		Subscription
	}
}
