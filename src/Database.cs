using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game data singleton: the bus and passenger prefabs, the dailies and the mission tuning values.
/// Bus progress and daily state are loaded from PlayerPrefs in Awake, before any Start reads them.
/// </summary>
public class Database : MonoBehaviour
{
    public static Database instance;

    /// <summary>
    /// Bus prefabs, indexed like Account.CurrentTruck; their Stats hold the saved progress.
    /// </summary>
    public List<Player> AllTrucks = new List<Player>();
    public List<Passengers> AllPassengers = new List<Passengers>();
    public List<DailyMission> AllDailies = new List<DailyMission>();

    public int maxPassengers;
    public int maxPassengersBusStop;
    public int maxBusStops;
    public int maxdistance;

    public float passengerXPReward;
    public float distanceXPReward;
    public float distanceReward;

    /// <summary>
    /// World units per kilometre shown on the mission cards.
    /// </summary>
    public float distanceHudOffset;

    /// <summary>
    /// Speed below which the bus counts as stopped at a bus stop.
    /// </summary>
    public float stopSpeedBusStop;

    void Awake()
    {
        instance = this;
        Load();
        LoadDailies();
    }

    /// <summary>
    /// Stores each bus's unlock and upgrade counters under its index.
    /// </summary>
    public void Save()
    {
        for (int i = 0; i < AllTrucks.Count; i++)
        {
            Stats stats = AllTrucks[i].myStats;
            PlayerPrefs.SetInt("TruckUnlocked" + i, stats.Unlocked ? 1 : 0);
            PlayerPrefs.SetInt("TruckEngine" + i, stats.EngineUpgradeCounter);
            PlayerPrefs.SetInt("TruckTires" + i, stats.TiresUpgradeCounter);
            PlayerPrefs.SetInt("TruckExhaust" + i, stats.ExhaustUpgradeCounter);
        }
    }

    /// <summary>
    /// A bus with nothing saved keeps the values set on its prefab.
    /// </summary>
    void Load()
    {
        for (int i = 0; i < AllTrucks.Count; i++)
        {
            Stats stats = AllTrucks[i].myStats;
            stats.Unlocked = PlayerPrefs.GetInt("TruckUnlocked" + i, stats.Unlocked ? 1 : 0) == 1;
            stats.EngineUpgradeCounter = PlayerPrefs.GetInt("TruckEngine" + i, stats.EngineUpgradeCounter);
            stats.TiresUpgradeCounter = PlayerPrefs.GetInt("TruckTires" + i, stats.TiresUpgradeCounter);
            stats.ExhaustUpgradeCounter = PlayerPrefs.GetInt("TruckExhaust" + i, stats.ExhaustUpgradeCounter);
        }
    }

    /// <summary>
    /// Stores each daily's day and its cooldown (started flag, day of year, seconds since midnight).
    /// </summary>
    public void SaveDailies()
    {
        for (int i = 0; i < AllDailies.Count; i++)
        {
            DailyMission daily = AllDailies[i];
            PlayerPrefs.SetInt("DailyCurrentDay" + i, daily.CurrentDay);
            PlayerPrefs.SetInt("DailyCooldownStarted" + i, daily.cooldownStarted ? 1 : 0);
            PlayerPrefs.SetInt("DailyCooldownStartDay" + i, daily.cooldownStartDay);
            PlayerPrefs.SetInt("DailyCooldownStartTime" + i, daily.cooldownStartTime);
        }
    }

    void LoadDailies()
    {
        for (int i = 0; i < AllDailies.Count; i++)
        {
            DailyMission daily = AllDailies[i];
            daily.CurrentDay = PlayerPrefs.GetInt("DailyCurrentDay" + i, daily.CurrentDay);
            daily.cooldownStarted = PlayerPrefs.GetInt("DailyCooldownStarted" + i, daily.cooldownStarted ? 1 : 0) == 1;
            daily.cooldownStartDay = PlayerPrefs.GetInt("DailyCooldownStartDay" + i, daily.cooldownStartDay);
            daily.cooldownStartTime = PlayerPrefs.GetInt("DailyCooldownStartTime" + i, daily.cooldownStartTime);
        }
    }
}
