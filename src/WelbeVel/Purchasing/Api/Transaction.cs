/*
 * Record of one purchase with its product id, transaction id and receipt, all set in the
 * constructor and read-only afterwards.
 */
namespace WelbeVel.Purchasing.Api {
	public class Transaction {


		public Transaction(string productIdentifier, string transactionIdentifier, string transactionReceipt) {
			ProductIdentifier = productIdentifier;
			TransactionIdentifier = transactionIdentifier;
			TransactionReceipt = transactionReceipt;
		}

		public string ProductIdentifier { get; private set;}
		public string TransactionIdentifier { get; private set;}
		public string TransactionReceipt { get; private set;}
	}
}
