/*
 * Holds the shared driving, mission and map state behind a static instance that is set whenever
 * the component is enabled. Each Update method stores its value first and then tells GPS, GPSMap,
 * InterfaceManager or MenuManager, so those listeners read the new value. Steering, speed, RPM and
 * throttle send no notice; readers such as Needle poll them through the getters. Fuel below 0.5
 * also opens the emergency fuel menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameData : MonoBehaviour
{
    public enum GameState
    {
        Realistic,
        Arcade,
        FreeRide,
        Demo
    }
    /// <summary>
    /// Reassigned in OnEnable, so the most recently enabled GameData is the one every other class
    /// reaches.
    /// </summary>
    public static GameData instance;

    public GameState gameState;
    public bool GameStarted;
    public bool IsTutorial;

    public RoadBlock curBlock;
    public int Hour;
    public int Minute;

    public float SteerInput;
    public float Speed;
    public float RPM;
    public float Throttle;
    public float Brake;
    public int Gear;


    public float Energy = -1;
    public float MaxEnergy;

    public float Fuel = -1;
    public float MaxFuel;

    public float Health = -1;
    public float MaxHealth;
    public float BusHealth;

    public float Happiness = 0.5f;
    public float MaxHappiness;

    public float MaxBrake;

    public RoadBlock startBlock;
    public RoadBlock endBlock;

    public List<MissionManager.Mission> GeneratedMissions = new List<MissionManager.Mission>();
    public List<MissionManager.Mission> GeneratedDailyMissions = new List<MissionManager.Mission>();

    public Player curPlayer;
    public Trailer curTrailer;
    public MissionManager.Mission curMission;
    public Location LastLocation;
    public Location BaseLocation;
    private void OnEnable()
    {
        instance = this;
    }

    /// <summary>
    /// The block is stored before GPS and GPSMap are told, because they read curBlock back from
    /// here; WorldManager.SetNewBlock calls this before it swaps the active road blocks.
    /// </summary>
    public void UpdateCurBlock(RoadBlock block)
    {
        curBlock = block;
        GPS.instance.CurBlockChanged();
        GPSMap.instance.CurBlockChanged();
    }

    public void UpdateTime(int hour, int minute)
    {
        Hour = hour;

        Minute = minute;
        InterfaceManager.instance.TimeChanged();
    }

    public void UpdateSteerInput(float input)
    {
        SteerInput = input;
    }

    public void UpdateSpeed(float input)
    {
        Speed = input;
    }

    public void UpdateRPM(float input)
    {
        RPM = input;
    }

    public void UpdateThrottle(float input)
    {
        Throttle = input;
    }

    public void UpdateBrake(float input)
    {
        Brake = input;
    }

    /// <summary>
    /// Of the driving inputs, only the gear change notifies the interface.
    /// </summary>
    public void UpdateGear(int input)
    {
        Gear = input;
        InterfaceManager.instance.GearChanged();
    }

    public float GetSteerInput()
    {
        return SteerInput;
    }
    public float GetSpeed()
    {
        return Speed;
    }
    public float GetRPM()
    {
        return RPM;
    }
    public float GetThrottle()
    {
        return Throttle;
    }
    public float GetBrake()
    {
        return Brake;
    }

    /// <summary>
    /// The interface is told about the new fuel value first. Every call with a value under 0.5, for
    /// example 0.4, opens the emergency fuel menu again.
    /// </summary>
    public void UpdateFuel(float fuel)
    {
        Fuel = fuel;
        InterfaceManager.instance.FuelChanged();
        if(fuel < 0.5f)
        {
            MenuManager.instance.OpenEmergencyFuel();
        }
    }

    public void UpdateMaxFuel(float fuel)
    {
        MaxFuel = fuel;
        InterfaceManager.instance.MaxFuelChanged();
    }

    public void UpdateHealth(float health)
    {
        Health = health;
        InterfaceManager.instance.HealthChanged();
    }

    public void UpdateMaxHealth(float health)
    {
        MaxHealth = health;
        InterfaceManager.instance.MaxHealthChanged();
    }


    /// <summary>
    /// Writes the same Brake field as UpdateBrake, but unlike UpdateBrake it also notifies the
    /// interface.
    /// </summary>
    public void UpdateBrakeSlider(float brake)
    {
        Brake = brake;
        InterfaceManager.instance.BrakeInputChanged();
    }
    public void UpdateMaxBrakeSlider(float brake)
    {
        MaxBrake = brake;
        InterfaceManager.instance.MaxBrakeInputChanged();
    }

    public void BrakeStrength()
    {

    }

    /// <summary>
    /// Both ends are stored before SetGPS runs, so the route is built from the new pair.
    /// </summary>
    public void UpdateGPSBlocks(RoadBlock start, RoadBlock end)
    {
        startBlock = start;
        endBlock = end;
        GPS.instance.SetGPS();
    }

    /// <summary>
    /// Unlike the other notifiers, this one checks that InterfaceManager exists first, so it can be
    /// called before the interface is loaded.
    /// </summary>
    public void UpdateTrailer(Trailer t)
    {
        curTrailer = t;
        if (InterfaceManager.instance)
        {
            InterfaceManager.instance.TrailerChanged();
        }
    }

    public void UpdateMission(MissionManager.Mission m)
    {
        curMission = m;
    }
    public void UpdateLastLocation(Location l)
    {
        LastLocation = l;
    }
}
