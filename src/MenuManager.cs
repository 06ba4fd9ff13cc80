/*
 * Drives the menu side of the game as a scene singleton. Awake stores the instance and initializes
 * each screen component, and Start shows the main menu. Public methods wired to UI buttons then
 * switch between the menu, game and empire views by toggling GameObjects, setting Time.timeScale
 * and mute, changing the ambient sky color and reporting a screen name to analytics. Popups open
 * with FadeManager.DoFade(null, group) and close with DoFade(group, null). Some transitions go
 * through a loading screen's LoadFake, which later calls CallbackSetEmpire, GarageAfterAd or the
 * tutorial start. Persistent flags are kept in PlayerPrefs and on Account.
 */
using UnityEngine;
using DG.Tweening;

public class MenuManager : MonoBehaviour {

    // Singleton
    public static MenuManager instance;

    // Menu items
    public GameObject Background;
    public GameObject MainMenu;

    // Screens
    public InterfaceManager interfaceManager;
    public MissionScreen missionScreen;
    public TopBar topBar;
    public Garage garage;
    public ConfirmPurchase confirmPurchase;
    public EndScreen endScreen;
    public GameObject Shop;
    public GameObject Pause;
    public GameObject RateScreen;
    public LevelUpScreen levelUpScreen;
    public FuelShop fuelShop;
    public FuelShop emergencyFuel;
    public LicenseUpgrade licenseUpgrade;
    public AchievementMenu achievementMenu;
    public GameObject AchievementPopup;
    public CustomizationHandler customization;
    public TutorialManager tutorialManager;
    public GameObject VideoError;

    public GameObject topCanvas;
    public Canvas mainCanvas;

    public GameObject MenuMusic;
    public GameObject QuitConfirm;

    // Menus
    public GameObject MenuCamera;
    public GameObject MenuTrucks;
    public GameObject FacebookButton;
    public GameObject InstagramButton;
    public GameObject GoldenTruckOffer;
    public UnityEngine.UI.Toggle CareerToggle;
    public RectTransform CareerPopup;
    /// <summary>
    /// Holds the running slide of CareerPopup so ToggleCareer can kill it before starting the
    /// opposite slide; otherwise two tweens would move the same transform at once.
    /// </summary>
    Tween careerTween;
    public GameObject CareerTooltip;

    /// <summary>
    /// Read by CheckAskForRating on every SetMenu; Rate and CloseRate clear it, so the prompt shows
    /// once per time the flag is raised.
    /// </summary>
    public bool AskToRate = false;
    /// <summary>
    /// When true, the next SetMenu opens the achievement popup, and OpenAchievementPopup clears it
    /// again.
    /// </summary>
    public bool NewAchievement = false;

    public int AdAfterGarageClicks = 3;
    /// <summary>
    /// Starts at 3 so that with the default threshold of 3 the very first OpenGarage already
    /// qualifies (3+1=4). After the reset to 0, clicks bring it to 1, 2 and then 3, so every third
    /// click after that goes through the loading screen.
    /// </summary>
    int garageAdCounter = 3;

    public Color MenuAmbientLight;
    public Color GameAmbientLight;

    public GameObject empireButton;
    public GameObject garageButton;

    /// <summary>
    /// The Init calls run in Awake so each screen has set itself up before any Start runs;
    /// MissionScreen.Init, for example, sets MissionScreen.instance and hides that screen.
    /// </summary>
    private void Awake()
    {
        instance = this;
        interfaceManager.Init();
        missionScreen.Init();
        topBar.Init();
        garage.Init();
        confirmPurchase.Init();
        endScreen.Init();
        fuelShop.Init();
        emergencyFuel.Init();
        licenseUpgrade.Init();
        achievementMenu.Init();
        tutorialManager.Init();
        // These popups start hidden and are later shown by fading their CanvasGroup in.
        RateScreen.SetActive(false);
        AchievementPopup.SetActive(false);
        VideoError.SetActive(false);
    }

    private void Start()
    {
        SetMenu();
    }

