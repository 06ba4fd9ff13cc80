// The start's scene builder: makes what the Unity scene would hold, with every field the scripts read
// set before Awake (Engine.BeginScene defers Awake/OnEnable/Start until Engine.EndScene).
//
// Contract for the partial class (shared by SceneBuilder*.cs):
//   public static void Build();        Engine.Reset(); Engine.BeginScene(); BuildManagers(); BuildWorld();
//                                      BuildMenu(); BuildCompany(); BuildProps(); FillLeftovers(); Engine.EndScene();
//   public static Transform Prefabs;   inactive parent; prefabs live under it and never run
//   public static GameObject Make(string name, Transform parent = null, params Type[] components);
//                                      active GameObject; a UI one (a UI component asked for, or a parent with a
//                                      RectTransform) gets a RectTransform and a CanvasGroup
//   public static T Add<T>(string name, Transform parent = null) where T : Component;   Make + AddComponent
//   public static T Fill<T>(T c) where T : Component;   fills every still-null public/[SerializeField]
//                                      UnityEngine.Object field with a new child of the field's type named after
//                                      the field; arrays/lists/counts are not filled (set them explicitly)
//   public static T Find<T>(string name = null) where T : Component;   a component made so far (by object name)
//   public static GameObject FindObject(string name);   an object made so far by name, active ones first
//   public static T Blank<T>(string name);   a blank asset (Sprite, AudioClip, AnimationClip, Material)
//   public static Text MakeText(name, parent, text); Button MakeButton(name, parent, label); AnimationCurve Curve(t0, v0, ...);
//   public static void Set(object target, string field, object value);   sets a private/protected field
//   Every still-null UnityEvent field of every MonoBehaviour made through Make is given an empty event at the end
//   (Unity's serialiser never leaves one null).
//   public static Transform Managers;   active root of the managers (made first; Account, GameData, Database,
//                                      Constants, GameManager, ... UIManager, the shop); reach one with Find<T>()
//   After BuildMenu/BuildCompany, FillLeftovers() fills the UI fields of UIManager (MainMenuWindow, EmployeesWindow,
//   WorldmapWindow) and UnibillManager (VideoReward*, ShortOnFunds*) that the menu/company builders left null,
//   so set them there if a real screen should be used. GPSMap, InterfaceManager, MenuManager, TutorialManager
//   and the company managers are not made here.
//   static partial void BuildMenu();      SceneBuilder.Menu.cs
//   static partial void BuildCompany();   SceneBuilder.Company.cs
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TruckControls;
using WelbeVel.Purchasing.Impl;
using LoadingScreenC = WelbeVel.LoadingScreen.LoadingScreen;

namespace Host
{
	public static partial class SceneBuilder
	{
		/// <summary>Inactive parent of every prefab: its children never run.</summary>
		public static Transform Prefabs;

		/// <summary>Every GameObject made through Make, in creation order (for Find).</summary>
		static readonly List<GameObject> made = new List<GameObject>();

		/// <summary>Lock overlays by the buttons they lie over (later siblings, so drawn on top).</summary>
		static readonly Dictionary<Selectable, List<GameObject>> overlays = new Dictionary<Selectable, List<GameObject>>();

		/// <summary>Lays the overlay over the buttons: while it is active, a press lands on it (Unity's UI raycast).</summary>
		static void Cover(GameObject overlay, params Selectable[] covered)
		{
			foreach (Selectable s in covered)
			{
				if (!overlays.ContainsKey(s)) overlays[s] = new List<GameObject>();
				overlays[s].Add(overlay);
			}
		}

		/// <summary>The lock overlays that lie over a button.</summary>
		public static IEnumerable<GameObject> OverlaysOver(Selectable s)
		{
			return overlays.TryGetValue(s, out List<GameObject> list) ? list : new List<GameObject>();
		}

		/// <summary>Builds the whole scene afresh.</summary>
		public static void Build()
		{
			// The player's device culture: the game formats money with "C" and strips the dollar sign.
			System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");
			Engine.Reset();
			made.Clear();
			overlays.Clear();
			Engine.BeginScene();
			Prefabs = new GameObject("Prefabs").transform;
			Prefabs.gameObject.SetActive(false);
			BuildManagers();
			BuildWorld();
			BuildMenu();
			BuildCompany();
			BuildProps();
			FillLeftovers();
			Engine.EndScene();
		}

