/*
 * Runs the mission selection screen with three tabs chosen by index: missions, dailies and
 * achievements. OpenMissionSelection regenerates missions and dailies, labels the category cards,
 * opens a tab and locks route cards by the player's last recorded hour and license. Choosing a
 * category fills categoryCards from GameData.GeneratedMissions and fades to the description panel;
 * choosing a daily does the same with one card. SelectMission(Mission) writes the goal and reward
 * texts, and AcceptMission hands curMission to MissionManager. While the daily tab is open,
 * FixedUpdate counts down each daily's one-hour cooldown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MissionScreen : MonoBehaviour
{
    public static MissionScreen instance;
    public GameObject MenuMusic;

    public GameObject CategoryBar;
    public Sprite selectedCategoryImage;
    public Sprite normalCategoryImage;
    /// <summary>
    /// The active tab object. SelectCategory hides it before showing the next one, and GoBack
    /// clears it.
    /// </summary>
    GameObject curCategoryScreen;

    [Header("Mission Selection:")]
    public GameObject MissionSelection;
    public GameObject MissionDescription;

    [Header("Daily Mission Selection:")]
    public GameObject DailyMissionSelection;
    public MissionCard curDailyCard;

    [Header("Achievement Selection:")]
    public GameObject AchievementSelection;

    [Space(10)]
    public Text Title;
    public Text Description;
    public Text StartGoal;
    public Text PickupGoal;
    public Text DeliverGoal;
    public Text CashReward;
    public Text XPReward;
    public Text CashBonusReward;
    public GameObject BonusObject;
    MissionManager.Mission curMission;
    MissionCard curCard;

    public List<Image> CategoryButtons = new List<Image>();

    public List<MissionCard> missionCards = new List<MissionCard>();
    public List<MissionCard> categoryCards = new List<MissionCard>();
    public List<DailyMissionCard> dailyMissionCards = new List<DailyMissionCard>();

    public List<Sprite> ClassSprites = new List<Sprite>();
    public List<Sprite> CategorySprites = new List<Sprite>();

    /// <summary>
    /// Set in OpenMissionSelection; SelectMissionType uses it to refuse categories whose cards are
    /// locked.
    /// </summary>
    bool isDay = true;

    /// <summary>
    /// Called from MenuManager.Awake; for ClassB and ClassC license holders, the B class icon is
    /// removed from every mission card.
    /// </summary>
    public void Init()
    {
        instance = this;
        gameObject.SetActive(false);
        if (Account.instance.License == Account.LicenseType.ClassB || Account.instance.License == Account.LicenseType.ClassC)
        {
            DisableBClassIcon();
        }
    }

    /// <summary>
    /// A cooldown lasts 3600 seconds from cooldownStartTime, stored as seconds since midnight on
    /// cooldownStartDay. A different day of year ends it at once; otherwise the time left is start
    /// + 3600 - now. E.g. start 36000 and now 37500 leave 2100, shown as 0:35:00. dailyMissionCards
    /// must line up by index with AllDailies.
    /// </summary>
    void FixedUpdate()
    {
        if (DailyMissionSelection.activeSelf)
        {
            for (int i = 0; i < Database.instance.AllDailies.Count; i++)
            {
                if (Database.instance.AllDailies[i].cooldownStarted)
                {
                    DailyMission curDaily = Database.instance.AllDailies[i];
                    if (Mathf.Abs(DateTime.Now.DayOfYear - curDaily.cooldownStartDay) > 0)
                    {
                        TimerCompleted(curDaily, i);
                    }
                    else
                    {
                        int cooldownTime = 3600;
                        int timeOfDay = DateTime.Now.Hour * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second;
                        int cooldown = curDaily.cooldownStartTime + cooldownTime - timeOfDay;
                        if (curDaily.cooldownStartTime + cooldownTime <= timeOfDay)
                        {
                            TimerCompleted(curDaily, i);
                        }
                        else
                        {
                            dailyMissionCards[i].Timer.gameObject.SetActive(true);
                            dailyMissionCards[i].Timer.text = "New reward in: \n " + string.Format("{0:0}:{1:00}:{2:00}", Mathf.Floor(cooldown / 3600), Mathf.Floor((cooldown % 3600) / 60), Mathf.Floor((cooldown % 3600) % 60));
                        }
                    }
                }
            }
        }
    }

    public void DisableBClassIcon()
    {
        for (int i = 0; i < missionCards.Count; i++)
        {
            if (missionCards[i] != null)
                missionCards[i].DisableBClassIcon();
        }
    }

    /// <summary>
    /// Clears the cooldown, hides that card's timer and saves all dailies so the unlocked state
    /// persists.
    /// </summary>
    void TimerCompleted(DailyMission mission, int index)
    {
        mission.cooldownStarted = false;
        dailyMissionCards[index].Timer.gameObject.SetActive(false);
        Database.instance.SaveDailies();
    }

    public void OpenMissionSelection(int toCategory = 0)
    {
        // Missions and dailies are regenerated on every open, before labels and tabs are set.
        MissionManager.instance.GenerateMissions();
        MissionManager.instance.GenerateDailies();
        SetLabels();
        MissionSelection.SetActive(true);
        DailyMissionSelection.SetActive(false);
        AchievementSelection.SetActive(false);
        CategoryBar.SetActive(true);
        SelectCategory(toCategory);

        // lastRecordedTime is divided by 60 to get an hour; hours 6 to 18 count as day. E.g. 420
        // gives 7 (day), and 1140 gives 19 (night).
        int lastRecordedHour = Account.instance.lastRecordedTime / 60;

        if (lastRecordedHour > 5 && lastRecordedHour < 19)
        {
            isDay = true;
        }
        else
        {
            isDay = false;
        }

        // Cards 0 and 2 are the day routes and 1 and 3 the night routes (MissionCategory order);
        // only the ones for the current time of day are unlocked. Cards 2 and 3 also need ClassC
        // or above.
        missionCards[0].SetLocked(!isDay);
        missionCards[1].SetLocked(isDay);

        if (Account.instance.License >= Account.LicenseType.ClassC) {
            missionCards[2].SetLocked(!isDay);
            missionCards[3].SetLocked(isDay);
        } else {
            missionCards[2].SetLocked(true);
            missionCards[3].SetLocked(true);
        }

        MissionDescription.SetActive(false);
        FadeManager.instance.DoFade(null, GetComponent<CanvasGroup>());
    }

    /// <summary>
    /// Builds each category label by inserting a space before every capital after the first letter.
    /// c counts the spaces already inserted, because each one shifts later positions by one. E.g.
    /// CityBusNight has capitals at 4 and 7, so spaces go in at 4 and then 8, giving City Bus
    /// Night. Card i gets the label of the enum value i.
    /// </summary>
    public void SetLabels()
    {
        int totalLength = Enum.GetValues(typeof(MissionManager.MissionCategory)).Length;

        for (int i = 0; i < totalLength; i++)
        {
            MissionManager.MissionCategory cat = (MissionManager.MissionCategory)i;
            string label = cat.ToString();
            var letters = label.ToCharArray();

            int c = 0;
            for (int k = 1; k < letters.Length; k++)
            {
                if(Char.IsUpper(letters[k]))
                {
                    label = label.Insert(k + c, " ");
                    c++;
                }
            }

            missionCards[i].Description.text = label;
        }
    }

    /// <summary>
    /// Sets every tab button to the normal sprite. If no tab is tracked, all three tabs are hidden;
    /// otherwise only the previous one is. Then the tab for index is shown and its button
    /// highlighted. Index 2 also opens the achievement menu.
    /// </summary>
    public void SelectCategory(int index)
    {
        foreach (var item in CategoryButtons) {
            item.sprite = normalCategoryImage;
        }
        GameObject toScreen = null;

        if (!curCategoryScreen)
        {
            MissionSelection.SetActive(false);
            DailyMissionSelection.SetActive(false);
            AchievementSelection.SetActive(false);
        }

        if (index == 0)
            toScreen = MissionSelection;
        else if (index == 1)
            toScreen = DailyMissionSelection;
        else if (index == 2)
        {
            toScreen = AchievementSelection;
            AchievementMenu.instance.OpenAchievementMenu();
        }

        if (curCategoryScreen)
            curCategoryScreen.SetActive(false);

        toScreen.SetActive(true);
        curCategoryScreen = toScreen;
        CategoryButtons[index].sprite = selectedCategoryImage;
    }

    /// <summary>
    /// index is a MissionCategory value, and it also indexes CategoryTitles and
    /// CategoryDescriptions. Intercity categories also require ClassC or above. Matching generated
    /// missions fill categoryCards in order, so there must be a card for each one, and the first
    /// becomes current.
    /// </summary>
    public void SelectMissionType(int index)
    {
        MissionManager.MissionCategory selectedCategory = (MissionManager.MissionCategory)index;

        // These rejections mirror the locks set in OpenMissionSelection: the day categories are
        // refused at night and the night categories only run at night.
        if (selectedCategory == MissionManager.MissionCategory.CityBus && !isDay) return;
        if (selectedCategory == MissionManager.MissionCategory.CityBusNight && isDay) return;

        if (Account.instance.License < Account.LicenseType.ClassC)
        {
            if (selectedCategory == MissionManager.MissionCategory.IntercityBus || selectedCategory == MissionManager.MissionCategory.IntercityBusNight)
                return;
        }

        if (selectedCategory == MissionManager.MissionCategory.IntercityBus && !isDay) return;
        if (selectedCategory == MissionManager.MissionCategory.IntercityBusNight && isDay) return;

        List<MissionManager.Mission> sortedMissions = new List<MissionManager.Mission>();

        foreach (var item in GameData.instance.GeneratedMissions)
        {
            if (item.curCategory == selectedCategory)
                sortedMissions.Add(item);
        }

        for (int i = 0; i < sortedMissions.Count; i++)
        {
            categoryCards[i].SetMission(sortedMissions[i]);
            if (i == 0)
            {
                curCard = categoryCards[i];
                curMission = sortedMissions[i];
            }
        }
        Title.text = Constants.instance.CategoryTitles[index];
        Description.text = Constants.instance.CategoryDescriptions[index];
        // Every category card is shown and deselected here; SelectMission(0) then highlights the
        // first.
        foreach (var card in categoryCards)
        {
            card.gameObject.SetActive(true);
            card.SetSelected(false);
        }
        curDailyCard.gameObject.SetActive(false);

        SelectMission(0);
        CategoryBar.SetActive(false);

        FadeManager.instance.DoFade(MissionSelection.GetComponent<CanvasGroup>(), MissionDescription.GetComponent<CanvasGroup>());
    }

    /// <summary>
    /// From a daily's description it returns to the daily list; from a regular description it
    /// returns to the mission list, and both reshow the category bar. Otherwise the whole screen
    /// fades out. curCategoryScreen is cleared in every case, so the next SelectCategory hides all
    /// three tabs first.
    /// </summary>
    public void GoBack()
    {
        if (curCategoryScreen == DailyMissionSelection && MissionDescription.gameObject.activeSelf)
        {
            CategoryBar.SetActive(true);
            FadeManager.instance.DoFade(MissionDescription.GetComponent<CanvasGroup>(), DailyMissionSelection.GetComponent<CanvasGroup>());
        }
        else if (MissionDescription.activeSelf)
        {
            CategoryBar.SetActive(true);
            FadeManager.instance.DoFade(MissionDescription.GetComponent<CanvasGroup>(), MissionSelection.GetComponent<CanvasGroup>());
        }
        else
        {
            FadeManager.instance.DoFade(gameObject.GetComponent<CanvasGroup>(), null);
        }
        curCategoryScreen = null;
    }

    /// <summary>
    /// Moves the highlight from curCard to categoryCards[index] and shows that card's mission;
    /// curCard must already be set, which SelectMissionType does before calling this.
    /// </summary>
    public void SelectMission(int index)
    {
        curCard.SetSelected(false);
        curCard = categoryCards[index];
        curCard.SetSelected(true);
        curMission = curCard.curMission;

        SelectMission(curMission);
    }

    /// <summary>
    /// Ignored while that daily is cooling down or the license is below its requirement. Otherwise
    /// the category cards are hidden and curDailyCard alone shows the mission, with title and
    /// description taken from entry 0. The index addresses both AllDailies and
    /// GeneratedDailyMissions.
    /// </summary>
    public void SelectDailyMission(int index)
    {
        if (Database.instance.AllDailies[index].cooldownStarted) return;
        curMission = GameData.instance.GeneratedDailyMissions[index];
        if (Account.instance.License < curMission.curDaily.licenseRequired) return;

        foreach (var card in categoryCards)
        {
            card.gameObject.SetActive(false);
        }
        curDailyCard.gameObject.SetActive(true);
        Title.text = Constants.instance.CategoryTitles[0];
        Description.text = Constants.instance.CategoryDescriptions[0];
        curDailyCard.SetMission(curMission);
        SelectMission(curMission);
        CategoryBar.SetActive(false);
        FadeManager.instance.DoFade(DailyMissionSelection.GetComponent<CanvasGroup>(), MissionDescription.GetComponent<CanvasGroup>());
    }

    /// <summary>
    /// Fills the goal and reward texts. The bonus line shows only when the current truck's
    /// GoldMultiplier is above 1 and holds the extra part of the reward, truncated; e.g. Reward
    /// 1000 at 1.5 gives + 500 Bonus.
    /// </summary>
    public void SelectMission(MissionManager.Mission curMission)
    {
        StartGoal.text = "Start in <color=orange>" + curMission.startLocation.gameObject.name + "</color>";
        PickupGoal.text = "Total passengers <color=orange>" + curMission.totalPassenger + " to pick up</color>";
        DeliverGoal.text = "Deliver the passengers to <color=orange>" + curMission.endLocation.gameObject.name + "</color>";
        if (BonusObject != null)
            BonusObject.SetActive(false);
        if (Database.instance.AllTrucks[Account.instance.CurrentTruck].myStats.GoldMultiplier > 1)
        {
            BonusObject.SetActive(true);
            CashBonusReward.text = "+ " + ((int)(curMission.Reward * (Database.instance.AllTrucks[Account.instance.CurrentTruck].myStats.GoldMultiplier - 1))).ToString() + " Bonus";
        }
        XPReward.text = curMission.XPReward.ToString() + " XP";
        CashReward.text = curMission.Reward.ToString() + ",-";
    }

    /// <summary>
    /// Starts the mission through MissionManager, stops the menu music if assigned, and hides the
    /// screen at once without a fade.
    /// </summary>
    public void AcceptMission()
    {
        MissionManager.instance.StartMission(curMission);
        SetGoState(MenuMusic, false);
        gameObject.SetActive(false);
    }

    static void SetGoState(GameObject go, bool state) {
        if (go == null)
            return;
        go.SetActive(state);
    }
}
