/*
 * Holds a product's details together with purchase data such as receipt and transaction id. Every
 * property is read-only from outside and is set one at a time through its matching Set method. A
 * new instance has null strings and zero prices, which is what the null handler and the null
 * converter hand back.
 */
namespace WelbeVel.Purchasing.Api {
	public class PurchaseProduct {
		public PurchaseProduct() {
		}

		public string Name { get; private set; }
		public string Description { get; private set; }

		public PurchaseProductType PurchaseProductType { get; private set; }

		/// <summary>
		/// Prices are plain floats; the formatted price text is kept separately in
		/// LocalizedPriceString.
		/// </summary>
		public float Price { get; private set; }
		public float LocalizedPrice { get; private set; }

		public string LocalizedPriceString { get; private set; }

	    public string LocalizedTitle { get; private set; }
	    public string LocalizedDescription { get; private set; }

		public string CurrencyCode { get; private set; }
		public string CurrencySymbol { get; private set; }

		public string ProductId { get; private set; }
		public string Receipt { get; private set; }

	    public string TransactionIdentifier { get; private set; }

	    /// <summary>
	    /// None of the setters check their input; null or empty values are stored as given.
	    /// </summary>
	    public void SetName(string name) {
			Name = name;
		}

		public void SetDescription(string description) {
			Description = description;
		}
	        
		public void SetProductType(PurchaseProductType purchaseProductType) {
			PurchaseProductType = purchaseProductType;
		}

		public void SetPrice(float price) {
			Price = price;
		}

		public void SetLocalizedPrice(float localizedPrice) {
			LocalizedPrice = localizedPrice;
		}

		public void SetLocalizedPriceString(string localizedPriceString) {
			LocalizedPriceString = localizedPriceString;
		}

	    public void SetLocalizedTitle(string localizedTitle) {
	        LocalizedTitle = localizedTitle;
	    }

	    public void SetLocalizedDescription(string localizedDescription) {
	        LocalizedDescription = localizedDescription;
	    }

        public void SetCurrencyCode(string currencyCode) {
			CurrencyCode = currencyCode;
		}

		public void SetCurrencySymbol(string currencySymbol) {
			CurrencySymbol = currencySymbol;
		}

		public void SetProductId(string productId) {
			ProductId = productId;
		}

	    public void SetReceipt(string receipt) {
	        Receipt = receipt;
	    }

        public void SetTransactionIdentifier(string transactionIdentifier) {
	        TransactionIdentifier = transactionIdentifier;
	    }
	}
}
