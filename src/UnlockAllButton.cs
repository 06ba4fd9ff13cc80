/*
 * Exposes BuyUnlockAll, which checks for the purchasing configuration singleton and then returns.
 */
using UnityEngine;

using WelbeVel.Purchasing.Impl;

public class UnlockAllButton : MonoBehaviour
{
    public void BuyUnlockAll()
    {
        if (PurchasingConfiguration.Instance == null)
        {
            return;
        }
    }
}
