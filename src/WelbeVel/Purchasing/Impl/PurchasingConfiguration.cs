/*
 * A persistent MonoBehaviour singleton that builds a product catalog from the serialized
 * productInfos and hands it, together with the Google Play public key, to an Api.IPurchasing
 * manager. It then re-raises that manager's purchase events to its own subscribers. Awake keeps
 * the first instance across scene loads and destroys later ones, and Start builds the catalog.
 * purchasingManager is not assigned in this class, so Initialize does nothing unless a subclass
 * sets it before Start, and BuyProduct and RestorePurchases require it to be set.
 */
namespace WelbeVel.Purchasing.Impl
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    public class PurchasingConfiguration : MonoBehaviour
    {
        public const string NoAdsId = "noads";

        private const string NoAdPurchsedKey = "noads_savekey";

        public static PurchasingConfiguration Instance { get; private set; }

        public static bool NoAdsPurchased
        {
            // Stored in PlayerPrefs as 1 or 0; any non-zero value reads as true, and a missing key
            // reads as false.
            get => PlayerPrefs.GetInt(NoAdPurchsedKey, 0) != 0;
            set => PlayerPrefs.SetInt(NoAdPurchsedKey, value ? 1 : 0);
        }

        [SerializeField]
        private string googlePlayPublicKey;

        [SerializeField]
        protected ProductInfo[] productInfos;

        protected Api.IPurchasing purchasingManager;

        /// <summary>
        /// Maps each product identifier to the ToString name of its Api.PurchaseProductType.
        /// UnityIapHandler parses that name back into a Unity ProductType, so the names must match.
        /// </summary>
        private Dictionary<string, string> products;

        public void BuyProduct(string productIdentifier)
        {
            this.purchasingManager.BuyProduct(productIdentifier);
        }

        public void RestorePurchases()
        {
            this.purchasingManager.RestorePurchases();
        }

        protected virtual void Awake()
        {
            // A duplicate still gets its products list, as its Start may run before it is gone.
            this.products = new Dictionary<string, string>();
            // Only the first instance registers itself and survives scene loads.
            if (Instance != null)
            {
                Destroy(this.gameObject);
                return;
            }

            DontDestroyOnLoad(this);
            Instance = this;
            
        }
        
        protected virtual void Start()
        {
            this.Initialize();
        }

        protected virtual void PollSuccesfullyPurchases(Api.Transaction transaction)
        {
        }

        [Serializable]
        public class ProductInfo
        {
            public string ProductIdentifier;

            public Api.PurchaseProductType ProductType;
        }

        protected void AddProduct(string product, Api.PurchaseProductType productType)
        {
            // Dictionary.Add throws on a duplicate key, so each ProductIdentifier in productInfos
            // must be unique or Start fails.
            this.products.Add(product, productType.ToString());
        }

        private void Initialize()
        {
            if (this.productInfos != null && this.productInfos.Length > 0)
            {
                for (int i = 0, size = this.productInfos.Length; i < size; i++)
                {
                    ProductInfo info = this.productInfos[i];
                    // Entries with a null or empty identifier are logged and skipped.
                    if (string.IsNullOrEmpty(info.ProductIdentifier))
                    {
                        Debug.Log($"{this} info - is null or empty");
                    }
                    else
                    {
                        this.AddProduct(info.ProductIdentifier, info.ProductType);
                    }
                }
            }
            
            // Called even when nothing was configured, in which case the dictionary is empty.
            this.Initialize(this.products);
        }

        protected virtual void Initialize(IDictionary<string, string> products)
        {
            if (this.purchasingManager == null)
            {
                return;
            }

            // The two arguments travel as a params array, with the dictionary at index 0 and the
            // key at index 1, which is the layout UnityIapHandler.Initialize reads.
            this.purchasingManager.Initialize(products, this.googlePlayPublicKey);
            this.purchasingManager.OnPurchaseCompletedEvent += this.OnPurchaseCompleted;
            this.purchasingManager.OnPurchaseRefundedEvent += this.OnPurchaseRefunded;
            this.purchasingManager.OnPurchaseRestoredEvent += this.OnPurchaseRestored;
            this.purchasingManager.OnPurchaseFailedEvent += this.OnPurchaseFailed;
        }

        private void OnDestroy()
        {
            // Detaches the same four handlers so the manager no longer calls into a destroyed
            // component.
            if (purchasingManager == null)
            {
                return;
            }

            this.purchasingManager.OnPurchaseCompletedEvent -= this.OnPurchaseCompleted;
            this.purchasingManager.OnPurchaseRefundedEvent -= this.OnPurchaseRefunded;
            this.purchasingManager.OnPurchaseRestoredEvent -= this.OnPurchaseRestored;
            this.purchasingManager.OnPurchaseFailedEvent -= this.OnPurchaseFailed;
        }

        protected virtual void OnPurchaseCompleted(Api.Transaction transaction)
        {
            // A null transaction or an empty identifier throws instead of reaching subscribers;
            // restore and failure events pass through unchecked.
            if (transaction == null)
            {
                throw new ArgumentNullException(nameof(transaction));
            }

            if (this.OnPurchaseCompletedEvent != null)
            {
                this.OnPurchaseCompletedEvent(transaction);
            }
        }

        protected virtual void OnPurchaseRefunded(string productIdentifier)
        {
            if (string.IsNullOrEmpty(productIdentifier))
            {
                throw new ArgumentNullException(nameof(productIdentifier));
            }

            if (this.OnPurchaseRefundedEvent != null)
            {
                this.OnPurchaseRefundedEvent(productIdentifier);
            }
        }

        protected virtual void OnPurchaseRestored(bool isSucces)
        {
            if (this.OnPurchaseRestoredEvent != null)
            {
                this.OnPurchaseRestoredEvent(isSucces);
            }
        }

        protected virtual void OnPurchaseFailed(string productIdentifier, string message, string error)
        {
            if (this.OnPurchaseFailedEvent != null)
            {
                this.OnPurchaseFailedEvent(productIdentifier, message, error);
            }
        }

        public event Action<Api.Transaction> OnPurchaseCompletedEvent;

        public event Action<string, string, string> OnPurchaseFailedEvent;

        public event Action<string> OnPurchaseRefundedEvent;

        public event Action<bool> OnPurchaseRestoredEvent;
    }
}