		static partial void BuildMenu();
		static partial void BuildCompany();

		/// <summary>Root of the managers (active); hostB and the company helper may parent theirs here too.</summary>
		public static Transform Managers;

		static bool IsUI(Type t)
		{
			return t != null && (t == typeof(RectTransform) || t == typeof(CanvasGroup) || t == typeof(Canvas)
				|| (t.Namespace == "UnityEngine.UI"));
		}

		/// <summary>An active GameObject under parent with the given components.</summary>
		public static GameObject Make(string name, Transform parent = null, params Type[] components)
		{
			GameObject go = new GameObject(name);
			made.Add(go);
			bool ui = parent != null && parent.GetComponent<RectTransform>() != null;
			foreach (Type t in components) if (IsUI(t)) ui = true;
			if (ui)
			{
				if (go.GetComponent<RectTransform>() == null) go.AddComponent(typeof(RectTransform));
				go.AddComponent(typeof(CanvasGroup));
			}
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (Type t in components)
				if (t != typeof(RectTransform) && t != typeof(CanvasGroup) && t != typeof(Transform) && go.GetComponent(t) == null)
					go.AddComponent(t);
			return go;
		}

		/// <summary>Make with a trigger box of that size and centre: stops, zones, the bus's own trigger.</summary>
		static GameObject MakeTrigger(string name, Transform parent, Vector3 size, Vector3 center, params Type[] components)
		{
			GameObject go = Make(name, parent, components);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = size;
			box.center = center;
			return go;
		}

		/// <summary>Make + AddComponent&lt;T&gt;.</summary>
		public static T Add<T>(string name, Transform parent = null) where T : Component
		{
			GameObject go = Make(name, parent, typeof(T));
			return go.GetComponent<T>();
		}