    /// <summary>
    /// Restores the main-menu layout at start and on return from other views. It hides the in-game
    /// interface, pause and end screens, parks the career popup and resets its toggle, runs the
    /// rating and level-up checks, and unmutes.
    /// </summary>
    public void SetMenu()
    {
        empireButton.SetActive(true);
        garageButton.SetActive(true);
        interfaceManager.gameObject.SetActive(false);

        Background.SetActive(true);
        MainMenu.SetActive(true);
        topBar.gameObject.SetActive(true);
        Pause.SetActive(false);
        endScreen.gameObject.SetActive(false);
        CareerTooltip.SetActive(false);
        // Places the popup one full height below y=0, the spot ToggleCareer slides it to when
        // closing; e.g. a sizeDelta.y of 400 gives y=-400.
        CareerPopup.transform.localPosition = new Vector3(0, -CareerPopup.sizeDelta.y, 0f);
        CareerToggle.isOn = false;

        CheckAskForRating();
        CheckLevelUp();
        QuitConfirm.SetActive(false);

        GameManager.instance.Mute(false);
        // Each social button stays hidden once Facebook() or Instagram() has written its flag; the
        // default 0 keeps it visible for a new player.
        if (PlayerPrefs.GetInt("LikedOnFacebook", 0) == 1)
        {
            FacebookButton.SetActive(false);
        }
        if (PlayerPrefs.GetInt("LikedOnInstagram", 0) == 1)
        {
            InstagramButton.SetActive(false);
        }
        if(NewAchievement)
        {
            OpenAchievementPopup();
        }

        // Analytics
        AnalyticsManager.instance.CreateScreen("Main Menu");
        // Menu and gameplay use different ambient sky colors, and SetGame applies the other one.
        RenderSettings.ambientSkyColor = MenuAmbientLight;
    }

    public void SetEmpire(bool state) {
        // CallbackSetEmpire reads toEmpire, which is assigned only after LoadFake returns, so this
        // depends on the loading screen calling back later rather than during the call.
        WelbeVel.Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.LoadFake(CallbackSetEmpire,false);
        toEmpire = state;
    }

    bool toEmpire;
    /// <summary>
    /// Runs when the fake load finishes. Entering the empire hides the menu background, the two
    /// menu buttons and the main menu, and shows mainCanvas. Leaving restores them and then either
    /// returns to a started game, swapping the top-bar buttons and hiding the bar, or reports
    /// whichever menu screen is open.
    /// </summary>
    public void CallbackSetEmpire() {
        topCanvas.SetActive(true);
        Background.SetActive(!toEmpire);
        Debug.Log(toEmpire);
        empireButton.SetActive(!toEmpire);
        garageButton.SetActive(!toEmpire);
        MainMenu.SetActive(!toEmpire);
        mainCanvas.gameObject.SetActive(toEmpire);
        if (toEmpire)
        {
            AnalyticsManager.instance.CreateScreen("Empire");
        }
        else if (GameData.instance.GameStarted)
        {
            topBar.EmpireBtn.gameObject.SetActive(true);
            topBar.TruckgameBtn.gameObject.SetActive(false);
            // Resets time to normal speed when going back into a running game.
            Time.timeScale = 1;
            topBar.gameObject.SetActive(false);
        }
        else
        {
            instance.CheckCurrentScreen();
        }
    }

    /// <summary>
    /// Switches to gameplay: shows the in-game interface, hides the menu views and switches to the
    /// game ambient color; MenuTrucks is only hidden when assigned.
    /// </summary>
    public void SetGame()
    {
        empireButton.SetActive(true);
        garageButton.SetActive(true);
        interfaceManager.gameObject.SetActive(true);

        Background.SetActive(false);
        MainMenu.SetActive(false);
        topBar.gameObject.SetActive(false);
        missionScreen.gameObject.SetActive(false);
        endScreen.gameObject.SetActive(false);
        if (MenuTrucks != null)
        {
            MenuTrucks.SetActive(false);
        }
        GameManager.instance.Mute(false);
        RenderSettings.ambientSkyColor = GameAmbientLight;
    }

