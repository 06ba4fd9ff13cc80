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

		/// <summary>A realistic career mission (the category open in daytime); the bus waits at its spawn.</summary>
		protected void StartMission(params (string key, int value)[] prefs)
		{
			Start(prefs.Append(("TutorialCompleted", 1)).ToArray());
			Run("call MenuManager.PlayRealistic");
			Run("call MissionScreen.SelectMissionType 1");
			Run("call MissionScreen.AcceptMission");
			Run("wait 1");
		}

		/// <summary>Drives to the first stop, opens the doors until everyone is in, closes them.</summary>
		protected void BoardPassengers()
		{
			Run("goto MissionManager.GetCurrentBusStop");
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
	}
}
