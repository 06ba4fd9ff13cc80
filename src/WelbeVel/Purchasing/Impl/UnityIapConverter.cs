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
            var productId = objectToConvert.ProductId;
            return this.storeController.products.WithID(productId);
        }

        public override PurchaseProduct Convert(object objectToConvert)
        {
            var productConversion = objectToConvert as Product;
            var productDefinition = productConversion.definition;
            var productMetadata = productConversion.metadata;
            var productReceipt = productConversion.receipt;
            var productTransactionId = productConversion.transactionID;

            var obj = new PurchaseProduct();
            obj.SetProductId(productDefinition.id);
            obj.SetProductType((PurchaseProductType)System.Enum.Parse(typeof(PurchaseProductType), productDefinition.type.ToString()));
            obj.SetCurrencyCode(productMetadata.isoCurrencyCode);
            var currencySymbol = string.Empty;
            obj.SetCurrencySymbol(currencySymbol);
            obj.SetLocalizedTitle(productMetadata.localizedTitle);
            obj.SetLocalizedDescription(productMetadata.localizedDescription);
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