    public void OpenAchievementPopup() {
        // Clearing the flag first stops a later SetMenu from reopening the popup.
        NewAchievement = false;
        FadeManager.instance.DoFade(null, AchievementPopup.GetComponent<CanvasGroup>());
        // Invoke finds the method by its name string, so renaming CloseAchievementPopup would
        // silently stop the 5-second auto-close.
        Invoke("CloseAchievementPopup", 5f);
    }

    public void CloseAchievementPopup() {
        FadeManager.instance.DoFade(AchievementPopup.GetComponent<CanvasGroup>(), null);
    }

    public void OpenAchievementMenu()
    {
        // Cancels the pending auto-close before hiding the popup. Tab index 2 opens achievements
        // in MissionScreen.SelectCategory, where 0 is missions and 1 is dailies.
        CancelInvoke("CloseAchievementPopup");
        AchievementPopup.SetActive(false);
        missionScreen.OpenMissionSelection(2);
    }

    /// <summary>
    /// Used after PlayRealistic or PlayArcade has set gameState. It opens the missions tab and
    /// resets the career popup the same way SetMenu does.
    /// </summary>
    public void PlayCareer()
    {
        missionScreen.OpenMissionSelection(0);
        empireButton.SetActive(false);
        CareerTooltip.SetActive(false);
        CareerPopup.transform.localPosition = new Vector3(0, -CareerPopup.sizeDelta.y, 0f);
        CareerToggle.isOn = false;
    }

    /// <summary>
    /// If the popup is opened before the tutorial is completed, the tutorial starts through the
    /// loading screen instead and the popup does not move. Otherwise any running slide is killed
    /// and the popup tweens over 1 second, either up to y=0 (then the tooltip fades in) or down by
    /// its own height, with the tooltip hidden at once.
    /// </summary>
    public void ToggleCareer(bool state) {
        if (state && Account.instance.TutorialCompleted == 0) {
			WelbeVel.Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.LoadFake(TutorialManager.instance.StartTutorial,false);
            return;
        }
        if (careerTween != null)
            careerTween.Kill();
        if (state)
            careerTween = CareerPopup.DOLocalMoveY(0, 1f).OnComplete(SetCareerTooltip);
        else
        {
            careerTween = CareerPopup.DOLocalMoveY(-CareerPopup.sizeDelta.y, 1f);
            CareerTooltip.SetActive(false);
        }
    }

    public void SetCareerTooltip()
    {
        FadeManager.instance.DoFade(null, CareerTooltip.GetComponent<CanvasGroup>());
    }

    public void PlayRealistic()
    {
        GameData.instance.gameState = GameData.GameState.Realistic;
        PlayCareer();
    }

    public void PlayArcade()
    {
        GameData.instance.gameState = GameData.GameState.Arcade;
        PlayCareer();
    }

    public void PlayFreeRide()
    {
        // Free ride skips mission selection: the menu music is switched off if assigned, and the
        // game starts straight away.
        SetGoState(MenuMusic, false);
        GameData.instance.gameState = GameData.GameState.FreeRide;
        GameManager.instance.StartGame();
    }

    public void OpenFuelShop()
    {
        fuelShop.OpenFuelShop();
    }

    public void OpenEmergencyFuel()
    {
        // Uses the second FuelShop instance and logs an out-of-fuel analytics event.
        emergencyFuel.OpenFuelShop(true);
        AnalyticsManager.instance.CreateEvent("Fuel", "Out of Fuel");
    }

    public void OpenVideoError()
    {
        FadeManager.instance.DoFade(null, VideoError.GetComponent<CanvasGroup>());
    }

    public void CloseVideoError()
    {
        FadeManager.instance.DoFade(VideoError.GetComponent<CanvasGroup>(), null);
    }

    public void OpenUpgradeLicense()
    {
        licenseUpgrade.OpenLicenseUpgrade();
    }