		/// <summary>Fills each still-null public/[SerializeField] UnityEngine.Object field of c with a new child.</summary>
		public static T Fill<T>(T c) where T : Component
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.IsInitOnly || f.IsLiteral || f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
					if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
					{
						// Unity's serialiser never leaves an event null.
						if (f.GetValue(c) == null) f.SetValue(c, Activator.CreateInstance(f.FieldType));
						continue;
					}
					if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) continue;
					UnityEngine.Object cur = f.GetValue(c) as UnityEngine.Object;
					if (cur != null) continue;
					object v = MakeValue(f.FieldType, f.Name, c.transform);
					if (v != null) f.SetValue(c, v);
				}
			}
			return c;
		}

		/// <summary>A placeholder value for a field of type ft (a new child named name, or a blank asset).</summary>
		static object MakeValue(Type ft, string name, Transform parent)
		{
			if (ft == typeof(GameObject)) return Make(name, parent, typeof(RectTransform));
			if (ft == typeof(Transform) || ft == typeof(RectTransform)) return Make(name, parent, typeof(RectTransform)).transform;
			if (typeof(Component).IsAssignableFrom(ft))
			{
				if (ft.IsAbstract || ft.IsInterface) return null;
				GameObject go = Make(name, parent, IsUI(ft) ? new[] { typeof(RectTransform), ft } : new[] { ft });
				return go.GetComponent(ft);
			}
			if (!ft.IsAbstract && (ft == typeof(Sprite) || ft == typeof(Material) || ft == typeof(AudioClip) || ft == typeof(AnimationClip)
				|| ft.Name == "Texture2D" || ft.Name == "Font" || ft.Name == "PhysicMaterial"))
				return Blank(ft, name);
			return null;
		}

		/// <summary>A blank asset (sprite, clip, material) of type T; Unity would load these from the project.</summary>
		public static T Blank<T>(string name) where T : UnityEngine.Object
		{
			return (T)Blank(typeof(T), name);
		}

		static UnityEngine.Object Blank(Type t, string name)
		{
			try
			{
				UnityEngine.Object o = (UnityEngine.Object)Activator.CreateInstance(t, true);
				o.name = name;
				return o;
			}
			catch (MissingMethodException) { return null; }
		}

		/// <summary>The first component of type T made so far (optionally on an object with that name), active or not.</summary>
		public static T Find<T>(string name = null) where T : Component
		{
			foreach (GameObject go in made)
			{
				if (go == null || (name != null && go.name != name)) continue;
				T c = go.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}

		/// <summary>A GameObject made by the builder with that name, active ones first (null if none).</summary>
		public static GameObject FindObject(string name)
		{
			GameObject inactive = null;
			foreach (GameObject go in made)
			{
				if (go == null || go.name != name) continue;
				if (go.activeInHierarchy) return go;
				if (inactive == null) inactive = go;
			}
			return inactive;
		}

		/// <summary>Sets a field (public or private) by name; for fields the builder must reach past their access.</summary>
		public static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>Makes a child UI Text with the given content.</summary>
		public static Text MakeText(string name, Transform parent, string text = "")
		{
			Text t = Make(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
			t.text = text;
			return t;
		}

		/// <summary>Makes a child UI Button (with an Image and a Text label).</summary>
		public static Button MakeButton(string name, Transform parent, string label = null)
		{
			GameObject go = Make(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
			Button b = go.GetComponent<Button>();
			b.targetGraphic = go.GetComponent<Image>();
			if (label != null) MakeText("Text", go.transform, label);
			return b;
		}

		/// <summary>A simple curve through the given (time, value) pairs.</summary>
		public static AnimationCurve Curve(params float[] tv)
		{
			List<Keyframe> keys = new List<Keyframe>();
			for (int i = 0; i + 1 < tv.Length; i += 2) keys.Add(new Keyframe(tv[i], tv[i + 1]));
			return new AnimationCurve(keys.ToArray());
		}

		// ---------------------------------------------------------------- managers

		/// <summary>Managers the world builder links up (set by BuildManagers).</summary>
		static GameManager gameManager;
		static WorldManager worldManager;
		static RectTransform managersCanvas;

		/// <summary>Highest player level; ExperienceRequired has one entry per level below it.</summary>
		public const int MaxLevel = 20;

		/// <summary>Every manager the scripts reach through a static instance, in Awake order.</summary>
		static void BuildManagers()
		{
			Managers = Make("Managers").transform;
			managersCanvas = (RectTransform)Make("ManagersCanvas", null, typeof(RectTransform), typeof(Canvas)).transform;

			// Start follows AddComponent order: EmployeeManager.Start loads the drivers before Account.Start
			// (EmpireManager.PreLoad pays their overdue wages); BuildCompany takes this one.
			Add<EmployeeManager>("EmployeeManager", Managers);
			Account account = Add<Account>("Account", Managers);
			account.MaxLevel = MaxLevel;
			Add<GameData>("GameData", Managers);
			BuildDatabase();
			BuildConstants();

			Add<AnalyticsManager>("AnalyticsManager", Managers);
			AddByName("GoogleAnalyticsV4", Managers);
			AddByName("HeyzapHandler", Managers);
			AddByName("AdsHandler", Managers);
			BuildAchievements();
			Add<AIPoolManager>("AIPoolManager", Managers);

			BuildGameManager();
			MissionManager missionManager = Add<MissionManager>("MissionManager", Managers);
			missionManager.MissionDescriptions = new List<string> { "Pick up the passengers at the stops and bring them to their destination." };
			missionManager.TrailerParkingSpot = Make("TrailerParkingSpot", missionManager.transform);
			missionManager.TrailerParkingSpot.SetActive(false);
			worldManager = Add<WorldManager>("WorldManager", Managers);
			worldManager.Density = 6;
			BuildTimeManager();

			GPS gps = Add<GPS>("GPS", Managers);
			gps.lineRenderer = Add<LineRenderer>("GPSLine", gps.transform);
			BuildSpawnManager();

			Add<FadeManager>("FadeManager", Managers);
			BuildLoadingScreen();
			ViolationManager violations = Add<ViolationManager>("ViolationManager", Managers);
			violations.messageText = MakeText("ViolationMessage", managersCanvas, "Violation! -50");
			violations.AccidentPenalty = 50;
			Add<UIManager>("UIManager", Managers).PopupParent = (RectTransform)Make("PopupParent", managersCanvas).transform;
			BuildStore();
		}

		/// <summary>Adds a plugin component by its type name when the stand-in is a Component (else nothing).</summary>
		static Component AddByName(string typeName, Transform parent)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(typeName);
				if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
					return Make(typeName, parent, t).GetComponent(t);
			}
			return null;
		}

		static void BuildConstants()
		{
			Constants c = Add<Constants>("Constants", Managers);
			c.ExperienceRequired = new int[MaxLevel];
			for (int i = 0; i < MaxLevel; i++) c.ExperienceRequired[i] = 500 + 250 * i;
			c.BaseXPReward = 50;
			c.BaseRewards = new[] { 100, 150, 250, 350 };
			c.CategoryTitles = new[] { "City bus", "City bus by night", "Intercity bus", "Intercity bus by night" };
			c.CategoryDescriptions = new[] {
				"Short rounds inside one town in daylight.",
				"Short rounds inside one town after dark.",
				"Passengers from one town to the next.",
				"Passengers from one town to the next, after dark." };
		}

		// ---------------------------------------------------------------- database: buses, passengers, dailies

		/// <summary>Invented bus line-up: name, licence, soft cost, hard cost, fuel, horn, gold multiplier, IAP pack. Gold multipliers are
		/// exact binary fractions, so the end screen's "n% More cash!" (float.ToString) reads whole.</summary>
		static readonly (string name, Account.LicenseType lic, int soft, int hard, float fuel, int horn, float gold, string iap)[] BusData = {
			("City Hopper", Account.LicenseType.ClassA, 0, 0, 100, 0, 1f, null),
			("Metro Twin", Account.LicenseType.ClassA, 15000, 150, 120, 1, 1f, null),
			("Ridge Liner", Account.LicenseType.ClassB, 40000, 400, 150, 0, 1.25f, null),
			("Valley Coach", Account.LicenseType.ClassB, 80000, 800, 180, 1, 1.5f, null),
			("Harbour Shuttle", Account.LicenseType.ClassA, 25000, 250, 110, -1, 1f, null),
			("Golden Cruiser", Account.LicenseType.ClassC, 0, 0, 200, 0, 1.5f, "a29_pack_goldbus"),
		};

		static void BuildDatabase()
		{
			Database db = Add<Database>("Database", Managers);
			db.maxPassengers = 20;
			db.maxPassengersBusStop = 6;
			db.maxBusStops = 3;
			db.maxdistance = 1000;
			db.passengerXPReward = 100;
			db.distanceXPReward = 50;
			db.distanceReward = 100;
			db.distanceHudOffset = 1000;
			db.stopSpeedBusStop = 5;

			for (int i = 0; i < BusData.Length; i++) db.AllTrucks.Add(MakeBus(i));
			for (int i = 0; i < 3; i++) db.AllPassengers.Add(MakePassenger(i));

			int[][] rewards = { new[] { 500, 600, 700, 800, 900, 1500 }, new[] { 1000, 1200, 1400, 1600, 1800, 3000 }, new[] { 2000, 2400, 2800, 3200, 3600, 6000 } };
			for (int i = 0; i < 3; i++)
			{
				DailyMission d = Add<DailyMission>("Daily" + i, db.transform);
				d.Rewards = new List<int>(rewards[i]);
				d.licenseRequired = (Account.LicenseType)i;
				d.TruckToUse = db.AllTrucks[2 + i].gameObject;
				db.AllDailies.Add(d);
			}
		}

		/// <summary>A bus prefab: Stats, BusPlayer with doors/seats/money effect, PassengerManager, body collider and Rigidbody, a BusTrigger.</summary>
		static BusPlayer MakeBus(int index)
		{
			var d = BusData[index];
			// The garage switches off the preview copies' engine sound and listener.
			GameObject go = Make("Bus" + index, Prefabs, typeof(Rigidbody), typeof(BoxCollider), typeof(Animation), typeof(AudioSource), typeof(Stats),
				typeof(SoundController), typeof(AudioListener));
			go.tag = "Truck";
			go.layer = 8;
			Rigidbody body = go.GetComponent<Rigidbody>();
			body.useGravity = false;
			BoxCollider box = go.GetComponent<BoxCollider>();
			box.size = new Vector3(2.5f, 3f, 12f);
			box.center = new Vector3(0, 1.5f, 0);

			Stats st = go.GetComponent<Stats>();
			st.Name = d.name;
			st.Unlocked = d.soft == 0 && d.hard == 0 && d.iap == null;
			st.licenseRequired = d.lic;
			st.SoftCost = d.soft;
			st.HardCost = d.hard;
			st.CanUpgrade = true;
			st.CanCustomize = d.iap == null;
			st.BoughtByIAP = d.iap ?? "";
			st.GoldMultiplier = d.gold;
			st.MaxFuel = d.fuel;
			st.CarHorn = d.horn;
			// Player: top speed MaxPower × 0.3 km/h, acceleration EngineInertia × 0.1 m/s², braking Tires m/s².
			st.MaxPowerStart = 200 + 20 * index; st.MaxPowerEnd = st.MaxPowerStart + 100;
			st.EngineInertiaStart = 15 + index; st.EngineInertiaEnd = st.EngineInertiaStart + 10;
			st.TiresStart = 4 + 0.5f * index; st.TiresEnd = st.TiresStart + 3;
			st.EngineSoftPrice = 1000 + 200 * index; st.EngineHardPrice = 10 + 2 * index;
			st.TiresSoftPrice = 800 + 150 * index; st.TiresHardPrice = 8 + 2 * index;
			st.ExhaustSoftPrice = 600 + 100 * index; st.ExhaustHardPrice = 6 + 2 * index;

			GameObject trigger = MakeTrigger("BusTrigger", go.transform, new Vector3(3f, 3f, 13f), new Vector3(0, 1.5f, 0));
			trigger.tag = BusStop.triggerTag;

			BusPlayer bus = go.AddComponent<BusPlayer>();
			bus.frontLights = new[] { Make("FrontLightL", go.transform, typeof(Light)), Make("FrontLightR", go.transform, typeof(Light)) };
			bus.brakeLights = new[] { Make("BrakeLightL", go.transform, typeof(Light)), Make("BrakeLightR", go.transform, typeof(Light)) };
			bus.indicatorLeft = new[] { Make("IndicatorL", go.transform, typeof(Light)) };
			bus.indicatorRight = new[] { Make("IndicatorR", go.transform, typeof(Light)) };
			bus.horns = new[] { Blank<AudioClip>("HornLow"), Blank<AudioClip>("HornHigh") };
			Transform seats = Make("Seats", go.transform).transform;
			for (int i = 0; i < 20; i++)
				Make("Seat" + i, seats).transform.localPosition = new Vector3(i % 2 == 0 ? -0.6f : 0.6f, 1.2f, 4f - (i / 2) * 0.8f);
			bus.passengerSeatsParent = seats;
			bus.doors = new BusPlayer.Door[2];
			for (int i = 0; i < 2; i++)
			{
				float z = i == 0 ? 4.5f : -1.5f;
				Transform door = Make("Door" + i, go.transform, typeof(AudioSource)).transform;
				door.localPosition = new Vector3(1.3f, 0, z);
				BusPlayer.Door dr = new BusPlayer.Door();
				dr.audioSource = door.GetComponent<AudioSource>();
				dr.openDoorClip = Blank<AnimationClip>("OpenDoor");
				dr.closeDoorClip = Blank<AnimationClip>("CloseDoor");
				dr.openSound = Blank<AudioClip>("DoorOpen");
				dr.closeSound = Blank<AudioClip>("DoorClose");
				dr.path = new Transform[3];
				Vector3[] pts = { new Vector3(2.5f, 0, z), new Vector3(1.3f, 0.4f, z), new Vector3(0, 1f, z) };
				for (int k = 0; k < 3; k++)
				{
					dr.path[k] = Make("Path" + k, door).transform;
					dr.path[k].localPosition = pts[k] - door.localPosition;
				}
				bus.doors[i] = dr;
			}
			bus.moneyEffect = new BusPlayer.MoneyEffect();
			bus.moneyEffect.moneySprite = Make("MoneySprite", go.transform).transform;
			bus.moneyEffect.moneySprite.localPosition = new Vector3(0, 4, 0);
			bus.moneyEffect.offset = 6;
			bus.moneyEffect.audioSource = go.GetComponent<AudioSource>();
			bus.moneyEffect.clip = Blank<AudioClip>("Coins");
			go.AddComponent<PassengerManager>();
			// A crash at 10 m/s relative speed costs 5 × 100 / 75 ≈ 6.7 health.
			go.AddComponent<Damage>().DamageCount = 5;
			return bus;
		}

		static Passengers MakePassenger(int index)
		{
			GameObject go = Make("Passenger" + index, Prefabs);
			Passengers p = go.AddComponent<Passengers>();
			p.walkSpeed = 4 + index * 0.5f;
			p.emotions = new GameObject[3];
			foreach (Passengers.Emotion e in Enum.GetValues(typeof(Passengers.Emotion)))
			{
				p.emotions[(int)e] = Make(e.ToString(), go.transform);
				p.emotions[(int)e].transform.localPosition = new Vector3(0, 2.3f, 0);
			}
			return p;
		}

		// ---------------------------------------------------------------- achievements

		static void BuildAchievements()
		{
			AchievementManager am = Add<AchievementManager>("AchievementManager", Managers);
			foreach (AchievementManager.AchievementType t in Enum.GetValues(typeof(AchievementManager.AchievementType)))
			{
				if (t == AchievementManager.AchievementType.None) continue;
				int baseGoal = 1;
				switch (t)
				{
					case AchievementManager.AchievementType.DriveDistance: baseGoal = 1000; break;
					case AchievementManager.AchievementType.PlayTime: baseGoal = 10; break;
					case AchievementManager.AchievementType.SpendGold: baseGoal = 50; break;
					case AchievementManager.AchievementType.CompleteMission: baseGoal = 1; break;
				}
				AchievementManager.Achievement a = new AchievementManager.Achievement();
				a.Name = t.ToString();
				a.achievementType = t;
				a.Description = "Reach the goal for " + t;
				a.Stages = 3;
				a.Goals = new List<int> { baseGoal, baseGoal * 5, baseGoal * 20 };
				a.Rewards = new List<int> { 5, 10, 25 };
				a.Titles = new List<string> { t + " I", t + " II", t + " III" };
				am.Achievements.Add(a);
			}
		}

		// ---------------------------------------------------------------- game manager, cameras, lights, time

		static void BuildGameManager()
		{
			GameManager gm = gameManager = Add<GameManager>("GameManager", Managers);
			GameObject cam = Make("MainCamera", null, typeof(Camera), typeof(CarCameras));
			cam.tag = "MainCamera";
			gm.mainCamera = cam.GetComponent<CarCameras>();
			gm.mainCamera.mycamera = cam.GetComponent<Camera>();
			float[][] presets = { new[] { 12f, 4f, 0f, 10f }, new[] { 20f, 8f, 0f, 20f }, new[] { 0.5f, 2f, 0f, 0f } };
			Transform presetRoot = Make("CameraPresets", Managers).transform;
			for (int i = 0; i < presets.Length; i++)
			{
				CarCameras c = Add<CarCameras>("CameraPreset" + i, presetRoot);
				c.mycamera = gm.mainCamera.mycamera;
				c.distance = presets[i][0]; c.height = presets[i][1]; c.yawAngle = presets[i][2]; c.pitchAngle = presets[i][3];
				c.rotationDamping = 3; c.heightDamping = 2;
				gm.CarCameras.Add(c);
			}
			GameObject gpsCam = Make("Camera GPS", null, typeof(Camera), typeof(CarCameras));
			gm.gpsCamera = gpsCam.GetComponent<CarCameras>();
			gm.gpsCamera.mycamera = gpsCam.GetComponent<Camera>();
			gm.gpsCamera.mycamera.orthographicSize = 150;
			gm.gpsCamera.height = 200; gm.gpsCamera.pitchAngle = 90;
			gpsCam.SetActive(false);
			gm.gpsRoadsMaterial = Blank<Material>("GPSRoads");
			gm.gpsGrassMaterial = Blank<Material>("GPSGrass");
			gm.GameLight = Make("GameLight", null, typeof(Light));
			gm.GameLight.SetActive(false);
			gm.MenuLight = Make("MenuLight", null, typeof(Light));
		}

		static void BuildTimeManager()
		{
			TimeManager tm = Add<TimeManager>("TimeManager", Managers);
			tm.SecondsToHoursRatio = 30;
			tm.Sun = gameManager.GameLight.transform;
			tm.SunLight = gameManager.GameLight.GetComponent<Light>();
			tm.skyboxMaterial = Blank<Material>("Skybox");
			tm.minIntensity = 0.1f;
			tm.maxIntensity = 1f;
			// Four periods of six hours: night, morning, afternoon, evening.
			Color night = new Color(0.05f, 0.05f, 0.15f), day = new Color(0.7f, 0.8f, 0.9f), dusk = new Color(0.8f, 0.5f, 0.3f);
			tm.TimeLine.Add(Period(0, 6, new Vector2(20, 150), new Vector2(30, 250), night, dusk));
			tm.TimeLine.Add(Period(6, 12, new Vector2(30, 250), new Vector2(50, 400), dusk, day));
			tm.TimeLine.Add(Period(12, 18, new Vector2(50, 400), new Vector2(30, 250), day, dusk));
			tm.TimeLine.Add(Period(18, 24, new Vector2(30, 250), new Vector2(20, 150), dusk, night));
			// The clock wraps to 0:00 and never reads 24:00, so the day's last period ends a minute earlier.
			tm.TimeLine[3].TimeEnd = new Vector2(23, 59);
		}

		static TimeManager.TimePeriod Period(int fromHour, int toHour, Vector2 fogStart, Vector2 fogEnd, Color c0, Color c1)
		{
			return new TimeManager.TimePeriod {
				TimeStart = new Vector2(fromHour, 0), TimeEnd = new Vector2(toHour, 0),
				FogLinearStart = fogStart, FogLinearEnd = fogEnd, FogColorStart = c0, FogColorEnd = c1 };
		}

		// ---------------------------------------------------------------- traffic

		static void BuildSpawnManager()
		{
			SpawnManager sm = Add<SpawnManager>("SpawnManager", Managers);
			string[] names = { "Hatchback", "Van", "Pickup" };
			for (int i = 0; i < names.Length; i++)
			{
				GameObject car = Make("NPC_" + names[i], Prefabs, typeof(Rigidbody), typeof(BoxCollider));
				car.tag = "Traffic";
				car.layer = 9;
				car.GetComponent<BoxCollider>().size = new Vector3(2f, 1.6f, 4.5f + i);
				car.GetComponent<BoxCollider>().center = new Vector3(0, 0.8f, 0);
				NPC npc = car.AddComponent<NPC>();
				npc.myRigidBody = car.GetComponent<Rigidbody>();
				npc.RayCastLayers = (1 << 0) | (1 << 8) | (1 << 9);
				npc.MoveSpeed = 8 + i;
				npc.brakeCurve = Curve(0, 0, 1, 1);
				for (int w = 0; w < 4; w++)
				{
					Transform wheel = Make("Wheel" + w, car.transform).transform;
					wheel.localPosition = new Vector3(w % 2 == 0 ? -0.9f : 0.9f, 0.35f, w < 2 ? 1.4f : -1.4f);
					npc.Wheels.Add(wheel);
				}
				sm.NPCs.Add(new SpawnManager.TrafficCar { Car = car });
			}
		}

		// ---------------------------------------------------------------- loading screen

		static void BuildLoadingScreen()
		{
			GameObject go = Make("LoadingScreen", managersCanvas, typeof(RectTransform));
			go.AddComponent<ShowAdWhenLoaded>();
			LoadingScreenC ls = go.AddComponent<LoadingScreenC>();
			ls.OverLay = Make("OverLay", go.transform, typeof(RectTransform));
			MakeText("LoadingText", ls.OverLay.transform, "Loading...");
			ls.BlackOverLay = Make("BlackOverLay", go.transform, typeof(RectTransform), typeof(Image));
			ls.loadingBar = MenuImage("LoadingBar", ls.OverLay.transform);
			ls.SceneDelay = 0.2f;
			ls.EnableAd = true;
			ls.OnAdClosedEvent = new UnityEngine.Events.UnityEvent();
			ls.OnSafetyCloseEvent = new UnityEngine.Events.UnityEvent();
			ls.OverLay.SetActive(false);
			ls.BlackOverLay.SetActive(false);
		}

		// ---------------------------------------------------------------- shop

		/// <summary>Invented packs: id, price, gold, truck to unlock, non-consumable, removes ads, label.</summary>
		static readonly (string id, float price, int gold, int truck, bool nonCons, bool noAds, string text)[] PackData = {
			("gold_small", 0.99f, 50, -1, false, false, "A handful of gold"),
			("gold_large", 4.99f, 300, -1, false, false, "A chest of gold"),
			(PurchasingConfiguration.NoAdsId, 2.99f, 0, -1, true, true, "No more ads"),
			// MenuManager.SetSpecialOffers hides the golden bus offer once this pack's id is saved as bought.
			("a29_pack_goldbus", 6.99f, 100, 5, true, false, "The Golden Cruiser"),
		};

		static void BuildStore()
		{
			BusSimulatorPurchasingConfiguration conf = Add<BusSimulatorPurchasingConfiguration>("PurchasingConfiguration", Managers);
			PurchasingConfiguration.ProductInfo[] infos = new PurchasingConfiguration.ProductInfo[PackData.Length];
			for (int i = 0; i < PackData.Length; i++)
				infos[i] = new PurchasingConfiguration.ProductInfo {
					ProductIdentifier = PackData[i].id,
					ProductType = PackData[i].nonCons ? WelbeVel.Purchasing.Api.PurchaseProductType.NonConsumable : WelbeVel.Purchasing.Api.PurchaseProductType.Consumable };
			Set(conf, "productInfos", infos);
			Set(conf, "googlePlayPublicKey", "");

			UnityIAPUnibillManager shop = Add<UnityIAPUnibillManager>("UnibillManager", Managers);
			shop.TestMode = false;
			UnibillPack[] packs = new UnibillPack[PackData.Length];
			for (int i = 0; i < PackData.Length; i++)
			{
				var d = PackData[i];
				UnibillPack p = packs[i] = Add<UnibillPack>("Pack_" + d.id, shop.transform);
				p.ID = d.id; p.Price = d.price; p.Reward = d.gold; p.UnlockThisTruck = d.truck;
				p.NonConsumable = d.nonCons; p.RemovesAds = d.noAds;
				p.CallToActionText = "BUY"; p.PromotionalText = d.text; p.DescriptionText = d.text + " for " + d.price.ToString("0.00");
				p.sprite = Blank<Sprite>(d.id);
			}
			Set(shop, "packs", packs);

			FreeGoldPopup fg = Add<FreeGoldPopup>("FreeGoldPopup", managersCanvas);
			fg.Canvas = Make("FreeGoldCanvas", fg.transform, typeof(RectTransform));
			MakeText("Title", fg.Canvas.transform, "Free gold! Watch a video for 10 gold");
			MenuButton("WatchButton", fg.Canvas.transform, "Watch", fg.ShowVideo);
			MenuButton("CloseButton", fg.Canvas.transform, "No thanks", fg.Close);
			fg.Canvas.SetActive(false);
		}

		/// <summary>Placeholders for the UI fields of UIManager and the shop manager the menu builders left empty.</summary>
		static void FillLeftovers()
		{
			// BuildCompany already set the three main windows and listed them in allMainWindows.
			Fill(Find<UIManager>());
			UnibillManager shop = Find<UnibillManager>();
			if (shop != null)
			{
				Fill(shop);
				shop.VideoRewardDisabled.SetActive(false);
				shop.ShortOnFundsVideoRewardDisabled.SetActive(false);
			}
			// Unity's serialiser never leaves a UnityEvent field null; scripts invoke them unchecked.
			foreach (GameObject go in made)
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
					for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract
								&& (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && f.GetValue(mb) == null)
								f.SetValue(mb, Activator.CreateInstance(f.FieldType));
		}
	}
}
