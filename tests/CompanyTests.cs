/*
 * Tests the company part of the game end to end: a saved game is written into PlayerPrefs, the
 * game is launched on it and driven through the text commands Run accepts, and the managers and
 * the text that show returns are then checked. Company and Driver give key and value pairs that
 * Launch writes in order before restarting. Relaunch restarts on whatever the game saved, so tests
 * see what persists. Job timing is checked by shifting saved times, kept in seconds since midnight
 * as Now counts them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The company: headquarters and stages, drivers, their jobs, the company tutorial (J25–J28).</summary>
	public class CompanyTests : GameTest
	{
		/// <summary>
		/// Starting soft currency; balances are checked as offsets from it, e.g. 95000 after the
		/// 5000 stage upgrade.
		/// </summary>
		const int Money = 100000;

		/// <summary>Saved state of a company placed at Midtown (city 2) after the company tutorial.</summary>
		static (string, object)[] Company(int stage = 1, int level = 0, int daysSincePay = 0)
		{
			// lastPayDay, as DateTime.ToBinary text, lies daysSincePay days and one hour back: 3
			// gives 3 days 1 hour, paid as 3 whole days, and the default 0 gives one hour, under a
			// day.
			return new (string, object)[] {
				("TutorialCompleted", 1), ("EmpTutorialCompleted", 1), ("empireIsUnlocked", 1), ("EmpireStageLevel", stage),
				("BaseLocation", 2), ("PlayerLevel", level), ("SoftCurrency", Money),
				("lastPayDay", DateTime.Now.AddDays(-daysSincePay).AddHours(-1).ToBinary().ToString()) };
		}

		/// <summary>Saved hired driver i at Midtown, without a bus.</summary>
		static (string, object)[] Driver(int i, string name, int wage = 120, int xp = 0, float speed = 22)
		{
			// CustomTruckerSlotAmount is i + 1, so with several drivers the last one written sets
			// the slot count: Driver(0) then Driver(1) leaves 2. MyTruck and truckerJobIndex of -1
			// stand for no bus and no job.
			return new (string, object)[] {
				("CustomTruckerSlotAmount", i + 1), ("SlotState" + i, 1), ("MyTruck" + i, -1), ("humanName" + i, name),
				("truckerWage" + i, wage), ("truckerCurLocIndex" + i, 2), ("truckerJobIndex" + i, -1), ("truckermyLevel" + i, 1),
				("truckermyXP" + i, xp), ("truckerTruckSpeed" + i, speed) };
		}

		/// <summary>Saves the preferences, launches and opens the company screen.</summary>
		void Launch(params (string key, object value)[] prefs)
		{
			Engine.Reset();
			foreach (var (key, value) in prefs)
			{
				// Pairs are written in array order, so a later pair with the same key wins; a
				// value that is neither int nor float must be a string, or the cast throws.
				if (value is int i) PlayerPrefs.SetInt(key, i);
				else if (value is float f) PlayerPrefs.SetFloat(key, f);
				else PlayerPrefs.SetString(key, (string)value);
			}
			PlayerPrefs.Save();
			Relaunch();
		}

		/// <summary>
		/// Writes no preference, so only what the game itself saved survives; it then opens the
		/// company screen through MenuManager.SetEmpire.
		/// </summary>
		void Relaunch()
		{
			Restart();
			Run("call MenuManager.SetEmpire true");
			Run("wait 1");
		}

		static TruckerSlot Slot(int i) { return EmployeeManager.instance.OwnedTruckers[i]; }

		/// <summary>Starts the driver's first offered job, as its card's start button does.</summary>
		static JobData StartFirstJob(TruckerSlot slot)
		{
			// OpenJobs comes first, as a player opens the job list before pressing start; at least
			// one job must then be offered for index 0.
			slot.OpenJobs();
			JobData job = slot.myData.myCustomJobs[0];
			job.mySlot.AssignTrucker();
			return job;
		}

		/// <summary>
		/// Seconds since local midnight, 0 to 86399: 14:05:30 gives 14·3600 + 5·60 + 30 = 50730.
		/// </summary>
		static int Now() { return DateTime.Now.Hour * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second; }

		[Fact]
		public void J25_HeadquartersIsLevelledRestoredAndRemoved()
		{
			Launch(Company(stage: 1));
			EmpireManager em = EmpireManager.instance;
			CityInfo midtown = CityDatabase.instance.cityDataList[2];
			// The headquarters city's node is 50 by 50; after removal it is 20 by 20.
			Assert.Equal(new Vector2(50, 50), midtown.myNode.theImage.sizeDelta);
			Assert.Contains("EmpireStats/StageLevel: 1", Run("show"));

			Run("click UpgradeToStage2/Button");
			Run("wait 1");
			// The purchase is confirmed by calling ProcessPayment directly; stage 2 costs 5000.
			Run("call ConfirmPurchase.ProcessPayment");
			Assert.Equal(Money - 5000, Account.instance.SoftCurrency);
			Assert.Equal("Stage1", em.StageImage.sprite.name);
			string screen = Run("show");
			Assert.Contains("EmpireStats/StageLevel: 2", screen);
			Assert.DoesNotContain("UpgradeToStage2", screen);
			Assert.True(em.ToCheck.First(u => u.name == "UpgradeToStage3").GetComponentInChildren<Button>(true).interactable);

			// The stage, the hidden stage 2 button and the sprite are checked again after a
			// restart, so the game must have saved them.
			Relaunch();
			screen = Run("show");
			Assert.Contains("EmpireStats/StageLevel: 2", screen);
			Assert.DoesNotContain("UpgradeToStage2", screen);
			Assert.Equal("Stage1", EmpireManager.instance.StageImage.sprite.name);

			Run("click RemoveHeadquarters");
			Assert.Equal(new Vector2(20, 20), CityDatabase.instance.cityDataList[2].myNode.theImage.sizeDelta);
			Assert.Contains("locked: MapButton", Run("click MapButton"));
			Relaunch();
			// After a restart the company is gone: the unlock flag and stage are 0 and the map
			// offers to place headquarters again.
			Assert.Equal(0, Account.instance.empireUnlocked);
			Assert.Equal(0, Account.instance.EmpireStage);
			Assert.True(MapManager.instance.mapInspector.PlaceEmpireBtn.gameObject.activeSelf);
			Assert.DoesNotContain("EmpireStats", Run("show"));
		}

		[Theory]
		[InlineData(10, 1, 2)]   // levels 5 and 10 unlock the first two employee slots
		[InlineData(0, 3, 3)]    // stage 3 unlocks the first three
		public void UpgradeButtonsUnlockByPlayerLevelOrStage(int level, int stage, int slotsUnlocked)
		{
			Launch(Company(stage, level));
			// Each slot is either usable or shows its LOCK: with level 10 and stage 1, slots 1 and
			// 2 are usable and 3 and 4 locked.
			for (int n = 1; n <= 4; n++)
			{
				UnlockButton b = EmpireManager.instance.ToCheck.First(u => u.name == "EmployeeSlot" + n);
				Assert.Equal(n <= slotsUnlocked, b.GetComponentInChildren<Button>(true).interactable);
				Assert.Equal(n > slotsUnlocked, b.LOCK.activeSelf);
			}
		}

		[Fact]
		public void J26_DriverIsHiredIntoABoughtSlotGivenABusAndRestored()
		{
			Launch(Company());
			Run("click EmployeesButton");
			Run("click EmployeeSlot1/Button");
			Run("wait 1");
			Run("call ConfirmPurchase.ProcessPayment");
			// Buying the first employee slot costs 1000.
			Assert.Equal(Money - 1000, Account.instance.SoftCurrency);
			Relaunch();                                      // the bought slot is kept
			Run("click EmployeesButton");
			Assert.Contains("MyEmployees/TruckerSlot(Clone)/EmptyView/HireButton/Text: Hire a driver", Run("show"));

			Run("call MyEmployees/TruckerSlot(Clone)/TruckerSlot.OpenForHire");
			Assert.Equal(5, EmployeeManager.instance.truckerOffer.Count);   // three on start, topped up to five
			TruckerData driver = EmployeeManager.instance.truckerOffer[1].myData;
			// Hiring one offer empties the whole list; the slot then shows the hired driver's name
			// and wage.
			EmployeeManager.instance.truckerOffer[1].Hire();
			Assert.Empty(EmployeeManager.instance.truckerOffer);
			Assert.Equal(driver.humanName, Slot(0).nameLoc.text);
			Assert.Equal(driver.truckerWage.ToString(), Slot(0).wageLoc.text);

			Slot(0).OpenTrucks();
			// The City Hopper sets the driver's average speed to 40; after a restart the card
			// keeps it and the bus shows the TruckBusy colour.
			Run("click Vehicle0/AssignButton");
			string screen = Run("show");
			Assert.Contains("TruckAssignedPopup/DriverName: " + driver.humanName, screen);
			Assert.Contains("TruckAssignedPopup/TruckName: City Hopper", screen);
			Assert.Equal(40, driver.averageSpeed);
			Run("click TruckAssignedPopup/OkButton");

			Relaunch();
			Assert.Contains("EmpireStats/Employees: 1", Run("show"));
			Run("click EmployeesButton");
			screen = Run("show");
			Assert.Contains("MyEmployees/TruckerSlot(Clone)/Name: " + driver.humanName, screen);
			Assert.Contains("MyEmployees/TruckerSlot(Clone)/HiredView/Truck: City Hopper", screen);
			Assert.DoesNotContain("MyEmployees/TruckerSlot(Clone)/EmptyView", screen);
			Assert.Equal(40, Slot(0).myData.averageSpeed);
			Assert.Equal(EmployeeManager.instance.TruckBusy, EmployeeManager.instance.Vehicles[0].Background.color);
		}

		[Fact]
		public void OneDriverPerBusAndABusOnAJobCannotBeTaken()
		{
			Launch(Company().Concat(Driver(0, "Ann Lee")).Concat(Driver(1, "Bob Ray")).ToArray());
			Run("click EmployeesButton");
			TruckerSlot ann = Slot(0), bob = Slot(1);
			Run("click VehicleButton");
			Run("click Vehicle0/AssignButton");
			Run("click TruckAssignedPopup/OkButton");
			Run("click VehicleButton 2");   // Bob's card, below Ann's
			Run("click Vehicle0/AssignButton");
			Run("click TruckAssignedPopup/OkButton");
			// Bob took the bus from Ann: she is back on her own vehicle at her saved speed of 22.
			Assert.Equal("Crappy old vehicle Bob has owned", ann.truckNameLoc.text);
			Assert.Equal(22, ann.myData.averageSpeed);
			Assert.Equal("City Hopper", bob.truckNameLoc.text);

			StartFirstJob(bob);
			ann.OpenTrucks();
			// With Bob's bus on a job, Ann's assignment is refused and her truck index stays -1.
			Assert.Contains("cannot equip", Run("click Vehicle0/AssignButton"));
			Assert.Equal(-1, ann.myData.truckIndex);
		}

		[Fact]
		public void OverdueWagesArePaidPerWholeDayOnStart()
		{
			Launch(Company(daysSincePay: 3).Concat(Driver(0, "Ann Lee", wage: 120)).ToArray());
			// 3 days × 120 = 360 is paid at start, shown as a balance of -360.
			Assert.Equal(Money - 360, Account.instance.SoftCurrency);
			string screen = Run("show");
			Assert.Contains("EmpireStats/Employees: 1", screen);
			Assert.Contains("EmpireStats/Balance: -360", screen);
			Run("quit");
			// No whole day has passed since that payment, so the balance stays at 99640.
			Relaunch();   // paid up to now: nothing more
			Assert.Equal(Money - 360, Account.instance.SoftCurrency);
		}

		[Theory]
		[InlineData(0, false, "1")]     // 100–150 XP: no threshold of 700 × 1.2^n passed beyond level 1
		[InlineData(800, true, "2")]    // over 840: level 2
		public void J27_JobRunsOnARealTimeTimerThenPaysFreesTheDriverAndOffersNewJobs(int xp, bool levelUp, string level)
		{
			// 720 km/h: a 2–3 km job takes 10–15 s.
			Launch(Company().Concat(Driver(0, "Ann Lee", xp: xp, speed: 720)).ToArray());
			Run("click EmployeesButton");
			TruckerSlot slot = Slot(0);
			slot.OpenJobs();
			Assert.Equal(3, JobManager.instance.allJobs.Count);
			Assert.All(slot.myData.myCustomJobs, j => Assert.Equal("Midtown", j.AlocationName));
			JobData job = StartFirstJob(slot);
			// While the job runs the start button is disabled, under a minute is left and the
			// avatar sits on the map.
			Assert.False(slot.AssignJobRect.GetComponent<Button>().interactable);
			Assert.StartsWith("0:00:", slot.timeLeftLoc.text);
			Assert.Equal(JobManager.instance.MapContainer, JobManager.instance.jobExecutions[0].myAvatar.parent);

			Run("wait " + (job.timeAmount + 0.5f));
			string screen = Run("show");
			Assert.Contains("JobDonePopup/MoneyReward: " + job.moneyAmount, screen);
			Assert.Contains("JobDonePopup/XPReward: " + job.xpAmount, screen);
			Assert.Equal(levelUp, screen.Contains("LevelUp/Text: Level up!"));

			// Ending pays the reward, adds the XP, reenables the button and offers three jobs from
			// the finished job's destination; no running job stays saved and the time scale is 1.
			Run("call JobFunctions.EndingCall");
			Assert.Equal(Money + job.moneyAmount, Account.instance.SoftCurrency);
			Assert.Equal(level, slot.levelLoc.text);
			Assert.Equal(xp + job.xpAmount, slot.myData.myXP);
			Assert.True(slot.AssignJobRect.GetComponent<Button>().interactable);
			Assert.Equal(3, slot.myData.myCustomJobs.Count);
			Assert.All(slot.myData.myCustomJobs, j => Assert.Equal(job.BlocationName, j.AlocationName));
			Assert.Equal(0, PlayerPrefs.GetInt("ExecutionProgramCount"));
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void RunningJobSurvivesARestartAndEndsIfItsTimeHasPassed()
		{
			Launch(Company().Concat(Driver(0, "Ann Lee")).ToArray());
			Run("click EmployeesButton");
			Slot(0).OpenTrucks();
			Run("click Vehicle0/AssignButton");
			Run("click TruckAssignedPopup/OkButton");
			JobData job = StartFirstJob(Slot(0));

			// Half the job's time has gone by.
			int half = (int)job.timeAmount / 2;
			// Moving the start and both end times back by half the job's time makes the restarted
			// game find half of it done.
			PlayerPrefs.SetInt("startTime0", PlayerPrefs.GetInt("startTime0") - half);
			foreach (string key in new[] { "endTime0", "myJobendTimeAmount0" })
				PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) - half);
			Relaunch();
			Run("click EmployeesButton");
			TruckerSlot slot = Slot(0);
			Assert.False(slot.AssignJobRect.GetComponent<Button>().interactable);
			Assert.True(Database.instance.AllTrucks[0].myStats.inUse);
			string[] left = slot.timeLeftLoc.text.Split(':');
			// The time left is read as minutes and seconds, hours ignored, and may be up to 3 s
			// below the remaining half, slack for the time the restart takes.
			Assert.InRange(int.Parse(left[1]) * 60 + int.Parse(left[2]), job.timeAmount - half - 3, job.timeAmount - half);
			Vector3 a = CityDatabase.instance.cityDataList[2].myNode.theImage.position;
			Vector3 avatar = JobManager.instance.jobExecutions[0].myAvatar.position;
			// The avatar is at least 1 unit from the start city and at least 1 unit short of the
			// destination's distance.
			Assert.InRange(Vector3.Distance(a, avatar), 1f, Vector3.Distance(a, job.locB.myNode.theImage.position) - 1f);

			// The job's time is over when the game starts again.
			PlayerPrefs.SetInt("endTime0", Now() - 1);
			PlayerPrefs.SetInt("myJobendTimeAmount0", Now() - 1);
			Relaunch();
			Assert.Contains("JobDonePopup/MoneyReward: " + job.moneyAmount, Run("show"));
			Run("call JobFunctions.EndingCall");
			Assert.Equal(Money + job.moneyAmount, Account.instance.SoftCurrency);
			Assert.False(Database.instance.AllTrucks[0].myStats.inUse);
			Assert.Equal(-1, PlayerPrefs.GetInt("truckerJobIndex0"));
		}

		[Fact]
		public void ADriverSavedOnAJobThatWasNotSavedIsFreedWithTheBus()
		{
			// These pairs override Driver(0)'s, saving a driver on bus 0 and job 1 with no running
			// job; the driver loads free and the bus can be assigned.
			Launch(Company().Concat(Driver(0, "Ann Lee")).Concat(new (string, object)[] { ("MyTruck0", 0), ("truckerJobIndex0", 1) }).ToArray());
			Run("click EmployeesButton");
			Assert.True(Slot(0).AssignJobRect.GetComponent<Button>().interactable);
			Slot(0).OpenTrucks();
			Assert.DoesNotContain("cannot equip", Run("click Vehicle0/AssignButton"));
		}

		[Fact]
		public void AJobThatRunsPastMidnightIsShownAlongItsRouteAndEndsOnTheNextDay()
		{
			Launch(Company().Concat(Driver(0, "Ann Lee")).ToArray());
			Run("click EmployeesButton");
			JobData job = StartFirstJob(Slot(0));
			// A long job started yesterday at 23:50 is half done: its avatar is along the route.
			int elapsed = 600 + Now();
			PlayerPrefs.SetInt("startDay0", DateTime.Now.DayOfYear - 1);
			PlayerPrefs.SetInt("startTime0", 85800);
			PlayerPrefs.SetFloat("timeAmount0", 2 * elapsed);
			foreach (string key in new[] { "endTime0", "myJobendTimeAmount0" })
				PlayerPrefs.SetInt(key, 85800 + 2 * elapsed);
			Relaunch();
			Vector3 a = CityDatabase.instance.cityDataList[2].myNode.theImage.position;
			Vector3 avatar = JobManager.instance.jobExecutions[0].myAvatar.position;
			Assert.InRange(Vector3.Distance(a, avatar), 1f, Vector3.Distance(a, job.locB.myNode.theImage.position) - 1f);

			// It ended a second ago (its end time counts from yesterday's midnight).
			PlayerPrefs.SetInt("endTime0", 86400 + Now() - 1);
			Relaunch();
			Assert.Contains("JobDonePopup/MoneyReward: " + job.moneyAmount, Run("show"));
		}

		[Fact]
		public void J28_CompanyTutorialPlacesTheHeadquartersHiresAndUnlocksStageOne()
		{
			Launch(("TutorialCompleted", 1), ("SoftCurrency", Money));
			Run("click CompanyTutorial");
			Run("wait 1");
			Run("click EmpireTutorialWindow0/NextButton");
			Run("wait 1");
			Assert.True(UIManager.instance.WorldmapWindow.gameObject.activeSelf);
			Assert.Equal(MapType.SelectBase, MapManager.instance.myMap);   // no headquarters yet: the map offers to place one
			Run("click Southvale");
			Run("click PlaceEmpireButton");
			// Placing headquarters at Southvale saves base location 3.
			Assert.Equal(3, Account.instance.BaseLocation);
			Run("click EmpireTutorialWindow1/NextButton");
			Run("wait 1");
			Run("click EmpireTutorialWindow2/NextButton");
			Run("wait 1");
			Assert.True(UIManager.instance.EmployeesWindow.gameObject.activeSelf);
			Run("click EmpireTutorialWindow3/NextButton");
			Run("wait 1");
			// The tutorial provides exactly one driver slot, filled next from the offer.
			Assert.Single(EmployeeManager.instance.OwnedTruckers);
			Run("click EmpireTutorialWindow4/OkButton");
			Run("wait 1");
			Run("click MyEmployees/TruckerSlot(Clone)/EmptyView/HireButton");
			Run("click ForHire/TruckerSlot(Clone)/ForHireView/HireMeButton");
			Run("wait 1");
			Run("click EmpireTutorialWindow5/OkButton");
			Run("wait 1");
			StartFirstJob(Slot(0));
			Run("wait 1");
			Run("click EmpireTutorialWindow6/NextButton");
			Run("wait 1");
			Assert.Contains("EmpireStats/StageLevel: 1", Run("show"));
			Run("click EmpireTutorialWindow7/FinishButton");
			// The tutorial costs nothing and saves the company as unlocked at stage 1 with its
			// tutorial done.
			Assert.Equal(Money, Account.instance.SoftCurrency);
			Assert.Equal(1, PlayerPrefs.GetInt("empireIsUnlocked"));
			Assert.Equal(1, PlayerPrefs.GetInt("EmpireStageLevel"));
			Assert.Equal(1, PlayerPrefs.GetInt("EmpTutorialCompleted"));
		}
	}
}
