/*
 * Abstract base for converters between PurchaseProduct and a plugin's product object, with one
 * method for each direction.
 */
namespace WelbeVel.Purchasing.Api {
	public abstract class ProductConverterBase : IProductConverter {

		public abstract PurchaseProduct Convert(object objectToConvert);

		public abstract object Convert(PurchaseProduct objectToConvert);
	}
}