    public void CheckLevelUp()
    {
        // Clamps the level to 0..MaxLevel-1 so it always indexes ExperienceRequired; e.g. with
        // MaxLevel 20 and PlayerLevel 20, entry 19 is used. The requirement is then passed to
        // Account.CheckExperience.
        int level = Mathf.Clamp(Account.instance.PlayerLevel, 0, Account.instance.MaxLevel - 1);
        int requiredXP = Constants.instance.ExperienceRequired[level];
        Account.instance.CheckExperience(requiredXP);
    }

    public void ShowLevelUp(int level, int reward)
    {
        levelUpScreen.ShowLevelUp(level, reward);
    }

    public void OpenGarage()
    {
        garageAdCounter++;
        if (garageAdCounter >= AdAfterGarageClicks) {
            WelbeVel.Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.LoadFake(GarageAfterAd, false);
            garageAdCounter = 0;
        } else
            garage.OpenGarage();

        // The menu trucks are shown on both paths; the loading-screen path also hides the empire
        // and garage buttons in GarageAfterAd.
        MenuTrucks.gameObject.SetActive(true);
    }

    public void GarageAfterAd()
    {
        empireButton.SetActive(false);
        garageButton.SetActive(false);
        garage.OpenGarage();
    }

    public void OpenShop()
    {
        // Prevents a second fade-in and a second UnibillManager.OpenShop call while the shop is
        // already active.
        if (Shop.activeSelf)
            return;
        FadeManager.instance.DoFade(null, Shop.GetComponent<CanvasGroup>());
        UnibillManager.instance.OpenShop();

        // Analytics
        AnalyticsManager.instance.CreateScreen("Shop");
    }

