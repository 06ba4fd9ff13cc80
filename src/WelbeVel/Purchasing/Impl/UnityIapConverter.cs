/*
 * Adapts between the Api PurchaseProduct model and Unity IAP's Product through the store
 * controller's product collection. One direction looks up the Unity Product by id. The other
 * copies a Unity Product's definition, metadata, receipt and transaction id into a new
 * PurchaseProduct.
 */
namespace WelbeVel.Purchasing.Impl
{
    using WelbeVel.Purchasing.Api;

    using UnityEngine.Purchasing;

    public class UnityIapConverter : ProductConverterBase
    {
        private readonly IStoreController storeController;

        public UnityIapConverter(IStoreController storeController)
        {
            this.storeController = storeController;
        }

        public override object Convert(PurchaseProduct objectToConvert)
        {
            return this.storeController.products.WithID(objectToConvert.ProductId);
        }

        public override PurchaseProduct Convert(object objectToConvert)
        {
            // Precondition: the argument must be a non-null Unity Product, because its members are
            // read without a check.
            var product = objectToConvert as Product;
            var productDefinition = product.definition;
            var productMetadata = product.metadata;
            var productReceipt = product.receipt;
            var productTransactionId = product.transactionID;

            var obj = new PurchaseProduct();
            obj.SetProductId(productDefinition.id);
            // The type is matched by enum name, so PurchaseProductType needs a member named like
            // each Unity ProductType value, or Enum.Parse throws.
            obj.SetProductType((PurchaseProductType)System.Enum.Parse(typeof(PurchaseProductType), productDefinition.type.ToString()));
            obj.SetCurrencyCode(productMetadata.isoCurrencyCode);
            obj.SetCurrencySymbol(string.Empty);
            obj.SetLocalizedTitle(productMetadata.localizedTitle);
            obj.SetLocalizedDescription(productMetadata.localizedDescription);
            // localizedPrice is narrowed to float and fills both the localized and the plain
            // price, while the symbol, description and name are left empty.
            obj.SetLocalizedPrice((float)productMetadata.localizedPrice);
            obj.SetLocalizedPriceString(productMetadata.localizedPriceString);
            obj.SetDescription(string.Empty);
            obj.SetName(string.Empty);
            obj.SetPrice((float)productMetadata.localizedPrice);
            obj.SetReceipt(productReceipt);
            obj.SetTransactionIdentifier(productTransactionId);
            return obj;
        }
    }
}
