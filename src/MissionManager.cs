/*
 * Builds bus missions, runs the one in progress and closes it out. GenerateMissions and
 * GenerateDailies fill GameData's lists: they choose start and end locations from the world graph,
 * add pickup stops and then one drop-off stop through AddBusStopEnter and AddExitBusStop, and
 * price each mission in CalculateReward. StartMission stores the chosen mission in GameData and
 * arms its first stop. SetNextObjective then walks currentbusStop through busInfoList until the
 * list runs out, at which point it calls CompleteMission. CompleteMission and FailMission both go
 * through EndMission, which moves the last location to the mission's end, regenerates missions of
 * the same kind (daily or regular) and records play time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MissionManager : MonoBehaviour {

	#region Enums
	/// <summary>
	/// GenerateMissions makes three missions of each category in this order and passes 0 to 3 as
	/// the reward index.
	/// </summary>
	public enum MissionCategory {
		CityBus,
		CityBusNight,
		IntercityBus,
		IntercityBusNight
	};
	#endregion Enums

	#region SubClasses

	/// <summary>
	/// One mission: its locations, rewards and the ordered stops the bus visits. Pickup stops come
	/// first in busInfoList and the single drop-off stop comes last.
	/// </summary>
	[System.Serializable]
	public class Mission {
		public Transform spawnPosition;
	
		public Location startLocation;
	
		public Location endLocation;
	
		public Location cargoLocation;
	
		public MissionCategory curCategory;

		public int CargoClass = 0;
	
		public float MissionTime;
	
		public int Reward;
	
		public int XPReward;
	
		public int VideoReward;
	
		public float BreachFee;
	
		public float StartTime;
	
		public bool Completed;
	
		public int Penalty;
	
		public int Distance;
	
		public bool isDaily;
	
		public DailyMission curDaily;
	
		public GameObject curTrailer;
	
		/// <summary>
		/// Index into busInfoList of the stop being served. SetNextObjective advances it and
		/// ResetMission sets it back to 0.
		/// </summary>
		public int currentbusStop;

		public List<BusInfo> busInfoList = new List<BusInfo>();
	
		/// <summary>
		/// Sum of spawnAmount over the pickup stops. AddBusStopEnter keeps it at or below
		/// Database.maxPassengers.
		/// </summary>
		public int totalPassenger;

		/// <summary>
		/// Stays -1 except on dailies, which get 2, 3 or 4.
		/// </summary>
		public int WithTruck = -1;
	
		/// <summary>
		/// Plan for one stop. Its values are copied onto the scene BusStop only when that stop
		/// becomes the active one, because the BusStop objects belong to the locations and are
		/// reused across missions.
		/// </summary>
		public class BusInfo {
			public BusStop busStop;

			public Location location;

			public int spawnAmount;

			/// <summary>
			/// True for pickup stops, false for the drop-off stop.
			/// </summary>
			public bool enterBus;
		}

		/// <summary>
		/// Hides every stop of this mission and destroys its trailer, so the mission can be started
		/// again from its first stop.
		/// </summary>
		public void ResetMission() {
			currentbusStop = 0;
			foreach ( BusInfo busInfo in busInfoList ) {
				busInfo.busStop.gameObject.SetActive(false);
			}
			if ( curTrailer != null ) {
				Destroy( curTrailer );
			}
		}

	}
	#endregion SubClasses

	#region Variables
	public static MissionManager instance;
	public List<string> MissionDescriptions = new List<string>();
	public GameObject TrailerParkingSpot;

	/// <summary>
	/// Wall-clock minutes since midnight at StartMission, read back by EndMission.
	/// </summary>
	private int startTime;		
	#endregion Variables

	#region Methods
	void OnEnable() {
		instance = this;
	}

    private void Update()
    {
		// Editor-only shortcut that finishes the current mission at once.
		if ( Application.isEditor && Input.GetKeyDown( KeyCode.C ) ) {
			CompleteMission();			
		}
    }

    /// <summary>
    /// Both generators call this before building new missions, so stop state left from earlier
    /// routes is cleared.
    /// </summary>
    public void ResetAllBusStops()
    {
        foreach ( Location location in WorldManager.instance.Locations )
        {
            foreach ( BusStop busStop in location.busStop )
            {
                if ( busStop != null ) { busStop.ResetBusStop(); }
            }
        }
    }

	public void SetNextObjective() {
		Mission mission = GameData.instance.curMission;
		// The stop just served is hidden before the index moves on.
		mission.busInfoList[mission.currentbusStop].busStop.gameObject.SetActive( false );
		if ( mission.currentbusStop + 1 < mission.busInfoList.Count ) {
			mission.currentbusStop++;
			Mission.BusInfo nextBusStop = mission.busInfoList[mission.currentbusStop];
			// The plan's values go onto the shared scene stop before it is shown, so it spawns the
			// right passenger count and knows whether passengers board or leave.
			nextBusStop.busStop.enterBus = nextBusStop.enterBus;
			nextBusStop.busStop.spawn.total = nextBusStop.spawnAmount;
			mission.busInfoList[mission.currentbusStop].busStop.gameObject.SetActive( true );
			InterfaceManager.instance.HideBusDoorButton();
			GPS.instance.ResetGPS();
			// Icons are cleared before the next stop's are placed (the other way round hid them at once).
			GPSMap.instance.ResetGPSMap();
			GPSMap.instance.CheckLocations( GameData.instance.curBlock, true );
			if ( nextBusStop.busStop.roadBlock != null ) {
				GameData.instance.UpdateGPSBlocks( GameData.instance.curBlock, nextBusStop.busStop.roadBlock );
			} else {
				Debug.Log( nextBusStop.busStop + "roadBlock is NULL" );
			}
		} else {
			// Past the last entry, which is the drop-off stop, the mission is done.
			CompleteMission();
		}
	}

	/// <summary>
	/// In the tutorial the tutorial's end stop is always returned, whatever the mission holds.
	/// Otherwise the result is null when there is no mission or the index has run past the list.
	/// </summary>
	public BusStop GetCurrentBusStop() {
		var busInfo = GetCurrentBusInfo();
		if ( GameData.instance.IsTutorial ) {
			return TutorialManager.instance.BusStopEnd;
		}

		if ( busInfo != null ) {
			return busInfo.busStop;
		} else {
			return null;
		}
	}

	public Mission.BusInfo GetCurrentBusInfo() {
		Mission mission = GameData.instance.curMission;
		if ( mission != null && mission.currentbusStop < mission.busInfoList.Count ) {
			return mission.busInfoList[mission.currentbusStop];
		} else {
			return null;
		}
	}

	/// <summary>
	/// Adds one pickup stop at the location, chosen at random from its stops not yet used by this
	/// mission. Returns false when the bus is full or no free stop is left, which the intercity
	/// generator uses to stop adding.
	/// </summary>
	bool AddBusStopEnter( ref Mission mission, Location location ) {
		if ( mission.totalPassenger < Database.instance.maxPassengers ) {
			// Only logs. With no stops the free list stays empty and the method returns false.
			if ( location.busStop.Length == 0 ) {
				Debug.LogError( location.name + " Does not have a bus stop assigned" );
			}
			List<BusStop> possibleStops = new List<BusStop>();
			foreach ( BusStop busStop1 in location.busStop ) {
				if ( mission.busInfoList.Find( delegate(Mission.BusInfo a) { return a.busStop == busStop1; } ) == null ) {
					possibleStops.Add( busStop1 );
				}
			}

			if ( possibleStops.Count == 0 ) {
				return false;
			}

			// With maxPassengers 30 and 25 already booked, a draw of 8 is cut to 5, so
			// totalPassenger ends at exactly 30.
			int amount = Mathf.RoundToInt( UnityEngine.Random.Range( 2, Database.instance.maxPassengersBusStop ) );
			if ( mission.totalPassenger + amount > Database.instance.maxPassengers ) {
				amount = Database.instance.maxPassengers - mission.totalPassenger;
			}

			Mission.BusInfo busInfoToAdd = new Mission.BusInfo();
			// Integer Range excludes the top, so any free stop may be drawn.
			busInfoToAdd.busStop = possibleStops[ Mathf.RoundToInt( UnityEngine.Random.Range( 0, possibleStops.Count ) ) ];
			busInfoToAdd.enterBus = true;
			busInfoToAdd.spawnAmount = amount;
			busInfoToAdd.location = location;
			mission.totalPassenger += busInfoToAdd.spawnAmount;
			// The first pickup stop also decides where the bus spawns.
			if ( mission.busInfoList.Count == 0 ) {
				mission.spawnPosition = busInfoToAdd.busStop.spawnPosition;
			}
			mission.busInfoList.Add( busInfoToAdd );


			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Adds the drop-off stop at the location, preferring a stop not already in the mission. When
	/// every stop is taken it uses the location's first stop. It always returns true.
	/// </summary>
	bool AddExitBusStop( ref Mission mission, Location location ) {
		List<BusStop> possibleStops = new List<BusStop>();
		foreach ( BusStop busStop1 in location.busStop ) {
			if ( mission.busInfoList.Find( delegate(Mission.BusInfo a) { return a.busStop == busStop1; } ) == null ) {
				possibleStops.Add( busStop1 );
			}
		}

		int rand = 0;
		if ( possibleStops.Count != 0 ) {
			rand = Mathf.RoundToInt( UnityEngine.Random.Range( 0, possibleStops.Count ) );
		} 

		Mission.BusInfo busInfoToAdd = new Mission.BusInfo();
		busInfoToAdd.busStop = possibleStops.Count != 0 ? possibleStops[ rand ] : location.busStop[ rand ];
		busInfoToAdd.enterBus = false;
		busInfoToAdd.location = location;
		mission.busInfoList.Add( busInfoToAdd );

		return true;
	}

	/// <summary>
	/// Fills Distance, XPReward, Reward, VideoReward and BreachFee. Distance is the path from the
	/// start location, through each stop in list order, to the end location.
	/// </summary>
	void CalculateReward( ref Mission mission, int index, bool isDaily = false, int rewardModifier = 1 ) {
		int license = (int)Account.instance.License;
		//Set distance
		float totalDist = 0;
		// Needs at least one entry in busInfoList. Every generator adds the drop-off stop before
		// calling here.
		totalDist += ( mission.startLocation.transform.position - mission.busInfoList[ 0 ].busStop.transform.position ).magnitude;
		for ( int i = 0; i < mission.busInfoList.Count - 1; i++ ) {
			totalDist += ( mission.busInfoList[ i ].busStop.transform.position - mission.busInfoList[ i + 1 ].busStop.transform.position ).magnitude;
		}
		totalDist += ( mission.busInfoList[ mission.busInfoList.Count - 1 ].busStop.transform.position - mission.endLocation.transform.position ).magnitude;
		mission.Distance = Mathf.RoundToInt( totalDist );

		//Set rewards
		float rewardDollars = 0;		

		// calcDist is the distance scaled by Database.maxdistance, and both distance rewards use
		// it.
		float calcDist = Mathf.Clamp( mission.Distance / Database.instance.maxdistance, 0, Database.instance.maxdistance );
		if ( isDaily ) {
			// Daily XP grows steeply with the slot: index 0 gives 50, index 1 gives 2500 and index
			// 2 gives 125000.
			mission.XPReward = Mathf.RoundToInt( Mathf.Pow( 50, index + 1 ) );
			DailyMission daily = Database.instance.AllDailies[index];

			// A daily pays the fixed amount for its current day, not a distance-based sum.
			rewardDollars = daily.Rewards[daily.CurrentDay];	
			
			mission.Reward = Mathf.RoundToInt( rewardDollars );
		} else {
			// XP is a base amount, plus up to passengerXPReward for a full bus, plus the distance
			// share. The total is multiplied by player level plus one and then divided by the
			// category's modifier.
			float rewardXP = Constants.instance.BaseXPReward;
			rewardXP += ( Mathf.Clamp01( mission.totalPassenger / (float)Database.instance.maxPassengers ) * Database.instance.passengerXPReward );

			rewardXP += calcDist * Database.instance.distanceXPReward;

			rewardXP *= ( Account.instance.PlayerLevel + 1 );

			rewardXP /= rewardModifier;

			mission.XPReward = Mathf.RoundToInt( rewardXP );

			// Example: BaseRewards[index] 100, license 1, calcDist 0 and level 0 gives 100*2 =
			// 200, then *1 = 200, then 200/4*2 = 100 dollars.
			rewardDollars = Constants.instance.BaseRewards[index] * ( license + 1 );
			rewardDollars += calcDist * Database.instance.distanceReward;

			rewardDollars *= ( Account.instance.PlayerLevel + 1 );

			rewardDollars = rewardDollars / 4 * ( license + 1 );

			rewardXP /= rewardModifier;

			mission.Reward = Mathf.RoundToInt( rewardDollars );

		}

		// The video reward is half the dollar reward on both paths.
		mission.VideoReward = Mathf.RoundToInt( rewardDollars / 2 );
		mission.BreachFee = 25.0f;
	}

	/// <summary>
	/// Replaces the regular list with twelve missions. City day, city night, intercity day and
	/// intercity night use reward modifiers 4, 3, 2 and 1.
	/// </summary>
	public void GenerateMissions() {
		ResetAllBusStops();
		GameData.instance.GeneratedMissions.Clear();
		for ( int i = 0; i < 3; i++ ) {
			Mission m = GenerateCityBusMissions( 0, 4 );
			m.curCategory = MissionCategory.CityBus;
			GameData.instance.GeneratedMissions.Add( m );
		}

		for ( int i = 0; i < 3; i++ ) {
			Mission m = GenerateCityBusMissions( 1, 3 );
			m.curCategory = MissionCategory.CityBusNight;
			GameData.instance.GeneratedMissions.Add( m );
		}

		for ( int i = 0; i < 3; i++ ) {
			Mission m = GenerateIntercityBusMissions( 2, 2 );
			m.curCategory = MissionCategory.IntercityBus;
			GameData.instance.GeneratedMissions.Add( m );
		}

		for ( int i = 0; i < 3; i++ ) {
			Mission m = GenerateIntercityBusMissions( 3, 1 );
			m.curCategory = MissionCategory.IntercityBusNight;
			GameData.instance.GeneratedMissions.Add( m );
		}
	}

	public Mission GenerateIntercityBusMissions( int index, int rewardModifier ) {
		Mission mission = new Mission();
		Location nextStartLocation = GameData.instance.LastLocation;
		int businessRange = Account.instance.BusinessRange;
		// The start is a random member of the last location's connection group at index
		// BusinessRange. The end is drawn from the same-index group of that start.
		nextStartLocation = nextStartLocation.Connections[businessRange].Connections[UnityEngine.Random.Range( 0, nextStartLocation.Connections[businessRange].Connections.Count )];
		Location nextEndLocation = nextStartLocation.Connections[businessRange].Connections[UnityEngine.Random.Range( 0, nextStartLocation.Connections[businessRange].Connections.Count )];

		mission.startLocation = nextStartLocation;

		//Create Enter BusStops
		for ( int i = 0; i < Mathf.RoundToInt( UnityEngine.Random.Range( 1, businessRange + 1 ) ); i++ ) {
			if ( !AddBusStopEnter( ref mission, nextStartLocation ) ) {
				break;
			}
		}

		AddExitBusStop( ref mission, nextEndLocation );

		mission.endLocation = nextEndLocation;

		mission.CargoClass = (int)Account.instance.License;
		CalculateReward( ref mission, index, false, rewardModifier );
		return mission;
	}

	/// <summary>
	/// Start and end are the same location, so pickups and drop-off all lie within one place. The
	/// license level selects the connection group used to find it.
	/// </summary>
	public Mission GenerateCityBusMissions( int index, int rewardModifier ) {
		Mission mission = new Mission();
		Location nextStartLocation = GameData.instance.LastLocation;

		int license = (int)Account.instance.License;
		nextStartLocation = nextStartLocation.Connections[license].Connections[UnityEngine.Random.Range( 0, nextStartLocation.Connections[license].Connections.Count )];
		Location nextEndLocation = nextStartLocation;

		mission.startLocation = nextStartLocation;

		//Create Enter BusStops
		int maxAmount = Mathf.Clamp( Account.instance.PlayerLevel - 7, 1, Database.instance.maxBusStops );
		for ( int i = 0; i < Mathf.RoundToInt( UnityEngine.Random.Range( 1, maxAmount ) ); i++ ) {
			AddBusStopEnter( ref mission, nextStartLocation );
		}

		//Create Exit BusStops
		AddExitBusStop( ref mission, nextStartLocation );

		mission.endLocation = nextEndLocation;

		mission.CargoClass = (int)Account.instance.License;
		CalculateReward( ref mission, index, false, rewardModifier );
		return mission;
	}

	/// <summary>
	/// Replaces the daily list with three missions, one for each entry 0 to 2 of
	/// Database.AllDailies. Each runs from a random location to the nearest other location.
	/// </summary>
	public void GenerateDailies() {
		ResetAllBusStops();
        GameData.instance.GeneratedDailyMissions.Clear();
		for ( int i = 0; i < 3; i++ ) {
            int rand = UnityEngine.Random.Range( 0, Mathf.RoundToInt( UnityEngine.Random.Range( 0, WorldManager.instance.Locations.Count - 1 ) ) );
            Location sLoc = WorldManager.instance.Locations[rand];
            Location eLoc = sLoc;
            float closestDist = float.MaxValue;
            for ( int loc = 0; loc < WorldManager.instance.Locations.Count; loc++ ) {
                // Squared distances are enough to find the nearest location. The start itself is
                // skipped, so if it is the only location eLoc stays equal to it.
                float curDist = Vector3.SqrMagnitude( sLoc.transform.position - WorldManager.instance.Locations[loc].transform.position );
                if ( curDist < closestDist && sLoc != WorldManager.instance.Locations[loc] ) {
                    closestDist = curDist;
                    eLoc = WorldManager.instance.Locations[loc];
                }
            }

            Mission m = new Mission();
            DailyMission d = Database.instance.AllDailies[i];
			int reward = d.Rewards[d.CurrentDay];
			m.curDaily = d;
			m.startLocation = sLoc;
			// License 0 caps pickup stops at 1, and license 3 or above caps them at 4.
			int maxAmount = Mathf.Clamp( (int)Account.instance.License + 1, 1, 4 );

			for ( int j = 0; j < Mathf.RoundToInt( UnityEngine.Random.Range( 1, maxAmount ) ); j++ ) {
                AddBusStopEnter( ref m, sLoc );
			}

			AddExitBusStop( ref m, eLoc );

			m.endLocation = eLoc;
			m.CargoClass = i;
			CalculateReward( ref m, i, true, 1 );
			// Integer Range excludes its top, so this gives 2, 3 or 4.
			m.WithTruck = UnityEngine.Random.Range( 2, 5 );
			m.curCategory = MissionCategory.IntercityBus;
			m.isDaily = true;
			GameData.instance.GeneratedDailyMissions.Add( m );
		}
	}

	/// <summary>
	/// Shows the world and the start block, makes the mission current, arms its first stop and
	/// starts the game.
	/// </summary>
	public void StartMission( Mission m ) {
		//Logic for starting mission here		
		if ( GameManager.instance.world != null ) {
			GameManager.instance.world.SetActive( true );
		}

		if ( m.startLocation.myBlock != null ) {
			m.startLocation.myBlock.gameObject.SetActive( true );
		}

		// The mission becomes GameData's current one before its first stop is armed, because
		// GetCurrentBusInfo and SetNextObjective read it from there.
		GameData.instance.UpdateMission( m );

		// The first stop gets its passenger count and boarding flag the same way SetNextObjective
		// sets up later stops.
		Mission.BusInfo busStart = m.busInfoList[m.currentbusStop];
		busStart.busStop.spawn.total = m.busInfoList[m.currentbusStop].spawnAmount;
		busStart.busStop.enterBus = m.busInfoList[m.currentbusStop].enterBus;
		busStart.busStop.gameObject.SetActive( true );
		if ( busStart.busStop.roadBlock == null ) {
			Debug.Log( busStart.busStop + "roadBlock is NULL" );
		}
		GameManager.instance.StartGame();	

		// Minutes since midnight; EndMission adds a day to a mission that crosses midnight.
		startTime = DateTime.Now.Hour * 60 + DateTime.Now.Minute;	
		AnalyticsManager.instance.CreateEvent("Mission", "Start: " + (m.isDaily ? "Daily: " + m.curDaily.CurrentDay + ", Class: " + m.curDaily.licenseRequired : m.curCategory.ToString()));
		
	}

	public void CompleteMission() {		
		// Set before EndMission runs. The achievement calls below still read curMission, which
		// EndMission does not replace.
		GameData.instance.curMission.Completed = true;
		EndMission();
		if ( GameData.instance.curMission.isDaily ) {
			AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.DailyMission, 1);			
		} else {
			AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.CompleteMission, 1);
		}

		// Adds the route length computed in CalculateReward to the distance-driven achievement.
		AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.DriveDistance, GameData.instance.curMission.Distance);
	}

	public void FailMission() {		
		GameData.instance.curMission.Completed = false;
		EndMission();
	}

	public void EndMission() {
		// The next batch of missions starts from where this one ended, so the last location is
		// updated before regeneration.
		GameData.instance.UpdateLastLocation( GameData.instance.curMission.endLocation );

		if ( GameData.instance.curMission.isDaily ) {
			GenerateDailies();
		} else {
			GenerateMissions();
		}

		Mission curMission = GameData.instance.curMission;
		// Runs after regeneration. The trailer stays with the finished mission until here.
		if ( curMission != null ) { Destroy( curMission.curTrailer ); }
		EndScreen.instance.ShowEndScreen();
		int totalMinutes = DateTime.Now.Hour * 60 + DateTime.Now.Minute;

		// Example: started at 23:50 (1430) and ended at 00:20 (20) gives -1410, plus 1440 makes 30
		// minutes.
		int total = totalMinutes - startTime;
		if ( total < 0 ) { total += 24 * 60; }
		AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.PlayTime, total);
		Account.instance.Save();
	}	

	#endregion Methods
}