    public bool CheckBack()
    {
        // True when customization, garage, the mission screen or the daily list is active, and
        // false on the plain main menu.
        if (customization.gameObject.activeSelf || garage.gameObject.activeSelf || missionScreen.gameObject.activeSelf || missionScreen.DailyMissionSelection.activeSelf)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reports the screen now visible to analytics. It checks customization, then garage, then the
    /// mission screen's active tab, and falls back to Main Menu. CloseShop and CallbackSetEmpire
    /// call it so the tracked screen follows what is shown again.
    /// </summary>
    public void CheckCurrentScreen()
    {
        string title;
        if (customization.gameObject.activeSelf)
        {
            // Customization
            title = "Customization";
        }
        else if (garage.gameObject.activeSelf)
        {
            // Garage
            title = "Garage";
        }
        else if (missionScreen.gameObject.activeSelf)
        {
            if (missionScreen.MissionSelection.activeSelf)
            {
                // Mission
                title = "Missions";
            }
            else if (missionScreen.DailyMissionSelection.activeSelf)
            {
                // Daily Missions
                title = "Daily Missions";
            }
            else
            {
                // Achivement
                title = "Achievements";
            }
        }
        else
        {
            // Main Menu
            title = "Main Menu";
        }
        AnalyticsManager.instance.CreateScreen(title);
    }

    public void CloseShop()
    {
        FadeManager.instance.DoFade(Shop.GetComponent<CanvasGroup>(), null);
        UnibillManager.instance.CloseShop();

        CheckCurrentScreen();
    }

    public void OpenPause()
    {
        FadeManager.instance.DoFade(null, Pause.GetComponent<CanvasGroup>());
        // Pausing freezes time and mutes; ClosePause undoes both.
        Time.timeScale = 0;
        GameManager.instance.Mute(true);
    }

    public void ClosePause()
    {
        FadeManager.instance.DoFade(Pause.GetComponent<CanvasGroup>(), null);
        Time.timeScale = 1;
        GameManager.instance.Mute(false);
    }

    public void CloseToMenu()
    {
        // The quit reason is logged before QuitGame: tutorial quits are logged, mission quits are
        // logged with the daily's day and license class or with the category, and free ride logs
        // nothing. The menu music is turned back on afterwards.
        if(GameData.instance.IsTutorial)
            AnalyticsManager.instance.CreateEvent("Tutorial", "Quit");
        else if(GameData.instance.gameState != GameData.GameState.FreeRide)
            AnalyticsManager.instance.CreateEvent("Mission", "Quit: " + (GameData.instance.curMission.isDaily ? "Daily: " + GameData.instance.curMission.curDaily.CurrentDay + ", Class: "  + GameData.instance.curMission.curDaily.licenseRequired.ToString() : GameData.instance.curMission.curCategory.ToString()));

        GameManager.instance.QuitGame();
        SetGoState(MenuMusic, true);
    }

    public void OpenQuitConfirm()
    {
        FadeManager.instance.DoFade(null, QuitConfirm.GetComponent<CanvasGroup>());
    }

    public void CloseQuitConfirm()
    {
        FadeManager.instance.DoFade(QuitConfirm.GetComponent<CanvasGroup>(), null);
    }

    public void Quit()
    {
        // Saves the database and the account before quitting; Application.Quit has no effect
        // inside the Unity editor.
        Database.instance.Save();
        Account.instance.Save();
        Application.Quit();
    }

    public void Facebook()
    {
        Application.OpenURL("https://www.facebook.com/WelbeVel");
        // Grants 2 hard currency once: the PlayerPrefs flag written below hides the button now and
        // on every later SetMenu, so the reward can't be collected again from the menu.
        Account.instance.HardCurrency += 2;
        Account.instance.Save();
        PlayerPrefs.SetInt("LikedOnFacebook", 1);
        FacebookButton.SetActive(false);
        instance.topBar.UpdateTopBar();

        // Analytics
        AnalyticsManager.instance.CreateEvent("Social", "Facebook");
    }

    public void Instagram()
    {
        Application.OpenURL("https://instagram.com/welbevel/");
        // Same one-time reward and hiding flag as Facebook(), using its own key.
        Account.instance.HardCurrency += 2;
        Account.instance.Save();
        PlayerPrefs.SetInt("LikedOnInstagram", 1);
        InstagramButton.SetActive(false);
        instance.topBar.UpdateTopBar();

        // Analytics
        AnalyticsManager.instance.CreateEvent("Social", "Instagram");
    }

    public void CheckAskForRating()
    {
        // The rating screen opens only while AskToRate is raised and NoRate is still 0; Rate
        // writes NoRate=1, which stops it for good.
        if(PlayerPrefs.GetInt("NoRate", 0) == 0 && AskToRate)
            OpenRate();
    }

    public void OpenRate()
    {
        FadeManager.instance.DoFade(null, RateScreen.GetComponent<CanvasGroup>());
    }

    public void Rate()
    {
        // Opens the store page for this app's bundle id, marks the game as rated, closes the
        // prompt and sends two analytics events.
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + vg_interstitial.GBundleId);
        PlayerPrefs.SetInt("NoRate", 1);
        AskToRate = false;

        // Analytics
        AnalyticsManager.instance.CreateEvent("RateGame", string.Empty);

        CloseRate();

        // Analytics
        AnalyticsManager.instance.CreateEvent("Social", "Rate");
    }

    public void CloseRate()
    {
        AskToRate = false;
        FadeManager.instance.DoFade(RateScreen.GetComponent<CanvasGroup>(), null);
    }

    /// <summary>
    /// Formats as dollar currency whatever the device's culture, then strips cents, the "$" sign and
    /// uses "." as thousands separator, e.g. 12500 gives "12.500".
    /// </summary>
    public string ConvertToMoney(int money)
    {
        string s = money.ToString("C", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
        // Removing ".00" must come before commas become dots. In the other order, 1000 would
        // become "$1.000.00", and removing every ".00" would leave "$10".
        s = s.Replace(".00", string.Empty);
        s = s.Replace(",", ".");
        s = s.Replace("$", string.Empty);
        return s;
    }

    public void SetSpecialOffers()
    {
        // The offer stays visible while the stored value under that key is 0, its default.
        if (GoldenTruckOffer != null)
            GoldenTruckOffer.SetActive(PlayerPrefs.GetInt("a29_pack_goldbus", 0) == 0);
    }

    /// <summary>
    /// Null-tolerant SetActive for objects that may be left unassigned, such as MenuMusic.
    /// </summary>
    static void SetGoState(GameObject go, bool state) {
        if (go == null)
            return;
        go.SetActive(state);
    }
}
