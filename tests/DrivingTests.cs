// Driving jobs (J8–J12): dashboard, fuel, damage, passenger happiness, fines and violations.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>Starts a free ride or a career mission from the menu, as the player would.</summary>
	public abstract class DriveTest : GameTest
	{
		protected void StartFreeRide(params (string key, int value)[] prefs)
		{
			Start(prefs.Append(("TutorialCompleted", 1)).ToArray());
			Run("call MenuManager.PlayFreeRide");
			Run("wait 1");
		}

		/// <summary>A realistic career mission in town (a category open in daytime); the bus waits at its spawn.</summary>
		protected void StartMission(params (string key, int value)[] prefs)
		{
			StartMissionOfType(0, prefs);
		}

		/// <summary>A realistic career mission of a category (2: intercity, open in daytime).</summary>
		protected void StartMissionOfType(int category, params (string key, int value)[] prefs)
		{
			Start(prefs.Append(("TutorialCompleted", 1)).ToArray());
			Run("call MenuManager.PlayRealistic");
			Run("call MissionScreen.SelectMissionType " + category);
			Run("call MissionScreen.AcceptMission");
			Run("wait 1");
		}

		/// <summary>Drives to the first stop, opens the doors until everyone is in, closes them.</summary>
		protected void BoardPassengers()
		{
			Run("goto stop");
			Run("wait 1");
			Run("call InterfaceManager.OnOpenBusButtonClick");
			Run("wait 8");
			Run("call InterfaceManager.OnOpenBusButtonClick");
			Run("wait 1");
			Assert.True(Bus.TotalPassengersInBus() > 0);
		}

		protected static BusPlayer Bus { get { return (BusPlayer)GameData.instance.curPlayer; } }
		protected static PassengerManager Passengers { get { return Bus.GetComponent<PassengerManager>(); } }

		/// <summary>The text of an active Text at the given path (as `show` prints it).</summary>
		protected static string Screen(string path)
		{
			Text t = UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(x => Host.Commands.Path(x.transform).EndsWith(path));
			return t == null ? null : t.text;
		}

		protected static GameObject Find(string name) { return Host.SceneBuilder.FindObject(name); }
	}

	public class DrivingTests : DriveTest
	{
		static NPC TrafficCar()
		{
			NPC car = UnityEngine.Object.FindObjectsOfType<NPC>().FirstOrDefault();
			Assert.NotNull(car);
			return car;
		}

		[Fact]
		public void J8_HoldingTheThrottleDrivesTheBusTheDashboardFollowsAndPauseSavesTheControlType()
		{
			StartFreeRide();
			Vector3 start = Bus.transform.position;
			Transform needle = Find("SpeedNeedle").GetComponent<Needle>().targetGraphic;
			Assert.Equal("N", Screen("InterfaceManager/Gear"));

			Run("hold 1 0 0 8");
			float speed = GameData.instance.Speed;
			Assert.True(speed > 25f && (Bus.transform.position - start).magnitude > 25f);
			Assert.Equal(string.Format("{0:0}", speed), Screen("InterfaceManager/CurrentSpeed"));
			Assert.Equal((2 + (int)(speed / 20f)).ToString(), Screen("InterfaceManager/Gear"));
			// The dial turns from 120° at 0 to -120° at 120 km/h.
			Assert.InRange(Mathf.DeltaAngle(0, needle.localEulerAngles.z), 120f - 2f * speed - 5f, 120f - 2f * speed + 5f);

			Run("click PauseButton");
			Run("wait 1");
			Run("click Pause/Arrows");
			Assert.True(InterfaceManager.instance.LeftArrow.gameObject.activeSelf);
			Assert.False(InterfaceManager.instance.SteeringWheel.gameObject.activeSelf);
			Assert.Contains("Pause/Steering: [ ]", Run("show"));
			Run("click Pause/ResumeButton");
			Run("wait 1");
			// The left arrow eases the steering to the left at one unit per second.
			Run("hold 1 0 -1 0.5");
			Assert.InRange(GameData.instance.GetSteerInput(), -0.55f, -0.45f);
			Restart();
			Assert.Equal(Account.ControlType.Arrows, Account.instance.myControlType);
		}

		[Fact]
		public void J9_FuelBurnsWhileDrivingAndTheEmergencyRefillIsPaidOnce()
		{
			StartFreeRide(("SoftCurrency", 5000));
			float full = GameData.instance.MaxFuel;
			Run("hold 1 0 1 10");   // circles round the start
			Assert.True(GameData.instance.Fuel < full);
			Assert.False(Find("EmergencyFuel").activeSelf);

			Run("hold 1 0 1 200");
			Assert.True(GameData.instance.Fuel < 0.5f);
			Assert.True(Find("EmergencyFuel").activeSelf);
			// Missing fuel (just over 109.5 of 110) × 2 × 2.72, doubled in an emergency.
			Assert.Equal("1.192", Screen("EmergencyFuel/BuySoft/Price"));
			Run("call EmergencyFuel/FuelShop.BuyFuel true");
			Run("wait 1");
			Run("call ConfirmPurchase.ProcessPayment");
			Run("wait 1");
			Assert.Equal(full, GameData.instance.Fuel);
			Assert.Equal(5000 - 1192, Account.instance.SoftCurrency);
			Assert.False(Find("EmergencyFuel").activeSelf);
		}

		[Theory]
		[InlineData(false, 40f, "326", 2, "hard")]   // at the gas station: (100 - 40) × 2 × 2.72, or 2 gold
		[InlineData(true, 0.3f, "1.084", 4, "video")] // below 0.5 the emergency shop at double price, or 4 gold; a video refills for nothing
		public void FuelShopPricesTheMissingFuelAndRefillsByGoldOrVideo(bool emergency, float fuel, string softPrice, int hardPrice, string pay)
		{
			StartMission(("SoftCurrency", 5000), ("HardCurrency", 50));
			GameData.instance.UpdateFuel(fuel);
			if (!emergency) Run("goto GasStation_North_Pump");
			Run("wait 1");
			string shop = emergency ? "EmergencyFuel" : "FuelShop";
			Assert.True(Find(shop).activeSelf);
			Assert.Equal(softPrice, Screen(shop + "/BuySoft/Price"));
			Assert.Equal(hardPrice.ToString(), Screen(shop + "/BuyHard/Price"));

			if (pay == "video") Run("call " + shop + "/FuelShop.WatchVideo");
			else
			{
				Run("call " + shop + "/FuelShop.BuyFuel false");
				Run("wait 1");
				Run("call ConfirmPurchase.ProcessPayment");
			}
			Run("wait 1");
			Assert.Equal(GameData.instance.MaxFuel, GameData.instance.Fuel);
			Assert.Equal(5000, Account.instance.SoftCurrency);
			Assert.Equal(pay == "hard" ? 50 - hardPrice : 50, Account.instance.HardCurrency);
		}

		[Fact]
		public void TheFuelShopsVideoButtonPulsesFromItsOwnSizeAtEveryOpening()
		{
			StartMission();
			RectTransform button = MenuManager.instance.fuelShop.VideoRewardButton;
			Vector2 size = button.sizeDelta;
			for (int i = 0; i < 3; i++)
			{
				Run("goto GasStation_North_Pump");
				Run("wait 1");
				Assert.InRange(button.sizeDelta.x, size.x, size.x * 1.2f);
				Run("click FuelShop/CloseButton");
				Run("wait 1");
				Assert.Equal(size, button.sizeDelta);
				Assert.Equal(1f, button.GetComponent<Image>().color.a);
				Run("goto Block_1_0");   // away from the pump
				Run("wait 0.5");
			}
		}

		[Fact]
		public void J10_ACollisionCostsHealthByTheSquareOfTheImpactSpeed()
		{
			StartMission(("SoftCurrency", 1000));
			Run("wait 10");
			NPC car = TrafficCar();
			Run("hold 1 0 0 4");
			Run("goto " + car.name);
			float v = GameData.instance.Speed / 3.6f;
			// DamageCount 5 × v² / 75.
			Assert.Equal(100f - 5f * v * v / 75f, GameData.instance.Health, 1);
			Assert.Equal(GameData.instance.Health, Find("Health").GetComponent<Slider>().value);
			// Hitting traffic in a mission also raises an Accident violation costing 50.
			Assert.Equal(950, Account.instance.SoftCurrency);
			Assert.NotNull(Screen("ViolationMessage"));
		}

		[Fact]
		public void DamageAddsUpAndOnlyHealthBelowZeroFailsTheMission()
		{
			StartMission();
			Run("call GameManager.GetDamage 60");
			Run("call GameManager.GetDamage 40");
			Assert.Equal(0f, GameData.instance.Health);
			Assert.False(EndScreen.instance.gameObject.activeSelf);
			Run("call GameManager.GetDamage 1");
			Run("wait 1");
			Assert.True(EndScreen.instance.Failed.activeInHierarchy);
		}

		[Fact]
		public void J11_DrivingWithinTheLimitPleasesThePassengers()
		{
			StartMission();
			WorldManager.instance.Density = 0;   // no traffic to run into
			BoardPassengers();
			float before = Passengers.GlobalPassengerHappiness;
			// Circles between 20 km/h and every block's limit (30 or more) for over 10 s: one point.
			Run("hold 1 0 1 7");
			Run("hold 0.36 0 1 10.5");
			Assert.InRange(GameData.instance.Speed, 20f, 30f);
			Assert.Equal(before + 1, Passengers.GlobalPassengerHappiness);
			Seated().ForEach(p => Assert.True(p.emotions[(int)global::Passengers.Emotion.Happy].activeSelf));
		}

		System.Collections.Generic.List<Passengers> Seated()
		{
			return Bus.passengerSeatsParent.GetComponentsInChildren<Passengers>().ToList();
		}

		[Theory]
		[InlineData(0.2f, 3f, 10f)]    // 2 to 4 s of braking: +10 a second
		[InlineData(0.05f, 6f, 16f)]   // past 4 s: -2 a second
		public void BrakingForTwoToFourSecondsPleasesAndLongerAnnoys(float brake, float seconds, float change)
		{
			StartMission();
			WorldManager.instance.Density = 0;
			BoardPassengers();
			Run("hold 1 0 0 5.5");   // just under 20 km/h, below the speed rule's band
			float before = Passengers.GlobalPassengerHappiness;
			Run(string.Format(CultureInfo.InvariantCulture, "hold 0 {0} 0 {1}", brake, seconds));
			Assert.True(GameData.instance.Speed > 5f);
			Assert.Equal(before + change, Passengers.GlobalPassengerHappiness, 0);
			Assert.Equal(Math.Min(seconds, 4f), InterfaceManager.instance.BrakeLimit.value, 1);   // the meter shows the braking time up to 4 s
		}

		[Theory]
		[InlineData(10f, "red")]
		[InlineData(40f, "yellow")]
		[InlineData(80f, "green")]
		public void HappinessMeterColourFollowsItsBand(float happiness, string colour)
		{
			StartMission();
			Passengers.GlobalPassengerHappiness = happiness;
			Run("wait 0.1");
			Color expected = colour == "red" ? Color.red : colour == "yellow" ? Color.yellow : Color.green;
			Assert.Equal(expected, Find("HappinessMeter").GetComponent<HappinessMeter>().spriteFull.color);
			Assert.Equal(happiness, Find("Happiness").GetComponent<Slider>().value);
		}

		[Fact]
		public void J12_TheSpeedingCameraFinesSpeedPlus150MinusTheLimit()
		{
			StartFreeRide(("SoftCurrency", 1000));
			Run("hold 1 0 0 8");
			Run("goto SpeedingCamera");
			int fine = Mathf.RoundToInt(GameData.instance.Speed + 150f - 30f);
			Assert.Equal(1000 - fine, Account.instance.SoftCurrency);
			Assert.Equal("Fine: " + fine, Screen("SpeedingCanvas/FineText"));
		}

		[Theory]
		[InlineData("camera")]
		[InlineData("violation")]
		public void FinesNeverTakeTheMoneyBelowZero(string source)
		{
			StartFreeRide(("SoftCurrency", 30));
			if (source == "camera")
			{
				Run("hold 1 0 0 8");
				Run("goto SpeedingCamera");
			}
			else Run("call ViolationManager.RaiseEvent Accident");
			Assert.Equal(0, Account.instance.SoftCurrency);
		}

		[Fact]
		public void RunningTheRedLightShocksThePassengers()
		{
			StartMission(("SoftCurrency", 1000));
			WorldManager.instance.Density = 0;
			BoardPassengers();
			Run("hold 1 0 0 4");
			Run("goto TrafficLight");   // heading north through the red light on Block_0_1
			Seated().ForEach(p => Assert.True(p.emotions[(int)global::Passengers.Emotion.Shocked].activeSelf));
			Assert.Equal(1000, Account.instance.SoftCurrency);
		}
	}
}
