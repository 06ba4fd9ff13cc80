// Career and daily missions (J2–J5) and the rules they rest on: generation and its locks, rewards, the end
// screen's payout and breach fee, the video bonus/refund, the daily cooldown, the bus stop's checks.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MissionTests : GameTest
	{
		/// <summary>
		/// Shortcuts to the current mission, the player cast to BusPlayer, and the mission screen.
		/// They are read on each use, so they follow a retry.
		/// </summary>
		static MissionManager.Mission Mission { get { return GameData.instance.curMission; } }
		static BusPlayer Bus { get { return (BusPlayer)GameData.instance.curPlayer; } }
		static MissionScreen Screen { get { return MissionScreen.instance; } }

		void Steps(params string[] lines)
		{
			foreach (string line in lines) Run(line);
		}

		/// <summary>Opens career (arcade: the bus starts beside its first stop) after the tutorial.</summary>
		void OpenCareer(params (string key, int value)[] prefs)
		{
			// Append adds the tutorial flag to whatever prefs the test passes.
			Start(prefs.Append(("TutorialCompleted", 1)).ToArray());
			Steps("call MenuManager.PlayArcade", "wait 1");
		}

		/// <summary>Career at night, the night city category open, its first mission accepted.</summary>
		void Accept(params (string key, int value)[] prefs)
		{
			// 22 × 60 is 22:00 in minutes, the night time that opens category 1.
			OpenCareer(prefs.Append(("CurrentTime", 22 * 60)).ToArray());
			Steps("call MissionScreen.SelectMissionType 1", "wait 1", "call MissionScreen.AcceptMission", "wait 1");
		}

		/// <summary>Drives to the current stop and opens the doors for a while.</summary>
		void OpenDoorsAtTheStop()
		{
			Steps("goto stop", "call InterfaceManager.OnOpenBusButtonClick", "wait 6");
		}

		// ------------------------------------------------------------ J2

		[Fact]
		public void J2_CareerListsTwelveMissionsAndTheCategoryShowsItsGoalsAndRewards()
		{
			// Bus 3 pays 1.5× cash. The bonus shown is half the reward cast to int, e.g. a 1000
			// reward shows "+ 500 Bonus".
			OpenCareer(("CurrentTruck", 3));   // Valley Coach: 1.5 × cash
			Assert.Equal(12, GameData.instance.GeneratedMissions.Count);
			Assert.Equal(new[] { false, true, true, true }, Screen.missionCards.Select(c => c.Locked.activeSelf));   // noon, class A
			Steps("call MissionScreen.SelectMissionType 0", "wait 1");
			MissionManager.Mission m = Screen.categoryCards[0].curMission;
			string screen = Run("show");
			Assert.Equal(MissionManager.MissionCategory.CityBus, m.curCategory);
			Assert.Contains("CategoryCard0/Destination: " + m.startLocation.name + " - " + m.endLocation.name, screen);
			Assert.Contains("PickupGoal: Total passengers <color=orange>" + m.totalPassenger + " to pick up", screen);
			Assert.Contains("CashReward: " + m.Reward + ",-", screen);
			Assert.Contains("XPReward: " + m.XPReward + " XP", screen);
			Assert.Contains("CashBonusReward: + " + (int)(m.Reward * 0.5f) + " Bonus", screen);
			// Going back must return to the list and hide the description.
			Steps("call MissionScreen.GoBack", "wait 1");
			Assert.True(Screen.MissionSelection.activeSelf);
			Assert.False(Screen.MissionDescription.activeSelf);
		}

		[Theory]
		[InlineData(12, Account.LicenseType.ClassA, "0")]
		[InlineData(22, Account.LicenseType.ClassA, "1")]
		[InlineData(22, Account.LicenseType.ClassC, "13")]
		[InlineData(12, Account.LicenseType.ClassC, "02")]
		public void CategoriesOpenByTimeOfDayAndIntercityNeedsClassC(int hour, Account.LicenseType licence, string open)
		{
			// The licence is stored as its enum number. open lists the indices of the open
			// categories, e.g. "02" at noon with class C.
			OpenCareer(("CurrentTime", hour * 60), ("licenseType", (int)licence));
			for (int i = 0; i < 4; i++)
			{
				bool expected = open.Contains(i.ToString());
				Assert.Equal(!expected, Screen.missionCards[i].Locked.activeSelf);
				// A locked category leaves the description hidden, so GoBack runs only when the
				// description opened.
				Steps("call MissionScreen.SelectMissionType " + i, "wait 0.5");
				Assert.Equal(expected, Screen.MissionDescription.activeSelf);
				if (expected) Steps("call MissionScreen.GoBack", "wait 0.5");
			}
		}

		[Fact]
		public void GeneratedRoutesBoardAtTheStartAndEndWithOneExitStop()
		{
			// Generation starts from location 0. Twelve missions split three to each of the four
			// categories.
			OpenCareer(("LastLocation", 0), ("PlayerLevel", 9));
			Location last = WorldManager.instance.Locations[0];
			Assert.Equal(new[] { 3, 3, 3, 3 }, Enum.GetValues(typeof(MissionManager.MissionCategory)).Cast<MissionManager.MissionCategory>()
				.Select(c => GameData.instance.GeneratedMissions.Count(m => m.curCategory == c)));
			foreach (MissionManager.Mission m in GameData.instance.GeneratedMissions)
			{
				// The last entry is the exit stop at the end location. Every earlier entry boards
				// at the start location, and their spawn amounts sum to the passenger total. All
				// stops in a route are distinct.
				MissionManager.Mission.BusInfo exit = m.busInfoList.Last();
				var boarding = m.busInfoList.Take(m.busInfoList.Count - 1).ToList();
				Assert.False(exit.enterBus);
				Assert.Contains(exit.busStop, m.endLocation.busStop);
				Assert.All(boarding, b => Assert.True(b.enterBus && m.startLocation.busStop.Contains(b.busStop)));
				Assert.Equal(m.totalPassenger, boarding.Sum(b => b.spawnAmount));
				Assert.Equal(boarding[0].busStop.spawnPosition, m.spawnPosition);
				Assert.Equal(m.busInfoList.Count, m.busInfoList.Select(b => b.busStop).Distinct().Count());
				// Categories up to CityBusNight in enum order are the two city categories.
				if (m.curCategory <= MissionManager.MissionCategory.CityBusNight)
				{
					// City rounds: one town next to the last one (class A), out and back.
					Assert.Same(m.startLocation, m.endLocation);
					Assert.Contains(m.startLocation, last.Connections[0].Connections);
				}
			}
		}

		[Fact]
		public void RewardsFollowRouteLengthLicenceAndLevelAndDailiesPayTheirDay()
		{
			OpenCareer(("PlayerLevel", 9), ("licenseType", 2), ("DailyCurrentDay1", 2));
			foreach (MissionManager.Mission m in GameData.instance.GeneratedMissions)
			{
				// Expected distance: start location to the first stop, then stop to stop in turn,
				// then the last stop to the end location, rounded to an int.
				float length = (m.startLocation.transform.position - m.busInfoList[0].busStop.transform.position).magnitude
					+ (m.busInfoList.Last().busStop.transform.position - m.endLocation.transform.position).magnitude;
				for (int i = 0; i + 1 < m.busInfoList.Count; i++)
					length += (m.busInfoList[i].busStop.transform.position - m.busInfoList[i + 1].busStop.transform.position).magnitude;
				Assert.Equal(Mathf.RoundToInt(length), m.Distance);
				Assert.Equal(25f, m.BreachFee);
				// The video reward is half the reward, within 1 to allow for rounding.
				Assert.Equal(Mathf.RoundToInt(m.Reward / 2f), m.VideoReward, 1f);
			}
			// Base 150 for the night city category, class C (× 3, twice), level 9 (× 10), a quarter: 3375 (under 1 km).
			Assert.All(GameData.instance.GeneratedMissions.Where(m => m.curCategory == MissionManager.MissionCategory.CityBusNight),
				m => Assert.Equal(3375, m.Reward));
			// DailyCurrentDay1 = 2 puts the second daily on its third day. Its video reward of 700
			// is half of 1400.
			MissionManager.Mission daily = GameData.instance.GeneratedDailyMissions[1];
			Assert.Equal(1400, daily.Reward);      // the second daily's third day
			Assert.Equal(2500, daily.XPReward);    // 50²
			Assert.Equal(700, daily.VideoReward);
		}

		// ------------------------------------------------------------ J3

		[Fact]
		public void J3_PassengersBoardThroughOpenDoorsAndLeavingAtTheExitStopCompletesTheMission()
		{
			Accept();
			// The bus starts at the mission's spawn position.
			BusStop first = MissionManager.instance.GetCurrentBusStop();
			Assert.Equal(Mission.spawnPosition.position, Bus.transform.position);
			Assert.True(InterfaceManager.instance.gameObject.activeInHierarchy);
			Assert.Same(first.roadBlock, GameData.instance.endBlock);   // the GPS routes to the stop
			Steps("goto stop", "wait 3");
			Assert.Equal(0, Bus.TotalPassengersInBus());   // the doors are shut: they wait outside
			// With the doors open for six seconds every passenger boards. The current stop stays
			// the first one until the doors shut.
			Steps("call InterfaceManager.OnOpenBusButtonClick", "wait 6");
			Assert.Equal(Mission.totalPassenger, Bus.TotalPassengersInBus());
			Assert.Same(first, MissionManager.instance.GetCurrentBusStop());   // doors still open
			// Shutting the doors moves the mission on to the exit stop and hides the first stop.
			Steps("call InterfaceManager.OnOpenBusButtonClick", "wait 0.1");
			BusStop exit = MissionManager.instance.GetCurrentBusStop();
			Assert.Same(Mission.busInfoList.Last().busStop, exit);
			Assert.False(first.gameObject.activeSelf);
			// At the exit stop all passengers leave, which completes the mission and shows the
			// success screen.
			OpenDoorsAtTheStop();
			Assert.Equal(0, Bus.TotalPassengersInBus());
			Assert.True(Mission.Completed);
			Assert.Contains("EndScreen/Success", Run("show"));
			Run("wait 3");   // those still walking off reach the hidden stop: back to the pool, not on its list
			Assert.Empty(exit.spawn.GetPassengers());
		}

		[Fact]
		public void APassengerSeatedThroughAttachToSeatCountsAsOnBoard()
		{
			Accept();
			// Takes the first passenger waiting at the current stop and seats it directly, without
			// a walk to the bus.
			Passengers p = MissionManager.instance.GetCurrentBusStop().spawn.GetPassengers()[0];
			Bus.AttachToSeat(Bus.passengerSeats[0], p);
			Assert.Equal(1, Bus.TotalPassengersInBus());
			Assert.True(Bus.AllPassengersAreInTheBus());
			Bus.CancelLoadPassengers();   // a load cancelled: the seated passenger stays
			Assert.Same(p, Bus.passengerSeats[0].passenger);
		}

		[Fact]
		public void APassengerAttachedToAnotherStopLeavesTheListOfItsOldStop()
		{
			Accept();
			AISpawn from = MissionManager.instance.GetCurrentBusStop().spawn, to = Mission.busInfoList.Last().busStop.spawn;
			Passengers p = from.GetPassengers()[0];
			// Attaching through a fresh spawn info moves the passenger, so it must appear on one
			// list only.
			to.AttachPassengersToSpawn(to.CreateSpawnInfo(), p);
			Assert.DoesNotContain(p, from.GetPassengers());
			Assert.Contains(p, to.GetPassengers());
		}

		[Theory]
		[InlineData(true, false)]
		[InlineData(false, true)]
		public void TheStopLoadsOnlyBelowTheStopSpeedAndFacingItsWay(bool fast, bool reversed)
		{
			Accept();
			// The fast case holds driving input so the bus is still moving. The reversed case
			// faces the bus against the stop's forward direction.
			if (fast) Run("hold 1 0 0 3");
			BusStop stop = MissionManager.instance.GetCurrentBusStop();
			Bus.transform.position = stop.transform.position;
			Bus.transform.rotation = reversed ? Quaternion.LookRotation(-stop.transform.forward) : stop.transform.rotation;
			Run("wait 0.2");
			// Speed is below the stop speed exactly when the case is not fast. Loading must start
			// in neither case, so every seat stays free. The turn-around icon shows only when the
			// bus is reversed.
			Assert.True(GameData.instance.GetSpeed() < Database.instance.stopSpeedBusStop != fast);
			Assert.Equal(Bus.TotalSeats(), Bus.AvailableSeats());   // nobody called to the doors
			Assert.Equal(reversed, InterfaceManager.instance.turnAroundIcon.activeSelf);
		}

		// ------------------------------------------------------------ J4

		[Fact]
		public void J4_EndScreenPaysRewardTimesGoldLessDamagePlusHappinessAndAddsXP()
		{
			// Ridge Liner (1.25 × cash); class C at level 9: the city mission pays 3375, its breach fee 33 × 25.
			Accept(("CurrentTruck", 2), ("licenseType", 2), ("PlayerLevel", 9), ("SoftCurrency", 1000), ("Experience", 0));
			// 40 damage charges 40% of the fee. A happiness of 7 is added straight to the cash.
			Run("call GameManager.GetDamage 40");
			Bus.GetComponent<PassengerManager>().GlobalPassengerHappiness = 7;
			int xp = Mission.XPReward;
			Steps("call MissionManager.CompleteMission", "wait 1");
			// 3375 × 1.25 = 4218, less 40% of the 825 fee (330), plus 7.
			Assert.Equal(1000 + 4218 - 330 + 7, Account.instance.SoftCurrency);
			// Experience started at 0, so it must equal the mission's XP reward.
			Assert.Equal(xp, Account.instance.Experience);
			string screen = Run("show");
			// The cash line shows 4218 - 330 = 3888, with the happiness bonus listed apart. Claim
			// then returns to the main menu and drops the player.
			Assert.Contains("EndScreen/CashReward: 3.888,-", screen);
			Assert.Contains("EndScreen/DamagePenalty: Damage Penalty: <color=orange>330,- </color>", screen);
			Assert.Contains("Happiness bonus: <color=orange>7,- </color>", screen);
			Assert.Contains("GoldTextBonus: 25% More cash!", screen);
			Assert.DoesNotContain("EndScreen/Failed", screen);
			Assert.Equal(1, PlayerPrefs.GetInt("CompleteMissioncurAmount"));
			Steps("call EndScreen.Claim", "wait 2");
			Assert.True(MenuManager.instance.MainMenu.activeSelf);
			Assert.Null(GameData.instance.curPlayer);
		}

		[Fact]
		public void AFailedMissionChargesTheBreachFeeAndItsVideoRefundsIt()
		{
			Accept(("licenseType", 2), ("PlayerLevel", 9), ("SoftCurrency", 1000));
			// 150 damage fails the mission and charges the whole 825 fee: 1000 - 825 = 175.
			Steps("call GameManager.GetDamage 150", "wait 1");   // below zero health: failed
			Assert.False(Mission.Completed);
			Assert.Equal(1000 - 825, Account.instance.SoftCurrency);
			string screen = Run("show");
			Assert.Contains("Damage Penalty: <color=orange>825,- </color>", screen);
			Assert.DoesNotContain("EndScreen/Success", screen);
			// The refund video returns the 825 and hides its own button.
			Steps("call EndScreen.WatchVideoPenalty", "wait 1");
			Assert.Equal(1000, Account.instance.SoftCurrency);
			Assert.False(MenuManager.instance.endScreen.VideoPenaltyButton.activeSelf);
			Steps("call EndScreen.Retry", "wait 2", "call GameManager.GetDamage 150", "wait 1");   // failed again: a refund on offer again
			Assert.True(MenuManager.instance.endScreen.VideoPenaltyButton.activeInHierarchy);
		}

		[Fact]
		public void RetryRestartsTheMissionFromItsFirstStopWithOneBus()
		{
			Accept(("licenseType", 2), ("PlayerLevel", 9));
			MissionManager.Mission mission = Mission;
			// Retry must reuse the same mission object, hide the end screen, leave one BusPlayer
			// in the scene and restore full health. Boarding then works again at the first stop.
			Steps("call GameManager.GetDamage 150", "wait 1", "call EndScreen.Retry", "wait 2");
			Assert.Same(mission, Mission);
			Assert.False(MenuManager.instance.endScreen.gameObject.activeSelf);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<BusPlayer>());
			Assert.Equal(GameData.instance.MaxHealth, GameData.instance.Health);
			OpenDoorsAtTheStop();
			Assert.True(Bus.TotalPassengersInBus() > 0);
		}

		[Fact]
		public void ACompletedMissionsVideoAddsTheVideoBonus()
		{
			Accept(("SoftCurrency", 0));
			// Starting from 0, the balance after completion is the payout. The video adds
			// VideoReward on top and shows it as "+N".
			Steps("call MissionManager.CompleteMission", "wait 1");
			int paid = Account.instance.SoftCurrency;
			Steps("call EndScreen.WatchVideoReward", "wait 1");
			Assert.Equal(paid + Mission.VideoReward, Account.instance.SoftCurrency);
			Assert.Equal("+" + Mission.VideoReward, MenuManager.instance.endScreen.RewardAddition.text);
			Assert.False(MenuManager.instance.endScreen.VideoRewardButton.activeSelf);
		}

		// ------------------------------------------------------------ J5

		[Fact]
		public void J5_ACompletedDailyAdvancesItsDayAndItsCardShowsTheHourCooldown()
		{
			// The second daily needs class B, which this account lacks, so selecting it opens
			// nothing.
			OpenCareer(("SoftCurrency", 0));
			Steps("call MissionScreen.SelectCategory 1", "wait 0.5");
			Assert.Contains("DailyMissionCard0/RewardText: DAY 1 REWARD", Run("show"));
			Assert.True(Screen.dailyMissionCards[1].Locked.activeSelf);   // needs class B
			Steps("call MissionScreen.SelectDailyMission 1", "wait 0.5");
			Assert.False(Screen.MissionDescription.activeSelf);
			Steps("call MissionScreen.SelectDailyMission 0", "wait 0.5", "call MissionScreen.AcceptMission", "wait 1");
			Assert.True(Mission.isDaily);
			Steps("call MissionManager.CompleteMission", "wait 1");
			// Completing the first daily on its first day pays 500.
			Assert.Equal(500, Account.instance.SoftCurrency);
			Steps("call EndScreen.Claim", "wait 2", "call MenuManager.PlayArcade", "wait 1", "call MissionScreen.SelectCategory 1", "wait 0.5");
			string screen = Run("show");
			Assert.Contains("DailyMissionCard0/RewardText: DAY 2 REWARD", screen);
			// In the verbatim pattern, \\n matches a literal backslash and n in the timer text.
			Assert.Matches(@"DailyMissionCard0/Timer: New reward in: \\n (1:00:00|0:59:\d\d)", screen);   // under a second gone: 1:00:00
			// The saved day is zero-based: 1 after one completion, shown as DAY 2.
			Assert.Equal(1, PlayerPrefs.GetInt("DailyCurrentDay0"));
			// While the cooldown runs, the daily cannot be opened.
			Steps("call MissionScreen.SelectDailyMission 0", "wait 0.5");
			Assert.False(Screen.MissionDescription.activeSelf);
		}

		[Theory]
		[InlineData(0, 3601)]   // over an hour ago: over
		[InlineData(1, 60)]     // yesterday: over at midnight
		public void ADailysCooldownLastsAnHourOfTheSameDay(int daysAgo, int secondsAgo)
		{
			DateTime now = DateTime.Now;
			// Seconds since midnight now. The cooldown start is set daysAgo days and secondsAgo
			// seconds earlier. 3601 s on the same day is just over the hour. 60 s on the previous
			// day is short, but the day change ends the cooldown.
			int seconds = now.Hour * 3600 + now.Minute * 60 + now.Second;
			OpenCareer(("DailyCooldownStarted0", 1), ("DailyCooldownStartDay0", now.DayOfYear - daysAgo), ("DailyCooldownStartTime0", seconds - secondsAgo));
			Steps("call MissionScreen.SelectCategory 1", "wait 0.5");
			// An ended cooldown hides the timer, clears the saved flag and lets the daily open
			// again.
			Assert.False(Screen.dailyMissionCards[0].Timer.gameObject.activeSelf);
			Assert.Equal(0, PlayerPrefs.GetInt("DailyCooldownStarted0"));
			Steps("call MissionScreen.SelectDailyMission 0", "wait 0.5");
			Assert.True(Screen.MissionDescription.activeSelf);
		}

		[Fact]
		public void ADailysDayStopsAtItsLastReward()
		{
			// Day 5 is the last reward, so completing the daily leaves the saved day at 5.
			OpenCareer(("DailyCurrentDay0", 5));
			Steps("call MissionScreen.SelectCategory 1", "wait 0.5", "call MissionScreen.SelectDailyMission 0", "wait 0.5",
				"call MissionScreen.AcceptMission", "wait 1", "call MissionManager.CompleteMission", "wait 1");
			Assert.Equal(5, PlayerPrefs.GetInt("DailyCurrentDay0"));
		}
	}
}
