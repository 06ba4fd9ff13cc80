/*
 * Swaps the base manager's purchase backend for PurchasingConfiguration while keeping its video
 * cooldown. Awake runs only Init, and the enable hooks subscribe to the configuration's completion
 * event instead of the base one. A completed transaction is matched to the serialized packs by
 * product ID rather than to curPack.
 */
#region sing library
using UnityEngine;
using WelbeVel.Purchasing.Impl;
using WelbeVel.Purchasing.Api;
#endregion

public class UnityIAPUnibillManager : UnibillManager
{
    #region Native
    #region Awake
    protected override void Awake()
    {
        Init();
    }
    #endregion
    #region OnDiable
    protected override void OnDisable()
    {
        PurchasingConfiguration.Instance.OnPurchaseCompletedEvent -= OnPurchased;
    }
    #endregion
    #region OnEnable
    protected override void OnEnable()
    {
        PurchasingConfiguration.Instance.OnPurchaseCompletedEvent += OnPurchased;
    }
    #endregion
    #endregion
    #region BuyPack
    public override void BuyPack(UnibillPack pack)
    {
        // A null pack is ignored and leaves curPack as it was.
        if (pack == null) return;

        curPack = pack;
        if (!TestMode)
        {
            PurchasingConfiguration.Instance.BuyProduct(pack.ID);
        }
        else
        {
            curPack.CompletePurchase();
        }
    }
    #endregion
    #region OnPurchased
    void OnPurchased(Transaction transaction)
    {
        if (transaction == null) return;

        // The first pack whose non-empty ID equals the transaction's product ID is completed. With
        // no match nothing is granted, but the achievement is still counted.
        if (packs != null && packs.Length > 0)
        {
            for (int i = 0; i < packs.Length; i++)
            {
                UnibillPack pack = packs[i];
                string productId = transaction.ProductIdentifier;
                if (pack == null)
                    continue;
                string curProductId = pack.ID;
                if (!string.IsNullOrEmpty(productId) && !string.IsNullOrEmpty(curProductId) && productId.Equals(curProductId))
                {
                    pack.CompletePurchase();
                    break;
                }
            }
        }
        curPack = null;
        AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.BuyIAP, 1);
    }
    #endregion
}
