// Stand-in for Unity IAP's product types (UnityEngine.Purchasing; the store is not on this machine).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

//REVIEW12         public ProductDefinition(string id, ProductType type)
//REVIEW12         {
//REVIEW12             this.id = id;
//REVIEW12             this.type = type;
//REVIEW12         }
    }

    /// <summary>The store's listing of a product: price and texts.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

//REVIEW28         public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
//REVIEW28         {
//REVIEW28             localizedPriceString = priceString;
//REVIEW28             localizedTitle = title;
//REVIEW28             localizedDescription = description;
//REVIEW28             isoCurrencyCode = currencyCode;
//REVIEW28             localizedPrice = price;
//REVIEW28         }
    }

    /// <summary>A product on sale; receipt and transactionID stay null until it is bought.</summary>
    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

//REVIEW47         internal Product(ProductDefinition definition, ProductMetadata metadata)
//REVIEW47         {
//REVIEW47             this.definition = definition;
//REVIEW47             this.metadata = metadata;
//REVIEW47             availableToPurchase = true;
//REVIEW47         }
    }

    public class ProductCollection
    {
        readonly List<Product> all = new List<Product>();

        internal ProductCollection(IEnumerable<Product> products) { all.AddRange(products); }

        /// <summary>The product with that id, or null.</summary>
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
}
