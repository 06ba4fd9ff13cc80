// World jobs (J13–J15): GPS and maps, world blocks and traffic, time of day.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class WorldTests : DriveTest
	{
		static RoadBlock Block(string name) { return Find(name).GetComponent<RoadBlock>(); }

		/// <summary>Each block of the route is connected to the one before it.</summary>
		static void AssertConnected(List<RoadBlock> route)
		{
			for (int i = 0; i + 1 < route.Count; i++) Assert.Contains(route[i + 1], route[i].RoadBlockConnections);
		}

		static Vector3 Flat(Vector3 v, float scale) { return new Vector3(v.x, v.z, 0) * scale; }

		static void AssertNear(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).magnitude < 0.5f, "expected " + expected + ", was " + actual);
		}

		[Fact]
		public void J13_TheGpsLeadsToTheStopAndReroutesAndTheMapsFollowTheBus()
		{
			StartMissionOfType(2, ("licenseType", 2));   // intercity needs the C licence
			BoardPassengers();   // the exit stop is in the next town
			Run("wait 1");
			BusStop stop = MissionManager.instance.GetCurrentBusStop();
			List<RoadBlock> route = GPS.instance.fastestRoute;
			Assert.Equal(GameData.instance.curBlock, route[0]);
			Assert.Equal(stop.roadBlock, route.Last());
			AssertConnected(route);
			// The line is drawn through the current block's node lines, 5 units up.
			LineRenderer line = GPS.instance.lineRenderer;
			Assert.True(line.gameObject.activeSelf && line.positionCount > 0);   // cut at the node nearest the next stop: one node or more
			for (int i = 0; i < line.positionCount; i++)
				Assert.Contains(route[0].myNodeNetwork.Nodes, n => (n.transform.position + Vector3.up * 5 - line.GetPosition(i)).sqrMagnitude < 0.01f);

			// The minimap keeps the bus in the middle (100 world units to half the 256-pixel map) and marks the stop.
			GPSMap map = GPSMap.instance;
			Vector3 fromPivot = Bus.transform.position - route[0].Pivot.position;
			AssertNear(Flat(fromPivot, 128f / 100f), map.mapContainer.localPosition);
			Assert.True(map.CargoPickupIcon.gameObject.activeSelf);
			AssertNear(Flat(route[0].Pivot.position - stop.transform.position, 256f / 200f), map.CargoPickupIcon.localPosition);

			// The world map: a tile per block, the pickup marker at the stop and the bus, 20 pixels per block.
			Run("call InterfaceManager.OpenWorldMap");
			Run("wait 1");
			WorldMap world = UnityEngine.Object.FindObjectOfType<WorldMap>();
			Assert.Equal(WorldManager.instance.AllBlocks.Count(b => b.name.StartsWith("Block_")), world.Tiles.Count);
			Assert.True(world.GasStationIcons.All(i => i.gameObject.activeSelf) && !world.GasStation.gameObject.activeSelf);   // the icons, not their template
			Assert.True(world.MissionPickup.gameObject.activeSelf);
			AssertNear(Flat(stop.transform.position, 20f / 200f), world.MissionPickup.rectTransform.localPosition);
			AssertNear(Flat(Bus.transform.position, 20f / 200f), world.Player.localPosition);
			Run("call WorldMap.CloseWorldMap");

			// Off the route the way is found again from where the bus is.
			RoadBlock off = WorldManager.instance.AllBlocks.First(b => b.name.StartsWith("Block_") && !route.Contains(b) && b.myGasStations.Count == 0);
			Run("goto " + off.name);
			Run("wait 2");
			route = GPS.instance.fastestRoute;
			Assert.Equal(off, route[0]);
			Assert.Equal(stop.roadBlock, route.Last());
			AssertConnected(route);
		}

		[Fact]
		public void InFreeRideTheWorldMapShowsTheDestinationsAndNoPickup()
		{
			StartFreeRide();
			Run("call InterfaceManager.OpenWorldMap");
			WorldMap world = UnityEngine.Object.FindObjectOfType<WorldMap>();
			Assert.False(world.MissionPickup.gameObject.activeSelf);
			Assert.All(world.LocationIcons, i => Assert.True(i.gameObject.activeSelf));
		}

		[Fact]
		public void ARealisticMissionRoutesFromTheBusInTheLastTownToTheFirstStop()
		{
			StartMission();   // the first stop is in another town
			List<RoadBlock> route = GPS.instance.fastestRoute;
			Assert.True(GPS.instance.lineRenderer.gameObject.activeSelf);
			Assert.Equal(GameData.instance.LastLocation.myBlock, route[0]);
			Assert.Equal(MissionManager.instance.GetCurrentBusStop().roadBlock, route.Last());
		}

		[Fact]
		public void TheNextMissionsLineStartsOnItsOwnNodeLineNotOnTheLastMissions()
		{
			StartMission();
			BoardPassengers();
			Run("goto stop");
			Run("call InterfaceManager.OnOpenBusButtonClick");
			Run("wait 6");
			Assert.True(GameData.instance.curMission.Completed);
			Run("call EndScreen.Claim");
			Run("wait 2");
			Run("call MenuManager.PlayRealistic");
			Run("call MissionScreen.SelectMissionType 0");
			Run("call MissionScreen.AcceptMission");
			Run("wait 1");
			// The line begins at the current block's entry node nearest the bus.
			Node nearest = GameData.instance.curBlock.myNodeNetwork.BeginNodes.OrderBy(n => (n.transform.position - Bus.transform.position).sqrMagnitude).First();
			AssertNear(nearest.transform.position + Vector3.up * 5, GPS.instance.lineRenderer.GetPosition(0));
		}

		[Fact]
		public void RouteFindingTakesAShortestWayOverTheBlocksAndTheMinimapShowsGasStations()
		{
			StartMission();
			GameData.instance.UpdateGPSBlocks(Block("Block_0_2"), Block("Block_5_1"));
			Run("wait 2");
			List<RoadBlock> route = GPS.instance.fastestRoute;
			Assert.Equal(7, route.Count);   // 5 blocks east and 1 south
			Assert.Equal("Block_5_1", route.Last().name);
			AssertConnected(route);

			// Next to the gas stations' block the minimap shows both of them.
			Run("goto Block_1_0");
			GPSMap map = GPSMap.instance;
			RoadBlock gas = Block("Block_1_1");
			Assert.True(map.GasStationIcon.gameObject.activeSelf && map.GasStationIcon2.gameObject.activeSelf);
			AssertNear(Flat(Block("Block_1_0").Pivot.position - gas.myGasStations[0].transform.position, 256f / 200f), map.GasStationIcon.localPosition);
		}

		/// <summary>Closes the road between two blocks both ways ("Block_0_1-Block_1_1").</summary>
		static void Close(string road)
		{
			string[] ends = road.Split('-');
			Block(ends[0]).RoadBlockConnections.Remove(Block(ends[1]));
			Block(ends[1]).RoadBlockConnections.Remove(Block(ends[0]));
		}

		[Theory]
		[InlineData("Block_0_0", "Block_1_1", 3, "Block_0_1-Block_1_1")]                         // of the tied first steps, the one north must not turn back
		[InlineData("Block_2_2", "Block_2_0", 5, "Block_1_0-Block_1_1 Block_2_1-Block_2_2")]     // round the closed roads one column west and back
		[InlineData("Block_0_2", "Block_0_0", 1, "Block_0_0-Block_0_1 Block_0_1-Block_1_1")]     // straight into a dead end: the search ends there
		public void RouteFindingGoesRoundClosedRoadsAndEndsAtADeadEnd(string from, string to, int blocks, string closed)
		{
			StartMission();
			foreach (string road in closed.Split(' ')) Close(road);
			GameData.instance.UpdateGPSBlocks(Block(from), Block(to));
			Run("wait 2");
			List<RoadBlock> route = GPS.instance.fastestRoute;
			Assert.False(GPSMap.instance.CalculatingGPS.activeSelf);
			Assert.Equal(blocks, route.Count);
			Assert.Equal(from, route[0].name);
			AssertConnected(route);
		}

		[Fact]
		public void ABlockChangeWhileTheRouteIsWorkedOutRoutesFromTheNewBlockAlone()
		{
			StartMission();
			Run("goto Block_2_1");
			Run("wait 2");
			GameData.instance.UpdateGPSBlocks(Block("Block_2_1"), Block("Block_5_1"));
			Run("goto Block_0_1");
			Run("call WorldManager.SetWorld");   // the block check finds the bus two blocks west
			Run("wait 2");
			List<RoadBlock> route = GPS.instance.fastestRoute;
			Assert.Equal("Block_0_1", route[0].name);
			Assert.Equal("Block_5_1", route.Last().name);
			AssertConnected(route);
		}

		[Fact]
		public void J14_BlocksNearTheBusAreActiveAndTrafficDrivesBrakesAndDespawns()
		{
			StartFreeRide(("CurrentTime", 22 * 60));
			Assert.True(GameData.instance.curBlock.Lights.All(l => l.activeSelf));   // street lights at night

			int most = 0;
			for (int i = 0; i < 20; i++)
			{
				Run("wait 1");
				most = Math.Max(most, UnityEngine.Object.FindObjectsOfType<NPC>().Length);
			}
			Assert.InRange(most, 1, WorldManager.instance.Density);

			// A car goes from node to node.
			NPC car = UnityEngine.Object.FindObjectsOfType<NPC>().OrderBy(n => (n.transform.position - Bus.transform.position).sqrMagnitude).First();
			Node next = car.toPoint;
			Run("wait 8");
			Assert.NotEqual(next, car.toPoint);

			// It stops for the bus standing in its way.
			Bus.transform.position = car.transform.position + car.transform.forward * 15f;
			Bus.transform.rotation = car.transform.rotation;
			Run("wait 3");
			Vector3 stopped = car.transform.position;
			Run("wait 1");
			AssertNear(stopped, car.transform.position);

			// Far along the country road the west side of the grid is hidden (towns stay), and the cars left
			// behind are taken away.
			Run("goto Block_5_1");
			Run("wait 10");
			Assert.False(Find("Block_0_1").activeSelf);
			Assert.True(Find("Block_0_0").activeSelf && Find("Block_3_1").activeSelf);
			Assert.True(car == null);

			// Off the map, over 200 units past the road's end, the bus keeps its block.
			Bus.transform.position += Vector3.right * 300f;
			Assert.DoesNotContain("Exception", Run("wait 1"));
			Assert.Equal("Block_5_1", GameData.instance.curBlock.name);
		}

		[Fact]
		public void PooledTrafficCarsAreHiddenWhenTheyDespawnAndDriveAgain()
		{
			StartFreeRide();
			Vector3 start = Bus.transform.position;
			Quaternion heading = Bus.transform.rotation;
			// The pools filled as in the inspector: one hidden car of each model.
			List<GameObject> pooled = SpawnManager.instance.NPCs.Select(model =>
			{
				GameObject car = (GameObject)UnityEngine.Object.Instantiate(model.Car, Vector3.zero, Quaternion.identity);
				car.SetActive(false);
				model.Pool.Add(car);
				return car;
			}).ToList();
			Run("wait 20");
			Assert.Contains(pooled, c => c.activeSelf);
			Run("goto Block_5_1");
			Run("wait 10");   // the cars left behind despawn: the pooled ones are hidden, not destroyed
			Assert.All(pooled, c => Assert.True(c != null && !c.activeSelf));
			Bus.transform.position = start;
			Bus.transform.rotation = heading;
			Run("wait 20");
			Assert.Contains(pooled, c => c.activeSelf);
		}

		[Fact]
		public void StreetLightsAreOffByDayWhenTheBlockIsSet()
		{
			StartFreeRide(("CurrentTime", 12 * 60));
			Assert.All(GameData.instance.curBlock.Lights, l => Assert.False(l.activeSelf));
		}

		[Fact]
		public void PassingABlocksCentreSwitchesToTheBlockAheadAndShowsItsLimit()
		{
			StartFreeRide();
			Run("goto SpeedingCamera");   // on Block_1_0 heading east
			Assert.Equal("Block_1_0", GameData.instance.curBlock.name);
			Run("hold 1 0 0 12");
			Assert.Equal("Block_2_0", GameData.instance.curBlock.name);
			Assert.Equal("50", Screen("SpeedLimitSign/SpeedLimitText"));
		}

		/// <summary>One tick of the clock as a wall-clock second passes (the game reads DateTime.Now).</summary>
		static void TickOneSecond()
		{
			TimeManager tm = TimeManager.instance;
			typeof(TimeManager).GetField("lastSecond", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tm, (DateTime.Now.Second + 59) % 60);
			typeof(TimeManager).GetMethod("ProgressTime", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tm, null);
		}

		[Fact]
		public void J15_TheClockAdvancesTheSunLightAndFogFollowAndQuittingSavesTheTime()
		{
			StartFreeRide(("CurrentTime", 17 * 60 + 58));
			GameData.instance.UpdateTime(17, 58);
			TimeManager.instance.InitSun();
			TickOneSecond();   // 30 seconds an hour: 2 minutes a second
			Assert.Equal("18:00", Screen("TimeWindow/Time"));
			Run("wait 1.2");
			float hour = GameData.instance.Hour + GameData.instance.Minute / 60f;
			Assert.InRange(hour, 18f, 18.1f);
			Assert.InRange(Mathf.DeltaAngle(0, TimeManager.instance.Sun.eulerAngles.z), 89.5f, hour * 15f - 180f + 0.1f);   // 15° an hour from -180° at midnight
			Assert.Equal(0.1f, TimeManager.instance.SunLight.intensity, 2);   // 6 hours from noon: the minimum
			Assert.Equal(30f, RenderSettings.fogStartDistance, 0);   // the end of the afternoon's fog

			Run("call MenuManager.CloseToMenu");
			Run("wait 1");
			Assert.Equal(GameData.instance.Hour * 60 + GameData.instance.Minute, PlayerPrefs.GetInt("CurrentTime"));
			Assert.InRange(PlayerPrefs.GetInt("CurrentTime"), 18 * 60, 18 * 60 + 6);
		}

		[Theory]
		[InlineData(1, 6, 30, 7, 10, 32.4f)]   // the morning from 6:30: at 7:10, 40 of its 330 minutes in
		[InlineData(0, 1, 0, 0, 30, 20f)]      // the night from 1:00: at 0:30 its fog waits at its start
		public void TheFogPeriodIsFoundByTheTimeInMinutes(int period, int startHour, int startMinute, int hour, int minute, float fogStart)
		{
			StartFreeRide();
			List<TimeManager.TimePeriod> timeLine = TimeManager.instance.TimeLine;
			timeLine[period].TimeStart = new Vector2(startHour, startMinute);
			if (period > 0) timeLine[period - 1].TimeEnd = timeLine[period].TimeStart;
			GameData.instance.UpdateTime(hour, minute);
			TimeManager.instance.InitSun();
			Assert.Equal(fogStart, RenderSettings.fogStartDistance, 1);
			TickOneSecond();
		}

		[Theory]
		[InlineData(9, 30, "09:32")]
		[InlineData(23, 59, "00:01")]    // the hour wraps at midnight
		public void TheClockAddsMinutesAndWrapsAtMidnight(int hour, int minute, string shown)
		{
			StartFreeRide();
			GameData.instance.UpdateTime(hour, minute);
			TickOneSecond();
			Assert.Equal(shown, Screen("TimeWindow/Time"));
		}

		[Theory]
		[InlineData(9, 30, 0.625f)]   // 3 hours from noon, minutes brighten the morning
		[InlineData(15, 30, 0.475f)]  // and darken the afternoon
		[InlineData(2, 0, 0.1f)]      // night stays at the minimum
		public void LightIntensityRisesTowardsNoon(int hour, int minute, float intensity)
		{
			StartFreeRide();
			GameData.instance.UpdateTime(hour, minute);
			Run("call TimeManager.SetIntensity");
			Assert.Equal(intensity, TimeManager.instance.SunLight.intensity, 3);
		}
	}
}
