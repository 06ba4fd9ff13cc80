/*
 * Starts the purchase of the "noads" product through the shared purchasing configuration, and does
 * nothing when none exists.
 */
using UnityEngine;
using WelbeVel.Purchasing.Impl;
using WelbeVel.Purchasing.Api;

public class NoAdsButton : MonoBehaviour {


    public void BuyNoAds()
    {
        if(PurchasingConfiguration.Instance == null)
        {
            return;
        }

        string productId = "noads";
        PurchasingConfiguration.Instance.BuyProduct(productId);
    }
}
