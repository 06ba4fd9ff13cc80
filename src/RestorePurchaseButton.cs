/*
 * Forwards a restore-purchases request to the purchasing configuration singleton, and does nothing
 * when no instance exists.
 */
using UnityEngine;

using WelbeVel.Purchasing.Impl;

// ReSharper disable once CheckNamespace
public class RestorePurchaseButton : MonoBehaviour
{
    public void RestorePurchase()
    {
        if (PurchasingConfiguration.Instance == null)
        {
            return;
        }

        PurchasingConfiguration.Instance.RestorePurchases();
    }
}
