/*
 * Handles in-app purchases through Unibiller and limits the shop's free hard-currency video
 * reward. Awake initialises the library, caches its items and runs Init, which restores a saved
 * cooldown from PlayerPrefs. Each watched video grants 5 hard currency. The first video starts a
 * three-hour window, stored as seconds since midnight plus the day of year, and the third video in
 * that window locks both video buttons until CheckTime sees the window run out. BuyPack remembers
 * the pack so the completion event can grant it.
 */
#region sing library
using UnityEngine;
using UnityEngine.UI;
using System;
using Unibill;
using WelbeVel.Ads;
using WelbeVel.Purchasing.Impl;
using WelbeVel.Purchasing.Api;
#endregion

public class UnibillManager : MonoBehaviour
{
    #region vars
    public static UnibillManager instance;
    #region IAP
    protected PurchasableItem[] items;
    [SerializeField]
    protected UnibillPack[] packs;
    /// <summary>
    /// Pack waiting for the purchase-complete event; onPurchased grants it and clears it.
    /// </summary>
    protected UnibillPack curPack;
    #endregion
    #region ShopTimer
    /// <summary>
    /// Set by OpenShop and CloseShop; FixedUpdate refreshes the countdown only while this is true
    /// or the not-enough-currency screen is showing.
    /// </summary>
    bool shopOpen;

    public GameObject VideoRewardDisabled;
    public Button VideoRewardButton;
    public Text LockedTime;
    public GameObject ShortOnFundsVideoRewardDisabled;
    public Button ShortOnFundsVideoRewardButton;
    public Text ShortOnFundsLockedTime;

    bool cooldownStarted;

    /// <summary>
    /// Seconds since local midnight when the window's first video finished, and the day of year it
    /// fell on.
    /// </summary>
    int cooldownStartTime;
    int cooldownStartDay;

    /// <summary>
    /// Videos watched in the current window; a count of three or more locks the buttons.
    /// </summary>
    int clicksPerHourCounter;
    #endregion
    /// <summary>
    /// When set, a purchase completes at once without going through the store.
    /// </summary>
    public bool TestMode;
    #endregion


    #region Native
    #region Awake
    protected virtual void Awake()
    {
        Unibiller.Initialise(null);
        items = Unibiller.AllPurchasableItems;
        Init();
    }
    #endregion
    #region OnEnable
    protected virtual void OnEnable()
    {
        Debug.Log("Unibill add Listener");
        Unibiller.onPurchaseCompleteEvent += onPurchased;
    }
    #endregion
    #region OnDisable
    protected virtual void OnDisable()
    {
        Debug.Log("Unibill remove Listener");
        Unibiller.onPurchaseCompleteEvent -= onPurchased;
    }
    #endregion
    #endregion



    // Use this for initialization
    public void Init()
    {
        // Only the first manager becomes instance and loads the saved cooldown; any later one
        // stops here.
        if (instance != null) return;
        instance = this;
        cooldownStarted = Convert.ToBoolean(PlayerPrefs.GetInt("cooldownStarted", 0));
        cooldownStartTime = PlayerPrefs.GetInt("cooldownStartTime", 0);
        cooldownStartDay = PlayerPrefs.GetInt("cooldownStartDay", 0);
        clicksPerHourCounter = PlayerPrefs.GetInt("clicksPerHourCounter", 0);
        if (cooldownStarted)
        {
            // CheckTime may end an expired window and reset the counter to 0, so the lock below
            // applies only while the window is still running.
            CheckTime();

            if (clicksPerHourCounter >= 3)
            {
                LockButton();
            }
        }
    }


    // Update is called once per frame
    void FixedUpdate()
    {
        if (cooldownStarted)
        {
            if (shopOpen || ConfirmPurchase.instance.NotEnoughCurrencyScreen.activeSelf)
            {
                CheckTime();
            }
        }
    }

    void SetTime()
    {
        // For example, 14:05:30 gives 14*3600 + 5*60 + 30 = 50730.
        cooldownStartTime = System.DateTime.Now.Hour * 3600 + (System.DateTime.Now.Minute * 60) + System.DateTime.Now.Second; //local timestamp
        cooldownStartDay = System.DateTime.Now.DayOfYear;
        // The video that starts the window counts as the first of its three.
        clicksPerHourCounter = 1;
        cooldownStarted = true;

        PlayerPrefs.SetInt("cooldownStarted", Convert.ToInt32(cooldownStarted));
        PlayerPrefs.SetInt("cooldownStartTime", cooldownStartTime);
        PlayerPrefs.SetInt("cooldownStartDay", cooldownStartDay);
        PlayerPrefs.SetInt("clicksPerHourCounter", clicksPerHourCounter);
    }

