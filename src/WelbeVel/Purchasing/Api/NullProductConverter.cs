/*
 * A PurchaseProduct comes back unchanged, and any plugin object becomes a new, empty
 * PurchaseProduct.
 */
namespace WelbeVel.Purchasing.Api {
	public class NullProductConverter : ProductConverterBase {

		public override object Convert(PurchaseProduct objectToConvert) {
			return objectToConvert;
		}

		public override PurchaseProduct Convert(object objectToConvert) {
			return new PurchaseProduct();
		}
	}
}
