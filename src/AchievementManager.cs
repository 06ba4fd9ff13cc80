/*
 * Tracks staged achievements set up in the inspector list, storing their progress in PlayerPrefs
 * under keys prefixed with each achievement's Name. Game code reports progress by type. Each
 * matching unfinished achievement adds the amount; on reaching its current goal it flags an
 * unclaimed reward, advances a stage, alerts the menu and logs an analytics event.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementManager : MonoBehaviour {
    static public AchievementManager instance;
    [System.Serializable]
    public class Achievement {
        public string Name;
        public AchievementType achievementType;
        public string Description;
        /// <summary>
        /// Not read here; the stage count used is Goals.Count.
        /// </summary>
        public int Stages;
        public int curStage;
        /// <summary>
        /// Never reset between stages, so Goals hold running totals. With goals 10 and 50, reaching
        /// 12 clears stage 0, and stage 1 needs 50 in all.
        /// </summary>
        public int curAmount;
        public List<int> Goals = new List<int>();
        public List<int> Rewards = new List<int>();
        public List<string> Titles = new List<string>();
        public bool Completed;
        public bool UnclaimedReward;
        /// <summary>
        /// Index of the stage whose reward waits, recorded before curStage moves on.
        /// </summary>
        public int UnclaimedStage;
    }

    public List<Achievement> Achievements = new List<Achievement>();

    public enum AchievementType {
        None, DriveDistance, Refuel, CompleteMission, BuyTruck, BuyIAP, SpendGold, FullyUpgradeTruck, GetLicense, EmpireUpgrade, PlayTime, DailyMission, EmpireStart, HireTrucker ,FreeRide
    }
    void Awake() {
        instance = this;
        Load();
    }
    /// <summary>
    /// Saves once after the loop, whether or not any achievement matched.
    /// </summary>
    public void IncrementAchievement(AchievementType type, int amount) {
        foreach (Achievement ach in Achievements) {
            if (!ach.Completed && ach.achievementType == type) {
                IncrementAchievement(ach, amount);
            }
        }
        Save();

    }

    public void IncrementAchievement(Achievement ach, int amount) {
        if (ach.Completed) {
            return;
        }
        ach.curAmount += amount;
        // PlayTime arrives in minutes (MissionManager.EndMission), as its goals and card count.
        // curStage must be below Goals.Count; Completed stops further calls once the last goal is
        // met. While a stage's reward is unclaimed the next stage waits: Claim re-evaluates it.
        if (!ach.UnclaimedReward && ach.Goals[ach.curStage] <= ach.curAmount) {
            ach.UnclaimedReward = true;
            ach.UnclaimedStage = ach.curStage;
            ach.curStage++;
            if (ach.curStage == ach.Goals.Count) {
                ach.Completed = true;
            }
            // During a drive only a flag is raised; otherwise the popup opens right away.
            if (GameData.instance.GameStarted) {
                MenuManager.instance.NewAchievement = true;
            } else {
                MenuManager.instance.OpenAchievementPopup();
            }
            AnalyticsManager.instance.CreateEvent("Achievement", "Completed: " +ach.Name);
        }
    }
    public void Save() {
        foreach (Achievement a in Achievements) {
            PlayerPrefs.SetInt(a.Name + "curStage", a.curStage);
            PlayerPrefs.SetInt(a.Name + "curAmount", a.curAmount);
            PlayerPrefs.SetInt(a.Name + "Completed", a.Completed ? 1 : 0);
            PlayerPrefs.SetInt(a.Name + "UnclaimedReward", a.UnclaimedReward ? 1 : 0);
            PlayerPrefs.SetInt(a.Name + "UnclaimedStage", a.UnclaimedStage);
        }

    }
    /// <summary>
    /// Runs from Awake, so the inspector list must already hold every entry; a missing key yields a
    /// fresh zeroed state.
    /// </summary>
    public void Load() {
        foreach (Achievement a in Achievements) {
            a.curStage = PlayerPrefs.GetInt(a.Name + "curStage", 0);
            a.curAmount = PlayerPrefs.GetInt(a.Name + "curAmount", 0);
            a.Completed = PlayerPrefs.GetInt(a.Name + "Completed", 0) == 1;
            a.UnclaimedReward = PlayerPrefs.GetInt(a.Name + "UnclaimedReward", 0) == 1 ;
            a.UnclaimedStage = PlayerPrefs.GetInt(a.Name + "UnclaimedStage", 0);
        }
    }
}
