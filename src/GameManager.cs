using UnityEngine;
using System.Collections.Generic;
using TruckControls;
using WelbeVel.LoadingScreen;

/// <summary>
/// Game manager.
/// </summary>
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// The instance.
	/// </summary>
	public static GameManager instance;
	/// <summary>
	/// The current car camera.
	/// </summary>
	private CarCameras curCam;
	/// <summary>
	/// The main camera.
	/// </summary>
	public CarCameras mainCamera;
	/// <summary>
	/// The gps camera.
	/// </summary>
	public CarCameras gpsCamera;
	/// <summary>
	/// The gps roads material.
	/// </summary>
	public Material gpsRoadsMaterial;
	/// <summary>
	/// The gps grass material.
	/// </summary>
	public Material gpsGrassMaterial;
	/// <summary>
	/// The game light.
	/// </summary>
	public GameObject GameLight;
	/// <summary>
	/// The menu light.
	/// </summary>
	public GameObject MenuLight;
	/// <summary>
	/// The world.
	/// </summary>
	public GameObject world;
	/// <summary>
	/// The car cameras.
	/// </summary>
	public List<CarCameras> CarCameras = new List<CarCameras>();

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		// Exposes this component through the static instance as soon as it is enabled, so other
		// code can reach it before Awake runs.
		instance = this;

		// Every preset camera in CarCameras starts disabled; SetCamera only copies a preset's
		// settings onto mainCamera and never enables the preset itself.
		foreach (var cam in CarCameras)
		{
			cam.enabled = false;
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		if (world != null)
		{
			world.SetActive(false);
		}

		// Applies the stored mute flag at startup, where 1 means muted and any other value means
		// sound on.
		Mute(Account.instance.SoundMuted == 1);
	}

	/// <summary>
	/// Disables the sounds.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	public void DisableSounds(bool state)
	{
		// Stores the choice as 1 or 0 and saves it right away, so it still holds on the next
		// launch.
		Account.instance.SoundMuted = state ? 1 : 0;
		Account.instance.Save();

		Mute(state);
	}

	/// <summary>
	/// Mute the specified state.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	public void Mute(bool state)
	{
		// Once the user has muted, a request to unmute is ignored unless DisableSounds has first
		// stored 0. This is why DisableSounds saves the flag before it calls Mute.
		if (!state && Account.instance.SoundMuted == 1)
		{
			//Donot update the pause state if the user does not request to unmute.
			return;
		}

		AudioListener.pause = state;
	}

	/// <summary>
	/// Starts the game.
	/// </summary>
	public void StartGame()
	{
		if (world != null)
		{
			world.SetActive(true);
		}

		// The remaining setup runs in StartGameAfterLoading, after the loading screen calls back.
		LoadingScreen.Instance.LoadFake(StartGameAfterLoading, false);
	}

	/// <summary>
	/// Starts the game after loading.
	/// </summary>
	public void StartGameAfterLoading()
	{
		// Saves everything before the session starts, so the menu-side state is on disk first.
		Account.instance.Save();
		Database.instance.Save();
		AchievementManager.instance.Save();
		PlayerPrefs.Save();

		MenuManager.instance.SetGame();

		// Truck index 4 is used when there is no mission and always in the tutorial. When the
		// mission's WithTruck is -1, the account's current truck is used instead.
		int curTruck = 4;
		if (GameData.instance.curMission != null)
		{
			curTruck = GameData.instance.IsTutorial ?  4 : (GameData.instance.curMission.WithTruck == -1 ? Account.instance.CurrentTruck : GameData.instance.curMission.WithTruck);
		}

		Debug.Log(curTruck + "truck");
		GameObject truck = Instantiate(Database.instance.AllTrucks[curTruck].gameObject, Vector3.zero, Quaternion.identity) as GameObject;

		Transform start = TutorialManager.instance.PlayerSpawn;
		if (!GameData.instance.IsTutorial)
		{
			// Arcade and Demo spawn at the mission's point, or at the tutorial spawn when none is
			// set. Every other mode starts from the last location and resets the GPS map.
			if (GameData.instance.gameState == GameData.GameState.Arcade || GameData.instance.gameState == GameData.GameState.Demo)
			{
				start = GameData.instance.curMission.spawnPosition == null ? TutorialManager.instance.PlayerSpawn : GameData.instance.curMission.spawnPosition;
			}

			else
			{
				start = GameData.instance.LastLocation.PlayerStart;
				GPSMap.instance.ResetGPSMap();
			}
		}

		truck.transform.position = start.position;
		truck.transform.rotation = start.rotation;
		GameData.instance.curPlayer = truck.GetComponent<Player>();
		GameData.instance.curPlayer.SetValues();

		// lastRecordedTime is stored as minutes since midnight. For example, 545 gives 9:05 (545 /
		// 60 = 9, 545 % 60 = 5).
		GameData.instance.Hour = Account.instance.lastRecordedTime / 60;
		GameData.instance.Minute = Account.instance.lastRecordedTime % 60;
		// After the clock is set: the blocks' street lights follow the hour.
		WorldManager.instance.SetWorld();
		TimeManager.instance.InitSun();

		InterfaceManager.instance.SetInterface();

		MenuLight.SetActive(false);
		GameLight.SetActive(true);

		GameData.instance.GameStarted = true;

		if (GameData.instance.gameState == GameData.GameState.FreeRide)
		{
			AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.FreeRide, 1);
		}

		AnalyticsManager.instance.CreateScreen(GameData.instance.gameState.ToString());

		if (GPS.instance != null)
		{
			GPS.instance.ResetGPS();
		}

		// This dereferences curMission, so every mode except FreeRide and the tutorial needs a
		// mission set at this point.
		if (!GameData.instance.IsTutorial && GameData.instance.gameState != GameData.GameState.FreeRide)
		{
			GameData.instance.UpdateGPSBlocks(GameData.instance.curBlock, MissionManager.instance.GetCurrentBusStop().roadBlock);
		}
	}

	/// <summary>
	/// Quits the game.
	/// </summary>
	public void QuitGame()
	{
		if (world != null)
		{
			world.SetActive(false);
		}

		// The world is reset before the fake load starts. The menu is shown only in the load
		// callback.
		ResetWorld();
		LoadingScreen.Instance.LoadFake(QuitGameAfterLoading, false);
	}

	/// <summary>
	/// Resets the world.
	/// </summary>
	public void ResetWorld()
	{
		AIPoolManager.instance.ResetPool();
		GameData.instance.GameStarted = false;

		// The references are taken before curPlayer and curTrailer are cleared below, so the truck
		// and its trailer can still be destroyed.
		GameObject truck = GameData.instance.curPlayer.gameObject;
		GameObject trailer = GameData.instance.curTrailer ? GameData.instance.curTrailer.gameObject : null;

		// The mission is reset before it is dropped and before the world blocks are cleared.
		if (GameData.instance.curMission != null)
		{
			GameData.instance.curMission.ResetMission();
		}

		GameData.instance.curMission = null;

		//Destroy city blocks and roadblocks
		WorldManager.instance.ClearWorld();

		GameData.instance.curPlayer = null;
		GameData.instance.curTrailer = null;

		if (truck)
		{
			Destroy(truck);
		}

		if (trailer)
		{
			Destroy(trailer);
		}

		Time.timeScale = 1;
		gpsCamera.gameObject.SetActive(false);
		gpsCamera.target = null;

		MenuLight.SetActive(true);
		GameLight.SetActive(false);

		//Resetting Locations
		foreach (Location loc in WorldManager.instance.Locations)
		{
			loc.SetDropOff(false);
		}

		//Resetting Trailer Parking spot
		MissionManager.instance.TrailerParkingSpot.SetActive(false);

		TutorialManager.instance.ResetTutorial();
		GPS.instance.ResetGPS();
		GPSMap.instance.ResetGPSMap();
		// Stores the in-game clock as minutes since midnight, the same form StartGameAfterLoading
		// reads back. For example, 9:05 is stored as 545.
		Account.instance.lastRecordedTime = GameData.instance.Hour * 60 + GameData.instance.Minute;
		Account.instance.Save();

		if (InterfaceManager.instance != null)
		{
			InterfaceManager.instance.resetInterface();
		}
	}

	/// <summary>
	/// Quits the game after loading.
	/// </summary>
	public void QuitGameAfterLoading()
	{
		Debug.Log("QuitGameAfterLoading");
		MenuManager.instance.SetMenu();
	}

	/// <summary>
	/// Gets the damage.
	/// </summary>
	/// <param name="damage">Damage.</param>
	public void GetDamage(float damage)
	{
		// The health UpdateHealth keeps (BusHealth is only set when the bus spawns), so hits add up.
		float newhealth = GameData.instance.Health - damage;
		// Only a result below zero fails the mission. That negative value is written straight to
		// BusHealth without calling UpdateHealth. Exactly zero goes through UpdateHealth like any
		// other value.
		if (newhealth < 0)
		{
			GameData.instance.BusHealth = newhealth;
			MissionManager.instance.FailMission();
			AnalyticsManager.instance.CreateEvent("Mission", "Failed due to Damage");
			return;
		}

		GameData.instance.UpdateHealth(newhealth);
	}

	/// <summary>
	/// Hooks the trailer.
	/// </summary>
	public void HookTrailer()
	{
		if (GameData.instance.IsTutorial)
		{
			GameData.instance.curPlayer.HookTrailer(GameData.instance.curMission.curTrailer.GetComponent<Trailer>());

			// Below tutorial state 4, only the first hook runs.
			if (TutorialManager.instance.GetTutState() < 4)
			{
				return;
			}

			GameData.instance.curPlayer.HookTrailer(GameData.instance.curMission.curTrailer.GetComponent<Trailer>());
			GameData.instance.curPlayer.HookTrailer(GameData.instance.curTrailer.GetComponent<Trailer>());
		}
		else
		{
			// With truck 0, hooking turns the trip to the cargo into the trip to the end: the
			// drop-off marker moves to endLocation and the GPS route is rebuilt.
			if (Account.instance.CurrentTruck == 0)
			{
				GameData.instance.UpdateTrailer(GameData.instance.curTrailer.GetComponent<Trailer>());
				instance.SetHookedTrailer();

				GameData.instance.curMission.cargoLocation.SetDropOff(false);
				GameData.instance.curMission.endLocation.SetDropOff(true);

				GPSMap.instance.CurBlockChanged();
				Debug.Log("Update GPS with: " + GameData.instance.curMission.cargoLocation.myBlock.name + " and " + GameData.instance.curMission.endLocation.myBlock.name);
				GameData.instance.UpdateGPSBlocks(GameData.instance.curMission.cargoLocation.myBlock, GameData.instance.curMission.endLocation.myBlock);
			}
			else
			{
				GameData.instance.curPlayer.HookTrailer(GameData.instance.curTrailer.GetComponent<Trailer>());
			}
		}
	}

	/// <summary>
	/// Sets the hooked trailer.
	/// </summary>
	public void SetHookedTrailer()
	{
		float healthForBusAfterHooking = 1;
		Debug.LogWarning("This code needs a fix");
		// With the factor at 1, this sets both health and max health to the current health.
		GameData.instance.UpdateHealth(GameData.instance.BusHealth * healthForBusAfterHooking);
		GameData.instance.UpdateMaxHealth(GameData.instance.BusHealth * healthForBusAfterHooking);
	}

	/// <summary>
	/// Sets the index of the camera.
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetCamera(int index, Transform target)
	{
		// Does nothing without a player, because the GPS camera follows the player's transform.
		if(GameData.instance.curPlayer == null)
		{
			return;
		}

		// index must be valid for CarCameras. The chosen preset's settings are copied onto
		// mainCamera, which is the camera that actually renders.
		curCam = CarCameras[index];

		mainCamera.target = target;
		mainCamera.mycamera = curCam.mycamera;
		mainCamera.distance = curCam.distance;
		mainCamera.height = curCam.height;
		mainCamera.yawAngle = curCam.yawAngle;
		mainCamera.pitchAngle = curCam.pitchAngle;
		mainCamera.rotationDamping = curCam.rotationDamping;
		mainCamera.heightDamping = curCam.heightDamping;

		gpsCamera.target = GameData.instance.curPlayer.transform;
		gpsCamera.gameObject.SetActive(true);
	}
}
