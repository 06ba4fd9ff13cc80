/*
 * Describes one store pack and applies what it grants. InitiatePurchase hands the pack to the
 * manager. CompletePurchase runs from the purchase event, or directly in test mode; it grants
 * currency, ad removal and an optional truck, saves, then refreshes the active menu items so owned
 * packs update.
 */
using UnityEngine;

public class UnibillPack : MonoBehaviour
{
    #region variables
    public string ID;

    public float Price;

    public int Reward;

    /// <summary>
    /// -1 means the pack unlocks no truck.
    /// </summary>
    public int UnlockThisTruck = -1;

    public bool NonConsumable;

    public bool RemovesAds;

    public string CallToActionText;
    public string PromotionalText;
    public string DescriptionText;

    public int Bought;

    public Sprite sprite;
    #endregion
    #region InitiatePurchase
    public void InitiatePurchase()
    {
        UnibillManager.instance.BuyPack(this);
    }
    #endregion
    #region CompletePurchase
    public void CompletePurchase()
    {
        if (RemovesAds)
        {
            Account.instance.NoAds = 1;
        }
        Account.instance.HardCurrency += Reward;
        // Marks the pack as bought under its ID; UnibillMenuItem reads this for non-consumables.
        PlayerPrefs.SetInt(ID, 1);

        //unlock selected truck
        if (UnlockThisTruck != -1)
        {
            Garage.instance.SetTruckTo(UnlockThisTruck);
            Garage.instance.UnlockTruck();
            MenuManager.instance.SetSpecialOffers();

            Garage.instance.OpenGarage();
        }

        MenuManager.instance.topBar.UpdateTopBar();
        Account.instance.Save();
        Database.instance.Save();
        PlayerPrefs.Save();
        
        // FindObjectsOfType returns only active objects, so entries that are hidden aren't
        // refreshed here.
        UnibillMenuItem[] Items = (UnibillMenuItem[])FindObjectsOfType(typeof(UnibillMenuItem));
        for (int i = 0; i < Items.Length; i++ )
        {
            Items[i].SetPack();
        }
    }
    #endregion
}
