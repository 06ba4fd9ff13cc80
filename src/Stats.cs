using UnityEngine;

/// <summary>
/// A bus's shop data, performance ranges and upgrade progress. It sits on each bus prefab;
/// Database saves and loads Unlocked and the upgrade counters.
/// </summary>
public class Stats : MonoBehaviour
{
    public string Name;
    public bool Unlocked;

    /// <summary>
    /// Set while an employee drives this bus.
    /// </summary>
    public bool inUse;
    public Account.LicenseType licenseRequired;

    public int SoftCost;
    public int HardCost;
    public bool CanUpgrade;

    /// <summary>
    /// A bus that cannot be customised is sold only through the in-app pack named by BoughtByIAP.
    /// </summary>
    public bool CanCustomize;
    public string BoughtByIAP;

    /// <summary>
    /// Mission cash is multiplied by this; 1.25 pays 25% more.
    /// </summary>
    public float GoldMultiplier = 1;

    public float MaxFuel;

    /// <summary>
    /// Index of the horn sound; below 0 the bus has no horn.
    /// </summary>
    public int CarHorn;

    /// <summary>
    /// Each pair is the value at upgrade level 0 and the end of its range; a level adds a fifth of
    /// the range.
    /// </summary>
    public float MaxPowerStart, MaxPowerEnd;
    public float EngineInertiaStart, EngineInertiaEnd;
    public float TiresStart, TiresEnd;

    /// <summary>
    /// Upgrade levels, 0 to 4.
    /// </summary>
    public int EngineUpgradeCounter;
    public int TiresUpgradeCounter;
    public int ExhaustUpgradeCounter;

    /// <summary>
    /// Base upgrade prices; the garage multiplies them by the square of the next level.
    /// </summary>
    public int EngineSoftPrice, EngineHardPrice;
    public int TiresSoftPrice, TiresHardPrice;
    public int ExhaustSoftPrice, ExhaustHardPrice;
}
