/*
 * Moves products between the shared PurchaseProduct form and a plugin's own object, and leaves the
 * mapping in each direction to the given converter.
 */
namespace WelbeVel.Purchasing.Api {
	public class ConvertProductHandler {

		public object ConvertFromProductToPluginProduct(IProductConverter productConverter, PurchaseProduct purchaseProduct) {
			return productConverter.Convert(purchaseProduct);
		}

		public PurchaseProduct ConvertFromPluginProductToProduct(IProductConverter productConverter, object pluginProduct) {
			return productConverter.Convert(pluginProduct);
		}
	}
}
