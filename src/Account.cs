/*
 * Keeps the player's saved profile (currencies, progress counters, license, settings) in one
 * singleton. Awake loads the profile from PlayerPrefs, and Save and application quit write it
 * back. Start then turns the stored base and last location indexes into entries of WorldManager's
 * location list for GameData, and preloads the empire. Currency changes and level-ups refresh the
 * top bar. None of the mutators save except CheckExperience, so other changes persist only on the
 * next Save or on quit.
 */
using UnityEngine;

public class Account : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake; the currency methods write through it rather than through this.
    /// </summary>
    static public Account instance;
    /// <summary>
    /// None is -1, so ClassA is 0; the value is stored as its int under "licenseType".
    /// </summary>
    public enum LicenseType { None = -1, ClassA, ClassB, ClassC }
    public LicenseType License = LicenseType.None;
    public enum ControlType{ SteeringWheel, Arrows, Tilt }

    public int SoftCurrency;
    public int HardCurrency;
    public int Fuel;

    public int Experience;
    public int MaxLevel;

    public int NoAds;
    public int totalCashEarned;
    public int monthleyProfit;
    public int monthleyCosts;
    public int BusinessRange;
    /// <summary>
    /// Index into WorldManager.instance.Locations, resolved in Start.
    /// </summary>
    public int LastLocation;
    public int PlayerLevel;
    public int CurrentTruck;
    public ControlType myControlType;
    /// <summary>
    /// Index into WorldManager.instance.Locations, resolved in Start.
    /// </summary>
    public int BaseLocation;
    public int EmpireStage;
    public int empireUnlocked;
    public int TutorialCompleted;
    public int EmpireTutorialCompleted;

    /// <summary>
    /// In-game clock in minutes since midnight, 720 (noon) when nothing was saved.
    /// </summary>
    public int lastRecordedTime;
    public int SoundMuted;
    void Awake() {
        instance = this;
        Load();
    }
    void Start() {
        // Done in Start rather than Awake, because GameData and WorldManager assign their
        // instances in their own Awake, which Unity runs before any Start.
        GameData.instance.BaseLocation = WorldManager.instance.Locations[BaseLocation];
        GameData.instance.LastLocation = WorldManager.instance.Locations[LastLocation];
        EmpireManager.instance.PreLoad();
    }
    #region Currency
    /// <summary>
    /// Counts the amount three times: toward the balance, lifetime earnings and this month's
    /// profit.
    /// </summary>
    public void GainSoftCurrency(int amount) {
        instance.SoftCurrency += amount;
        totalCashEarned +=amount;
        monthleyProfit +=amount;
        TopBar.instance.UpdateTopBar();
    }
    /// <summary>
    /// Subtracts without checking the balance, so any affordability check falls to the caller.
    /// </summary>
    public void LoseSoftCurrency(int amount) {
        instance.SoftCurrency -= amount;
        monthleyCosts += amount;
        TopBar.instance.UpdateTopBar();
    }
    #endregion

    /// <summary>
    /// Raises at most one level per call and carries the rest. For example, Experience 130 with
    /// target 100 gives one more level and 30 left. The new level earns 10 hard currency if it
    /// equals MaxLevel, otherwise 2. Then it saves at once and shows the level-up.
    /// </summary>
    public void CheckExperience(int target) {
        if (Experience >= target) {
            PlayerLevel++;
            Experience -= target;
            int reward = PlayerLevel == MaxLevel ? 10 : 2;
            HardCurrency +=reward;
            Save();
            MenuManager.instance.topBar.UpdateTopBar();
            MenuManager.instance.ShowLevelUp(PlayerLevel, reward);
        }
    }

    #region Save & Load
    public void Save() {
        PlayerPrefs.SetInt("SoftCurrency", SoftCurrency);
        PlayerPrefs.SetInt("HardCurrency", HardCurrency);
        PlayerPrefs.SetInt("Fuel", Fuel);
        PlayerPrefs.SetInt("Experience", Experience);
        PlayerPrefs.SetInt("NoAds", NoAds);
        PlayerPrefs.SetInt("totalCashEarned", totalCashEarned);
        PlayerPrefs.SetInt("monthleyProfit", monthleyProfit);
        PlayerPrefs.SetInt("monthleyCosts", monthleyCosts);
        PlayerPrefs.SetInt("licenseType", (int)License);
        PlayerPrefs.SetInt("BusinessRange", BusinessRange);
        PlayerPrefs.SetInt("BaseLocation", BaseLocation);
        PlayerPrefs.SetInt("empireIsUnlocked", empireUnlocked);
        PlayerPrefs.SetInt("EmpireStageLevel", EmpireStage);
        // Writes the index of GameData's current location, not the LastLocation field.
        PlayerPrefs.SetInt("LastLocation", WorldManager.instance.Locations.IndexOf(GameData.instance.LastLocation));
        PlayerPrefs.SetInt("PlayerLevel", PlayerLevel);
        PlayerPrefs.SetInt("CurrentTruck", CurrentTruck);
        // Stored in minutes: Hour 14, Minute 30 gives 870. Before the game has started, the value
        // loaded earlier is written back unchanged.
        PlayerPrefs.SetInt("CurrentTime", GameData.instance.GameStarted ? GameData.instance.Hour * 60 + GameData.instance.Minute : lastRecordedTime);
        PlayerPrefs.SetInt("TutorialCompleted", TutorialCompleted);
        PlayerPrefs.SetInt("EmpTutorialCompleted", EmpireTutorialCompleted);
        PlayerPrefs.SetInt("controlType", (int)myControlType);
        PlayerPrefs.SetInt("SoundMuted", SoundMuted);
    }
    public void Load() {
        SoftCurrency = PlayerPrefs.GetInt("SoftCurrency", 0);
        HardCurrency = PlayerPrefs.GetInt("HardCurrency", 0);
        Fuel = PlayerPrefs.GetInt("Fuel", 0);
        Experience = PlayerPrefs.GetInt("Experience", 0);
        NoAds = PlayerPrefs.GetInt("NoAds", 0);
        totalCashEarned = PlayerPrefs.GetInt("totalCashEarned", 0);
        monthleyProfit = PlayerPrefs.GetInt("monthleyProfit", 0);
        monthleyCosts = PlayerPrefs.GetInt("monthleyCosts", 0);
        License = (LicenseType)PlayerPrefs.GetInt("licenseType", 0);
        BusinessRange = PlayerPrefs.GetInt("BusinessRange", 0);
        BaseLocation = (PlayerPrefs.GetInt("BaseLocation", 0));
        empireUnlocked = (PlayerPrefs.GetInt("empireIsUnlocked", 0));
        EmpireStage = (PlayerPrefs.GetInt("EmpireStageLevel", 0));
        // Defaults to the base location, so BaseLocation must be read before this line.
        LastLocation = PlayerPrefs.GetInt("LastLocation", BaseLocation);
        PlayerLevel = PlayerPrefs.GetInt("PlayerLevel", 0);
        CurrentTruck = PlayerPrefs.GetInt("CurrentTruck", 0);
        // 60 * 12 = 720, noon.
        lastRecordedTime = PlayerPrefs.GetInt("CurrentTime", 60 * 12);
        TutorialCompleted = PlayerPrefs.GetInt("TutorialCompleted", 0);
        EmpireTutorialCompleted = PlayerPrefs.GetInt("EmpTutorialCompleted", 0);
        SoundMuted = PlayerPrefs.GetInt("SoundMuted", 0);
        myControlType = (ControlType)PlayerPrefs.GetInt("controlType", 0);
    }
    #endregion

    void OnApplicationQuit() {
        Save();
    }
}