    void CheckTime()
    {
        // On the next day the hours since the start still count; a later day (or a clock set
        // back) ends the cooldown.
        int days = System.DateTime.Now.DayOfYear - cooldownStartDay;
        if (days < 0 || days > 1)

        {
            TimerCompleted();
        }
        else
        {
            int cooldownTime = 10800; //equivalent to 3 hours
            // Example: start at 22:00 (79200) and now 00:30 the next day gives days 1 and 86400 +
            // 1800 = 88200; 79200 + 10800 = 90000 is still above that, so 1800 seconds remain.
            int hours = days * 86400 + (System.DateTime.Now.Hour * 3600 + (System.DateTime.Now.Minute * 60) + System.DateTime.Now.Second);

            int displaySeconds = (cooldownStartTime + cooldownTime - hours);
            if (cooldownStartTime + cooldownTime <= hours)
            {
                TimerCompleted();
            }
            else
            {
                // Formats the remaining seconds as H:MM:SS, so 1800 shows 0:30:00 on both
                // countdown labels.
                string LeftTime = string.Format("{0:0}:{1:00}:{2:00}", Mathf.Floor(displaySeconds / 3600), Mathf.Floor((displaySeconds % 3600) / 60), Mathf.Floor((displaySeconds % 3600) % 60));
                LockedTime.text = LeftTime;
                ShortOnFundsLockedTime.text = LeftTime;
            }
        }
    }
    #region TimerCompleted
    void TimerCompleted()
    {
        // Unlocks both buttons and resets the counter. The start time and day are left as they
        // are, because SetTime overwrites them when the next window begins.
        cooldownStarted = false;

        VideoRewardDisabled.SetActive(false);
        VideoRewardButton.interactable = true;

        ShortOnFundsVideoRewardDisabled.SetActive(false);
        ShortOnFundsVideoRewardButton.interactable = true;

        clicksPerHourCounter = 0;

        PlayerPrefs.SetInt("cooldownStarted", Convert.ToInt32(cooldownStarted));
        PlayerPrefs.SetInt("clicksPerHourCounter", clicksPerHourCounter);
    }
    #endregion
    public void LockButton()
    {
        VideoRewardDisabled.SetActive(true);
        VideoRewardButton.interactable = false;

        ShortOnFundsVideoRewardDisabled.SetActive(true);
        ShortOnFundsVideoRewardButton.interactable = false;
    }

    public void OpenShop()
    {
        shopOpen = true;

        CheckTime();
    }

    public void CloseShop()
    {
        shopOpen = false;
    }




    /// <summary>
    /// pack.ID has to match a purchasable item id for Unibiller to find it.
    /// </summary>
    public virtual void BuyPack(UnibillPack pack)
    {
        curPack = pack;
        if (!TestMode)
        {
            Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(pack.ID), string.Empty);
        }
        else
        {
            curPack.CompletePurchase();
        }
    }

    public void WatchVideoForGold()
    {
        // OnVideoCompleted runs only when the ad reports completion, so a failed video grants
        // nothing.
        VideoAdHandler.ShowRewardVideo(OnVideoCompleted);
    }
    public void OnVideoCompleted()
    {
        Account.instance.HardCurrency += 5;
        Account.instance.Save();
        MenuManager.instance.topBar.UpdateTopBar();

        if (!cooldownStarted)
        {
            SetTime();

        }
        else
        {
            clicksPerHourCounter += 1;
            PlayerPrefs.SetInt("clicksPerHourCounter", clicksPerHourCounter);
            if (clicksPerHourCounter >= 3)
            {
                LockButton();
            }
        }
        AnalyticsManager.instance.CreateEvent("Video Reward", "Free Gold Shop");
    }
    #region onPurchased
    protected void onPurchased(PurchaseEvent e)
    {
        // Grants the pack stored by BuyPack; the event's own data isn't read.
        curPack.CompletePurchase();
        curPack = null;
        AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.BuyIAP, 1);
    }
    #endregion

}
