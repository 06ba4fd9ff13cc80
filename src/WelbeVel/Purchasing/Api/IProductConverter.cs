namespace WelbeVel.Purchasing.Api {
	/// <summary>
	/// Maps between PurchaseProduct and a store's own product object.
	/// </summary>
	public interface IProductConverter {

		PurchaseProduct Convert(object objectToConvert);

		object Convert(PurchaseProduct objectToConvert);
	}
}
