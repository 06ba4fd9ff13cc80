/*
 * Shows the B and C licence purchase panel and applies a bought licence. SetLicenseUpgrade sets
 * lock overlays by player level and purchased markers by licence rank, and fills in the prices.
 * The Buy methods hand the chosen cost to ConfirmPurchase with an upgrade method as the callback,
 * so the licence changes only when that callback runs. Each upgrade saves the account, refreshes
 * this panel and the top bar, and regenerates missions and dailies.
 */
using UnityEngine;
using UnityEngine.UI;

public class LicenseUpgrade : MonoBehaviour
{
    #region Singleton

    public static LicenseUpgrade instance;

    #endregion


    #region B Variables

    [Header("B License")]

    public GameObject BLocked;
    public GameObject BPurchased;

    public int BSoftCost;
    public int BHardCost;

    public Text BSoftPrice;
    public Text BHardPrice;


    #endregion  

    #region C Variables

    [Header("C License")]

    public GameObject CLocked;
    public GameObject CPurchased;

    public int CSoftCost;
    public int CHardCost;

    public Text CSoftPrice;
    public Text CHardPrice;


    #endregion  

    #region Functions

    public void Init()
    {
        instance = this;
        gameObject.SetActive(false);
    }

    public void OpenLicenseUpgrade()
    {
        SetLicenseUpgrade();

        FadeManager.instance.DoFade(null, gameObject.GetComponent<CanvasGroup>(), null);
    }

    public void SetLicenseUpgrade()
    {
        // B stays locked below level 5 and C below level 15, so a level 10 player sees B open and
        // C locked.
        if (Account.instance.PlayerLevel < 5)
        {
            BLocked.SetActive(true);
        }
        else
        {
            BLocked.SetActive(false);
        }

        if (Account.instance.PlayerLevel < 15)
        {
            CLocked.SetActive(true);
        }
        else
        {
            CLocked.SetActive(false);
        }


        // Relies on LicenseType ordering: above ClassA means B or higher is owned, and above
        // ClassB means C.
        if (Account.instance.License > Account.LicenseType.ClassA)
        {
            BPurchased.SetActive(true);
        }
        else
        {
            BPurchased.SetActive(false);
        }

        if (Account.instance.License > Account.LicenseType.ClassB)
        {
            CPurchased.SetActive(true);
        }
        else
        {
            CPurchased.SetActive(false);
        }

        BSoftPrice.text       = MenuManager.instance.ConvertToMoney(BSoftCost);
        BHardPrice.text       = MenuManager.instance.ConvertToMoney(BHardCost);
        CSoftPrice.text       = MenuManager.instance.ConvertToMoney(CSoftCost);
        CHardPrice.text       = MenuManager.instance.ConvertToMoney(CHardCost);
    }

    public void CloseLicenseUpgrade()
    {
        FadeManager.instance.DoFade(gameObject.GetComponent<CanvasGroup>(), null, null);
    }

    public void BuyBLicense(bool withSoft)
    {
        // withSoft picks the soft or hard price and is passed on with it to HandlePayment.
        int cost = withSoft ? BSoftCost : BHardCost;
        ConfirmPurchase.instance.HandlePayment(cost, withSoft, UpgradeBLicense);
    }

    public void BuyCLicense(bool withSoft)
    {
        int cost = withSoft ? CSoftCost : CHardCost;
        ConfirmPurchase.instance.HandlePayment(cost, withSoft, UpgradeCLicense);
    }

    public void UpgradeBLicense()
    {
        Account.instance.License = Account.LicenseType.ClassB;
        MenuManager.instance.topBar.UpdateTopBar();

        MissionScreen.instance.DisableBClassIcon();

        // Saves the account and flushes PlayerPrefs before the panel and mission lists are
        // rebuilt.
        Account.instance.Save();
        PlayerPrefs.Save();
        SetLicenseUpgrade();
        MissionManager.instance.GenerateMissions();
        MissionManager.instance.GenerateDailies();

        // The licence achievement counts 1 for B and 2 for C.
        AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.GetLicense, 1);
        AnalyticsManager.instance.CreateEvent("License", "Buy B");
    }

    public void UpgradeCLicense()
    {
        Account.instance.License = Account.LicenseType.ClassC;
        MenuManager.instance.topBar.UpdateTopBar();

        Account.instance.Save();
        PlayerPrefs.Save();
        SetLicenseUpgrade();
        MissionManager.instance.GenerateMissions();
        MissionManager.instance.GenerateDailies();

        AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.GetLicense, 2);
        AnalyticsManager.instance.CreateEvent("License", "Buy C");
    }

    #endregion
}
