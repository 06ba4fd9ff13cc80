// The start's scene builder, menu part: the MenuManager with every screen it names (top bar, mission
// screen, garage, confirm purchase, end screen, shop, pause, fuel shops, licence upgrade,
// achievements, level up, customisation), the in-game HUD (InterfaceManager with the GPS minimap
// and the world map) and the TutorialManager (its windows here, its world in SceneBuilder.Tutorial.cs).
// The MenuManager is made first, so its Awake (which calls every screen's Init) runs before the
// screens' own messages. Texts, images and buttons are placeholders; counts and lists are set here.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneBuilder
	{
		static partial void BuildMenu()
		{
			MenuManager menu = Add<MenuManager>("MenuManager");
			// The Database is optional. Without it, trucks is 0, so the garage gets no truck slots
			// and no daily mission cards are made, but the HUD still gets its minimum of five
			// interface skins.
			Database db = Find<Database>();
			int trucks = db != null ? db.AllTrucks.Count : 0;

			// This canvas is kept only in a local. Nearly every screen hangs from it, while the
			// top bar gets a canvas of its own.
			Transform canvas = Make("Canvas", null, typeof(Canvas)).transform;
			GameObject topCanvas = Make("TopCanvas", null, typeof(Canvas));
			menu.topCanvas = topCanvas;
			menu.mainCanvas = Make("MainCanvas", null, typeof(Canvas)).GetComponent<Canvas>();
			// MainCanvas is stored on the menu but starts inactive, and nothing is built under it
			// here.
			menu.mainCanvas.gameObject.SetActive(false);

			menu.MenuMusic = Make("MenuMusic", null, typeof(AudioSource));
			menu.MenuCamera = Make("MenuCamera", null, typeof(Camera));
			// SelectableButton in the garage is given this camera, so its size is set before
			// BuildGarage runs.
			menu.MenuCamera.GetComponent<Camera>().orthographicSize = 100f;
			menu.MenuAmbientLight = new Color(0.6f, 0.6f, 0.7f);
			menu.GameAmbientLight = new Color(0.8f, 0.8f, 0.8f);
			menu.Background = MenuGo("Background", canvas);

			BuildMainMenu(menu, canvas);
			// The top bar is the one screen built under TopCanvas instead of the shared canvas.
			menu.topBar = BuildTopBar(topCanvas.transform);
			menu.interfaceManager = BuildInterface(canvas, trucks);
			menu.missionScreen = BuildMissionScreen(canvas, db, menu.MenuMusic);
			menu.garage = BuildGarage(menu, canvas, trucks);
			menu.confirmPurchase = BuildConfirmPurchase(canvas);
			menu.endScreen = BuildEndScreen(canvas);
			menu.Shop = BuildShop(canvas);
			menu.Pause = BuildPause(canvas);
			// The level-up screen has no builder of its own. Its only child is an OK button wired
			// to CloseLevelUp, and it is hidden until the game shows it.
			menu.levelUpScreen = Fill(Add<LevelUpScreen>("LevelUpScreen", canvas));
			MenuButton("CloseButton", menu.levelUpScreen.transform, "OK", menu.levelUpScreen.CloseLevelUp);
			menu.levelUpScreen.gameObject.SetActive(false);
			// Both fuel shops come from the same builder and differ only in the name. Their
			// children share names (BuySoft, BuyHard, CloseButton), so a click must say which
			// shop, e.g. `click EmergencyFuel/BuySoft`, which matches through the path end.
			menu.fuelShop = BuildFuelShop("FuelShop", canvas);
			menu.emergencyFuel = BuildFuelShop("EmergencyFuel", canvas);
			menu.licenseUpgrade = BuildLicenseUpgrade(canvas);
			menu.customization = Fill(Add<CustomizationHandler>("CustomizationHandler", canvas));
			menu.customization.gameObject.SetActive(false);

			// A popup given a null cancel label gets only its OK button, as VideoError and
			// AchievementPopup do. All four stay active as built, since nothing here hides them.
			menu.RateScreen = MenuPopup("RateScreen", canvas, "Do you like the game? Rate it!", "Rate", menu.Rate, "Later", menu.CloseRate);
			menu.VideoError = MenuPopup("VideoError", canvas, "No video available right now.", "OK", menu.CloseVideoError, null, null);
			menu.QuitConfirm = MenuPopup("QuitConfirm", canvas, "Do you really want to quit?", "Quit", menu.Quit, "Cancel", menu.CloseQuitConfirm);
			menu.AchievementPopup = MenuPopup("AchievementPopup", canvas, "New achievement!", "Show", menu.OpenAchievementMenu, null, null);

			// The tutorial is built last among the screens because it takes the finished
			// InterfaceManager and looks up its Viewports object by name.
			TutorialManager tm = BuildTutorialManager(canvas, menu.interfaceManager);
			menu.tutorialManager = tm;
			// BuildAchievementMenu returns nothing, so the menu made under the mission screen is
			// fetched back here. This line must stay after BuildMissionScreen.
			menu.achievementMenu = Find<AchievementMenu>();
		}

		// ---------------------------------------------------------------- small helpers

		/// <summary>A UI GameObject (RectTransform and CanvasGroup).</summary>
		static GameObject MenuGo(string name, Transform parent, bool active = true)
		{
			// Passing active false turns the object off only after it is made, and children can
			// still be added under it. The video-reward-disabled panels use this to start hidden.
			GameObject go = Make(name, parent, typeof(RectTransform));
			if (!active) go.SetActive(false);
			return go;
		}

		static Image MenuImage(string name, Transform parent)
		{
			return Make(name, parent, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		}

		/// <summary>
		/// Names get the index appended, so MenuSprites("MoodFill", 3) gives MoodFill0, MoodFill1
		/// and MoodFill2.
		/// </summary>
		static Sprite[] MenuSprites(string name, int n)
		{
			Sprite[] s = new Sprite[n];
			for (int i = 0; i < n; i++) s[i] = Blank<Sprite>(name + i);
			return s;
		}

		/// <summary>A RectTransform of the given size with an Image on it (for tweened buttons).</summary>
		static RectTransform MenuRect(string name, Transform parent, float w, float h)
		{
			RectTransform r = MenuImage(name, parent).rectTransform;
			r.sizeDelta = new Vector2(w, h);
			return r;
		}

		/// <summary>A button whose onClick runs action, as the scene's inspector wiring would.</summary>
		static Button MenuButton(string name, Transform parent, string label, UnityAction action)
		{
			// A null action leaves the button with no listener, so a click on it runs nothing but
			// a frame.
			Button b = MakeButton(name, parent, label);
			if (action != null) b.onClick.AddListener(action);
			return b;
		}

		/// <summary>A button with a price label; returns the label.</summary>
		static Text MenuPrice(string name, Transform parent, UnityAction action)
		{
			// The button gets a null label, and the returned Text is its child. Callers recover
			// the Button from the text's transform.parent, as the garage and licence screens do.
			return MakeText("Price", MenuButton(name, parent, null, action).transform);
		}

		static GameObject MenuPopup(string name, Transform parent, string message, string ok, UnityAction okAction, string cancel, UnityAction cancelAction)
		{
			GameObject go = MenuGo(name, parent);
			MakeText("Message", go.transform, message);
			MenuButton("OkButton", go.transform, ok, okAction);
			// The cancel button exists only when a cancel label is given. Its action may still be
			// null.
			if (cancel != null) MenuButton("CancelButton", go.transform, cancel, cancelAction);
			return go;
		}

		// ---------------------------------------------------------------- main menu and top bar

		static void BuildMainMenu(MenuManager menu, Transform canvas)
		{
			GameObject main = MenuGo("MainMenu", canvas);
			menu.MainMenu = main;
			Transform t = main.transform;
			MakeText("Title", t, "Bus Driver");
			// The career choice is a toggle, not a button, so `click CareerToggle` flips isOn and
			// ToggleCareer receives the new value.
			menu.CareerToggle = Make("CareerToggle", t, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
			MakeText("Label", menu.CareerToggle.transform, "Career");
			menu.CareerToggle.onValueChanged.AddListener(menu.ToggleCareer);
			// The realistic and arcade buttons live inside this 600 by 300 popup, not directly
			// under MainMenu.
			menu.CareerPopup = Make("CareerPopup", t, typeof(RectTransform)).GetComponent<RectTransform>();
			menu.CareerPopup.sizeDelta = new Vector2(600f, 300f);
			MenuButton("RealisticButton", menu.CareerPopup, "Realistic", menu.PlayRealistic);
			MenuButton("ArcadeButton", menu.CareerPopup, "Arcade", menu.PlayArcade);
			menu.CareerTooltip = MenuGo("CareerTooltip", t);
			MakeText("Text", menu.CareerTooltip.transform, "Choose a game mode");
			MenuButton("FreeRideButton", t, "Free Ride", menu.PlayFreeRide);
			menu.garageButton = MenuButton("GarageButton", t, "Garage", menu.OpenGarage).gameObject;
			// SetEmpire takes a bool while onClick takes no arguments, so a lambda fixes the
			// argument to true. The top bar's Company button does the same.
			menu.empireButton = MenuButton("EmpireButton", t, "Company", () => menu.SetEmpire(true)).gameObject;
			MenuButton("ShopButton", t, "Shop", menu.OpenShop);
			MenuButton("AchievementsButton", t, "Achievements", menu.OpenAchievementMenu);
			menu.FacebookButton = MenuButton("FacebookButton", t, "Facebook", menu.Facebook).gameObject;
			menu.InstagramButton = MenuButton("InstagramButton", t, "Instagram", menu.Instagram).gameObject;
			menu.GoldenTruckOffer = MenuGo("GoldenTruckOffer", t);

			// A slide-out settings panel.
			SideWindow side = Add<SideWindow>("SideWindow", t);
			side.myParent = side.GetComponent<RectTransform>();
			side.hint = MenuImage("Hint", side.transform).rectTransform;
			// The window slides along x between -300 and 0 at 1500 units per second. Placing
			// anchoredPosition at min makes it start at the -300 end.
			side.min = -300f;
			side.max = 0f;
			side.moveSpeed = 1500f;
			side.myParent.anchoredPosition = new Vector2(side.min, 0f);
			MakeText("Text", side.transform, "Settings");
			// A tap opens or closes it; a drag slides it and lets it go to the side the drag went.
			side.gameObject.AddComponent<Button>().onClick.AddListener(side.WindowClick);
			PointerEvents drag = side.gameObject.AddComponent<PointerEvents>();
			drag.down.AddListener(side.startDrag);
			drag.drag.AddListener(side.Dragging);
			drag.up.AddListener(side.endDrag);
		}

		static TopBar BuildTopBar(Transform parent)
		{
			TopBar top = Add<TopBar>("TopBar", parent);
			Transform t = top.transform;
			top.EmpireBtn = MenuButton("EmpireBtn", t, "Company", () => MenuManager.instance.SetEmpire(true));
			top.GarageBtn = MenuButton("GarageBtn", t, "Garage", top.OpenGarage);
			top.TruckgameBtn = MenuButton("TruckgameBtn", t, "Back to game", top.BackToGame);
			// The back-to-game button starts hidden, so `click TruckgameBtn` fails until the game
			// turns it on.
			top.TruckgameBtn.gameObject.SetActive(false);
			top.BackBtn = MenuButton("BackBtn", t, "Back", top.Back);
			MenuButton("ShopBtn", t, "+", top.OpenShop);
			MenuButton("LicenseBtn", t, "Upgrade licence", top.UpgradeLicense);
			MenuButton("MoreGamesBtn", t, "More games", top.MoreGames);
			top.LevelFill = Make("LevelFill", t, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
			top.MuteMusic = Make("MuteMusic", t, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
			top.MuteMusic.onValueChanged.AddListener(top.MutePressed);
			// Fill runs after every field is assigned, so it sees the buttons, slider and toggle
			// already set.
			return Fill(top);
		}

		// ---------------------------------------------------------------- in-game HUD

		static InterfaceManager BuildInterface(Transform canvas, int trucks)
		{
			InterfaceManager im = Add<InterfaceManager>("InterfaceManager", canvas);
			Transform t = im.transform;
			im.SteeringWheel = MenuImage("SteeringWheel", t);
			im.Dashboard = MenuImage("Dashboard", t);
			// The pedal buttons get no listeners. `hold` drives the pedals through UpdateThrottle
			// and UpdateBrake on this manager instead.
			im.GasButton = MakeButton("GasButton", t);
			im.BrakeButton = MakeButton("BrakeButton", t);
			im.HornButton = MenuButton("HornButton", t, "Horn", im.PlayHorn).gameObject;
			im.LeftArrow = MenuImage("LeftArrow", t);
			im.RightArrow = MenuImage("RightArrow", t);
			// With arrow control, Commands.SetInputs presses these through the pointer handlers on
			// every frame of a hold. For steer -0.5, the left arrow goes down, which runs
			// UpdateLeftArrow(true), and the right goes up, which runs UpdateRighArrow(false).
			PointerEvents left = im.LeftArrow.gameObject.AddComponent<PointerEvents>(), right = im.RightArrow.gameObject.AddComponent<PointerEvents>();
			left.down.AddListener(() => im.UpdateLeftArrow(true));
			left.up.AddListener(() => im.UpdateLeftArrow(false));
			right.down.AddListener(() => im.UpdateRighArrow(true));
			right.up.AddListener(() => im.UpdateRighArrow(false));
			im.Gear = MakeText("Gear", t, "N");
			GameObject timeWindow = MenuGo("TimeWindow", t);
			im.Time = MakeText("Time", timeWindow.transform, "12:00");
			im.IndicatorLeftToggle = Make("IndicatorLeftToggle", t, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
			im.IndicatorRightToggle = Make("IndicatorRightToggle", t, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
			im.ToggleLight = Make("ToggleLight", t, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
			im.IndicatorLeftToggle.onValueChanged.AddListener(im.IndicatorLeftPressed);
			im.IndicatorRightToggle.onValueChanged.AddListener(im.IndicatorRightPressed);
			im.ToggleLight.onValueChanged.AddListener(im.LightPressed);
			// Each slider is stored through reflection in the public field of the same name, e.g.
			// the "Fuel" slider goes into InterfaceManager.Fuel. If a field is missing, GetField
			// returns null and SetValue throws, which fails the scene build.
			foreach (string s in new[] { "Energy", "Fuel", "Health", "BrakeLimit" })
				typeof(InterfaceManager).GetField(s).SetValue(im, Make(s, t, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>());

			// Mission stats: happiness and passengers (hidden in arcade and free ride).
			im.Stats = MenuGo("Stats", t);
			Transform st = im.Stats.transform;
			im.Happiness = Make("Happiness", st, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
			// Happiness is read on a 0 to 100 scale.
			im.Happiness.maxValue = 100f;
			HappinessMeter hm = Add<HappinessMeter>("HappinessMeter", st);
			// The happiness meter gets three filled and three empty mood sprites.
			hm.MoodFill = MenuSprites("MoodFill", 3);
			hm.MoodEmpty = MenuSprites("MoodEmpty", 3);
			Fill(hm);
			Fill(Add<PassengerCount>("PassengerCount", st));

			// Dashboard gauges.
			Needle speed = Add<Needle>("SpeedNeedle", t);
			speed.myNeedleType = Needle.NeedleType.Speed;
			// Speed covers 0 to 120 and the RPM needle 0 to 3000. Both swing between rotations 120
			// and -120.
			speed.minRotation = 120f; speed.maxRotation = -120f; speed.minValue = 0f; speed.maxValue = 120f;
			Needle rpm = Add<Needle>("RPMNeedle", t);
			rpm.myNeedleType = Needle.NeedleType.RPM;
			rpm.minRotation = 120f; rpm.maxRotation = -120f; rpm.minValue = 0f; rpm.maxValue = 3000f;
			// Both gauges have a child named "Pointer", so their paths differ only by SpeedNeedle
			// or RPMNeedle.
			speed.targetGraphic = MenuImage("Pointer", speed.transform).rectTransform;
			rpm.targetGraphic = MenuImage("Pointer", rpm.transform).rectTransform;
			Make("CurrentSpeed", t, typeof(RectTransform), typeof(Text), typeof(ShowCurrentSpeed));
			ShowSpeedLimit limit = Make("SpeedLimitSign", t, typeof(RectTransform), typeof(Image), typeof(ShowSpeedLimit)).GetComponent<ShowSpeedLimit>();
			// The sign's text starts empty.
			limit.speedLimitGO = MakeText("SpeedLimitText", limit.transform, "").gameObject;

			// Camera buttons (one per camera preset) and the bus door button.
			GameObject viewports = MenuGo("Viewports", t);
			GameManager gm = Find<GameManager>();
			// There is one camera button per GameManager camera preset, with three when
			// GameManager is absent or has none.
			int cams = gm != null && gm.CarCameras.Count > 0 ? gm.CarCameras.Count : 3;
			for (int i = 0; i < cams; i++)
			{
				// The loop variable is copied so each lambda keeps its own index. Capturing i
				// instead would make every button switch to camera `cams`.
				int index = i;
				// The cast needs MakeButton's target graphic to be an Image, or it throws
				// InvalidCastException.
				im.CameraButtons.Add((Image)MenuButton("CameraButton" + i, viewports.transform, "Cam " + (i + 1), () => im.SwitchCamera(index)).targetGraphic);
			}
			im.busdoorButton = (Image)MenuButton("BusDoorButton", t, "Doors", im.OnOpenBusButtonClick).targetGraphic;
			im.turnAroundIcon = MenuImage("TurnAroundIcon", t).gameObject;
			MenuButton("PauseButton", t, "Pause", im.OpenPause);
			MenuButton("WorldMapButton", t, "Map", im.OpenWorldMap);

			// One skin per bus, and at least five (the tutorial uses entry 4).
			for (int i = 0; i < Math.Max(5, trucks); i++)
			{
				InterfaceManager.CustomInterface ci = new InterfaceManager.CustomInterface();
				ci.Name = "Interface " + i;
				ci.Arrows = Blank<Sprite>("Arrows"); ci.SteeringWheel = Blank<Sprite>("SteeringWheel"); ci.Dashboard = Blank<Sprite>("Dashboard");
				ci.Gas = Blank<Sprite>("Gas"); ci.GasPressed = Blank<Sprite>("GasPressed");
				ci.Brake = Blank<Sprite>("Brake"); ci.BrakePressed = Blank<Sprite>("BrakePressed");
				im.CustomInterfaces.Add(ci);
			}
			im.gpsMap = BuildGPSMap(t);
			im.worldMap = BuildWorldMap(t);
			return Fill(im);
		}

		static GPSMap BuildGPSMap(Transform parent)
		{
			GPSMap map = Add<GPSMap>("GPSMap", parent);
			map.mapParent = MenuImage("MapParent", map.transform).rectTransform;
			// The map window and its centre tile are both 256 by 256.
			map.mapParent.sizeDelta = new Vector2(256f, 256f);
			map.mapContainer = MenuGo("MapContainer", map.mapParent).GetComponent<RectTransform>();
			Transform c = map.mapContainer;
			map.CenterMap = MenuImage("CenterMap", c);
			map.CenterMap.rectTransform.sizeDelta = new Vector2(256f, 256f);
			// Four neighbour tiles go around the centre one inside the container.
			for (int i = 0; i < 4; i++) map.NeighbourMaps.Add(MenuImage("NeighbourMap" + i, c));
			map.lineRendererImage = MenuImage("LineRendererImage", c).rectTransform;
			map.CargoPickupIcon = MenuImage("CargoPickupIcon", c).rectTransform;
			map.FinishIcon = MenuImage("FinishIcon", c).rectTransform;
			map.GasStationIcon = MenuImage("GasStationIcon", c).rectTransform;
			map.GasStationIcon2 = MenuImage("GasStationIcon2", c).rectTransform;
			// The border icons hang from MapParent, next to the container rather than inside it.
			map.BorderCargoPickupIcon = MenuImage("BorderCargoPickupIcon", map.mapParent).rectTransform;
			map.BorderFinishIcon = MenuImage("BorderFinishIcon", map.mapParent).rectTransform;
			map.CalculatingGPS = MakeText("CalculatingGPS", map.transform, "Calculating route...").gameObject;
			// The route-calculating notice starts hidden.
			map.CalculatingGPS.SetActive(false);
			return Fill(map);
		}

		static WorldMap BuildWorldMap(Transform parent)
		{
			WorldMap wm = Add<WorldMap>("WorldMap", parent);
			wm.Container = MenuGo("Container", wm.transform).GetComponent<RectTransform>();
			Transform c = wm.Container;
			wm.Tile = MenuImage("Tile", c);
			// Each world-map tile image is 20 by 20.
			wm.Tile.rectTransform.sizeDelta = new Vector2(20f, 20f);
			wm.Location = MenuImage("Location", c);
			wm.GasStation = MenuImage("GasStation", c);
			wm.Sleep = MenuImage("Sleep", c);
			wm.MissionPickup = MenuImage("MissionPickup", c);
			wm.Player = MenuImage("Player", c).rectTransform;
			// The centre block is set before Fill and GenerateWorldMap, so generation reads it.
			wm.centerBlock = BlockAt(0, 0);
			MenuButton("CloseButton", wm.transform, "Close", wm.CloseWorldMap);
			Fill(wm);
			// The tiles and icons are baked into the scene (nothing in the game calls GenerateWorldMap), from
			// the main world only: the tutorial road is made after this.
			wm.GenerateWorldMap();
			// Opened by InterfaceManager.OpenWorldMap (its FixedUpdate follows the bus).
			wm.gameObject.SetActive(false);
			return wm;
		}

		// ---------------------------------------------------------------- missions

		static MissionCard MenuMissionCard(string name, Transform parent)
		{
			// Locked and Selected are read right after Fill, so Fill must have assigned them, or
			// this throws. Each card starts neither locked nor selected.
			MissionCard card = Fill(Add<MissionCard>(name, parent));
			card.Locked.SetActive(false);
			card.Selected.SetActive(false);
			return card;
		}

		static MissionScreen BuildMissionScreen(Transform canvas, Database db, GameObject music)
		{
			MissionScreen ms = Add<MissionScreen>("MissionScreen", canvas);
			Transform t = ms.transform;
			ms.MenuMusic = music;
			ms.selectedCategoryImage = Blank<Sprite>("SelectedCategory");
			ms.normalCategoryImage = Blank<Sprite>("NormalCategory");
			ms.CategoryBar = MenuGo("CategoryBar", t);
			string[] tabs = { "Missions", "Daily", "Achievements" };
			for (int i = 0; i < tabs.Length; i++)
			{
				// The index copy gives each tab its own number: 0 is Missions, 1 is Daily and 2 is
				// Achievements.
				int index = i;
				ms.CategoryButtons.Add((Image)MenuButton("CategoryButton" + i, ms.CategoryBar.transform, tabs[i], () => ms.SelectCategory(index)).targetGraphic);
			}

			// One card per mission category, in the enum's order.
			ms.MissionSelection = MenuGo("MissionSelection", t);
			// Cards follow the enum by position, so card i selects the mission type with ordinal
			// i, and CategorySprites gets one entry per card in the same order.
			int categories = Enum.GetValues(typeof(MissionManager.MissionCategory)).Length;
			for (int i = 0; i < categories; i++)
			{
				MissionCard card = MenuMissionCard("MissionCard" + i, ms.MissionSelection.transform);
				int index = i;
				card.gameObject.AddComponent<Button>().onClick.AddListener(() => ms.SelectMissionType(index));
				ms.missionCards.Add(card);
				ms.CategorySprites.Add(Blank<Sprite>("Category" + i));
			}
			foreach (string c in new[] { "ClassA", "ClassB", "ClassC" }) ms.ClassSprites.Add(Blank<Sprite>(c));

			// The description of the chosen category: its missions, the goals and the rewards.
			ms.MissionDescription = MenuGo("MissionDescription", t);
			Transform d = ms.MissionDescription.transform;
			// There are exactly three category cards, and SelectMission receives 0, 1 or 2.
			for (int i = 0; i < 3; i++)
			{
				MissionCard card = MenuMissionCard("CategoryCard" + i, d);
				int index = i;
				card.gameObject.AddComponent<Button>().onClick.AddListener(() => ms.SelectMission(index));
				ms.categoryCards.Add(card);
			}
			ms.curDailyCard = MenuMissionCard("DailyCard", d);
			// As with the HUD sliders, each text goes into the MissionScreen field of the same
			// name through reflection.
			foreach (string s in new[] { "Title", "Description", "StartGoal", "PickupGoal", "DeliverGoal", "CashReward", "XPReward" })
				typeof(MissionScreen).GetField(s).SetValue(ms, MakeText(s, d));
			ms.BonusObject = MenuGo("BonusObject", d);
			ms.CashBonusReward = MakeText("CashBonusReward", ms.BonusObject.transform);
			MenuButton("AcceptButton", d, "Start", ms.AcceptMission);
			MenuButton("BackButton", d, "Back", ms.GoBack);
			// The description panel starts hidden, along with the daily and achievement panels
			// below, while MissionSelection stays as built.
			ms.MissionDescription.SetActive(false);

			// One card per daily mission.
			ms.DailyMissionSelection = MenuGo("DailyMissionSelection", t);
			// The db check is in the loop condition, so with no Database the daily panel is left
			// empty.
			for (int i = 0; db != null && i < db.AllDailies.Count; i++)
			{
				DailyMissionCard card = Add<DailyMissionCard>("DailyMissionCard" + i, ms.DailyMissionSelection.transform);
				card.curMission = db.AllDailies[i];
				// There is one day marker per reward, with at least one: 7 rewards give Day1 to
				// Day7, and none gives Day1 alone.
				for (int k = 0; k < Math.Max(1, card.curMission.Rewards.Count); k++)
					card.DayButtons.Add(MenuImage("Day" + (k + 1), card.transform));
				card.DayCompletedSprite = Blank<Sprite>("DayCompleted");
				card.DayNormalSprite = Blank<Sprite>("DayNormal");
				int index = i;
				card.gameObject.AddComponent<Button>().onClick.AddListener(() => ms.SelectDailyMission(index));
				Fill(card);
				ms.dailyMissionCards.Add(card);
			}
			ms.DailyMissionSelection.SetActive(false);

			ms.AchievementSelection = MenuGo("AchievementSelection", t);
			BuildAchievementMenu(ms.AchievementSelection.transform);
			ms.AchievementSelection.SetActive(false);
			return Fill(ms);
		}

		static void BuildAchievementMenu(Transform parent)
		{
			AchievementMenu am = Add<AchievementMenu>("AchievementMenu", parent);
			AchievementManager manager = Find<AchievementManager>();
			// Without an AchievementManager the list is empty and the menu has no cards.
			List<AchievementManager.Achievement> list = manager != null ? manager.Achievements : new List<AchievementManager.Achievement>();
			// Every card gets the same number of star slots, the largest stage count with a
			// minimum of three. Stages of 1 and 5 give five slots per card.
			int stars = 3;
			foreach (AchievementManager.Achievement a in list) stars = Math.Max(stars, a.Stages);
			for (int i = 0; i < list.Count; i++)
			{
				AchievementCard card = Add<AchievementCard>("AchievementCard" + i, am.transform);
				Transform t = card.transform;
				card.Title = MakeText("Title", t);
				card.Goal = MakeText("Goal", t);
				card.GoalSlider = Make("GoalSlider", t, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
				card.Amount = MakeText("Amount", t);
				card.Reward = MakeText("Reward", MenuGo("RewardPanel", t).transform);
				card.ClaimButton = MenuButton("ClaimButton", t, "Claim", card.Claim).gameObject;
				// Each star sits in its own slot: stars past an achievement's stages hide their slot.
				for (int s = 0; s < stars; s++)
					card.Stars.Add(MenuImage("Star", MenuGo("StarSlot" + s, t).transform).gameObject);
				am.AchievementCards.Add(card);
			}
		}

		// ---------------------------------------------------------------- garage and purchases

		static Garage BuildGarage(MenuManager menu, Transform canvas, int trucks)
		{
			Garage g = Add<Garage>("Garage", canvas);
			Transform t = g.transform;
			// The 3D preview stage: one slot per bus, far from the road world.
			GameObject stage = Make("MenuTrucks");
			// The preview stage sits at z -5000 as a root object.
			stage.transform.position = new Vector3(0f, 0f, -5000f);
			menu.MenuTrucks = stage;
			g.TruckCamera = Make("TruckCamera", stage.transform).transform;
			GameObject[] slots = new GameObject[trucks];
			for (int i = 0; i < trucks; i++)
			{
				slots[i] = Make("TruckSlot" + i, stage.transform);
				// Slots are spaced 20 units apart on local x, so slot 3 sits at x 60.
				slots[i].transform.localPosition = new Vector3(i * 20f, 0f, 0f);
				g.Trucks.Add(slots[i].transform);
			}
			CameraTouchPanel rotate = Add<CameraTouchPanel>("CameraTouchPanel", t);
			// The touch panel is given the same slot objects as the garage's Trucks list.
			rotate.Targets = slots;
			// A button that scales with the menu camera's size.
			SelectableButton sb = Add<SelectableButton>("SelectableButton", t);
			sb.myCamera = menu.MenuCamera.GetComponent<Camera>();
			sb.scalingFactor = Vector2.one;
			sb.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 80f);
			// The stage is turned off only after every slot and the touch panel are in place.
			stage.SetActive(false);

			string[] parts = { "Engine", "Tires", "Exhaust" };
			for (int i = 0; i < parts.Length; i++)
			{
				// The index copy makes 0 Engine, 1 Tires and 2 Exhaust in SelectUpgrade.
				int index = i;
				UpgradeSelectButton b = Fill(Add<UpgradeSelectButton>(parts[i] + "Button", t));
				b.gameObject.AddComponent<Button>().onClick.AddListener(() => g.SelectUpgrade(index));
				g.UpgradeButtons.Add(b);
			}
			g.HorsePowerBlocks = new List<Image>();
			g.AccelerationBlocks = new List<Image>();
			g.BrakeBlocks = new List<Image>();
			// Each stat bar has five blocks.
			for (int i = 0; i < 5; i++)
			{
				g.HorsePowerBlocks.Add(MenuImage("HorsePowerBlock" + i, t));
				g.AccelerationBlocks.Add(MenuImage("AccelerationBlock" + i, t));
				g.BrakeBlocks.Add(MenuImage("BrakeBlock" + i, t));
			}
			// The buy and equip buttons and the licence note sit on the panel of a bus that is not equipped.
			g.NotEquipped = MenuGo("NotEquipped", t);
			Transform ne = g.NotEquipped.transform;
			g.BuyButton = MenuGo("BuyButton", ne);
			// The bool picks the currency: true is the soft price, false the hard price. This is
			// the same for upgrades, fuel and licences.
			g.BuySoftPrice = MenuPrice("BuySoft", g.BuyButton.transform, () => g.BuyTruck(true));
			g.BuyHardPrice = MenuPrice("BuyHard", g.BuyButton.transform, () => g.BuyTruck(false));
			g.EquipButton = MenuButton("EquipButton", ne, "Equip", g.EquipTruck).gameObject;
			g.LicenseRequired = MenuGo("LicenseRequired", ne);
			g.LicenseText = MakeText("LicenseText", g.LicenseRequired.transform);
			// The licence note is given as an overlay over both buy buttons, recovered from their
			// price labels' parents.
			Cover(g.LicenseRequired, g.BuySoftPrice.transform.parent.GetComponent<Button>(), g.BuyHardPrice.transform.parent.GetComponent<Button>());
			g.BuyUpgradesButtons = MenuGo("BuyUpgradesButtons", t);
			g.SoftPrice = MenuPrice("UpgradeSoft", g.BuyUpgradesButtons.transform, () => g.UpgradeSelected(true));
			g.HardPrice = MenuPrice("UpgradeHard", g.BuyUpgradesButtons.transform, () => g.UpgradeSelected(false));
			// The customize button gets no listener here.
			g.CustomizeButton = MakeButton("CustomizeButton", t, "Customize");
			MenuButton("NextTruck", t, ">", () => g.ChangeTruck(1));
			MenuButton("PreviousTruck", t, "<", () => g.ChangeTruck(-1));
			g.IAPPack = Add<UnibillMenuItem>("IAPPack", t);
			UnibillPack[] packs = UnityEngine.Object.FindObjectsOfType<UnibillPack>();
			// The pack is the first UnibillPack found. With none, myPack stays unset when Fill
			// runs.
			if (packs.Length > 0) g.IAPPack.myPack = packs[0];
			Fill(g.IAPPack);
			g.IAPPack.gameObject.AddComponent<Button>().onClick.AddListener(g.IAPPack.OnClick);
			// The offer starts hidden.
			g.IAPPack.gameObject.SetActive(false);
			g.GoldBonus = MenuGo("GoldBonus", t);
			g.GoldTextBonus = MakeText("GoldTextBonus", g.GoldBonus.transform);
			return Fill(g);
		}

		static ConfirmPurchase BuildConfirmPurchase(Transform canvas)
		{
			ConfirmPurchase cp = Add<ConfirmPurchase>("ConfirmPurchase", canvas);
			cp.ConfirmPurchaseScreen = MenuGo("ConfirmPurchaseScreen", cp.transform);
			Transform s = cp.ConfirmPurchaseScreen.transform;
			// The enough-currency panel is nested inside the confirm screen, and so is the
			// not-enough-currency panel made below.
			cp.EnoughCurrencyScreen = MenuGo("EnoughCurrencyScreen", s);
			Transform e = cp.EnoughCurrencyScreen.transform;
			MakeText("Message", e, "Buy for");
			cp.AmountLabel = MakeText("AmountLabel", e);
			cp.SoftIcon = MenuImage("SoftIcon", e).gameObject;
			cp.HardIcon = MenuImage("HardIcon", e).gameObject;
			MenuButton("ConfirmButton", e, "Confirm", cp.ProcessPayment);
			MenuButton("CancelButton", e, "Cancel", cp.CloseEnoughCurrency);
			cp.NotEnoughCurrencyScreen = MenuGo("NotEnoughCurrencyScreen", s);
			MakeText("Message", cp.NotEnoughCurrencyScreen.transform, "Not enough money!");
			MenuButton("CloseButton", cp.NotEnoughCurrencyScreen.transform, "OK", cp.CloseNotEnoughCurrency);
			UnibillManager um = Find<UnibillManager>();
			// The UnibillManager is optional. When present, its short-on-funds fields are pointed
			// at controls on this screen, separate from the shop's video fields set later.
			if (um != null)
			{
				Transform n = cp.NotEnoughCurrencyScreen.transform;
				um.ShortOnFundsVideoRewardButton = MenuButton("VideoRewardButton", n, "Watch a video: 5 gold", um.WatchVideoForGold);
				// This disabled panel is made inactive, and its LockedTime text is a child of it.
				um.ShortOnFundsVideoRewardDisabled = MenuGo("VideoRewardDisabled", n, false);
				um.ShortOnFundsLockedTime = MakeText("LockedTime", um.ShortOnFundsVideoRewardDisabled.transform);
			}
			return cp;
		}

		static EndScreen BuildEndScreen(Transform canvas)
		{
			EndScreen es = Add<EndScreen>("EndScreen", canvas);
			Transform t = es.transform;
			es.Success = MenuGo("Success", t);
			Transform s = es.Success.transform;
			es.VideoRewardButton = MenuButton("VideoRewardButton", s, "Watch video: bonus", es.WatchVideoReward).gameObject;
			// Each tween rect is a 200 by 60 child of the video button it belongs to.
			es.VideoRewardTween = MenuRect("VideoRewardTween", es.VideoRewardButton.transform, 200f, 60f);
			es.RewardAddition = MakeText("RewardAddition", s);
			es.GoldBonus = MenuGo("GoldBonus", s);
			es.goldTextBonus = MakeText("GoldTextBonus", es.GoldBonus.transform);
			es.Failed = MenuGo("Failed", t);
			es.VideoPenaltyButton = MenuButton("VideoPenaltyButton", es.Failed.transform, "Watch video: no penalty", es.WatchVideoPenalty).gameObject;
			es.VideoPenaltyTween = MenuRect("VideoPenaltyTween", es.VideoPenaltyButton.transform, 200f, 60f);
			// The end screen's mission card goes through the same builder, so it too starts
			// unlocked and unselected.
			es.missionCard = MenuMissionCard("MissionCard", t);
			MenuButton("ClaimButton", t, "Claim", es.Claim);
			MenuButton("RetryButton", t, "Retry", es.Retry);
			MenuButton("QuitButton", t, "Menu", es.Quit);
			return Fill(es);
		}

		static GameObject BuildShop(Transform canvas)
		{
			GameObject shop = MenuGo("Shop", canvas);
			Transform t = shop.transform;
			// There is one shop item per UnibillPack found, named "Pack " plus the pack's ID.
			foreach (UnibillPack pack in UnityEngine.Object.FindObjectsOfType<UnibillPack>())
			{
				UnibillMenuItem item = Add<UnibillMenuItem>("Pack " + pack.ID, t);
				item.myPack = pack;
				Fill(item);
				item.gameObject.AddComponent<Button>().onClick.AddListener(item.OnClick);
			}
			Button b = MakeButton("NoAdsButton", t, "No ads");
			// The component is added and its method bound as a listener in the same step.
			b.onClick.AddListener(b.gameObject.AddComponent<NoAdsButton>().BuyNoAds);
			b = MakeButton("RestorePurchaseButton", t, "Restore purchases");
			b.onClick.AddListener(b.gameObject.AddComponent<RestorePurchaseButton>().RestorePurchase);
			b = MakeButton("UnlockAllButton", t, "Unlock all");
			b.onClick.AddListener(b.gameObject.AddComponent<UnlockAllButton>().BuyUnlockAll);
			// The close lambda reads MenuManager.instance at click time.
			MenuButton("CloseButton", t, "Close", () => MenuManager.instance.CloseShop());
			// The free-gold video button of the shop manager, locked for three hours after three videos.
			UnibillManager um = Find<UnibillManager>();
			if (um != null)
			{
				// These are different fields from the ShortOnFunds ones set on the
				// confirm-purchase screen, so both screens get their own video button.
				um.VideoRewardButton = MenuButton("VideoRewardButton", t, "Watch a video: 5 gold", um.WatchVideoForGold);
				um.VideoRewardDisabled = MenuGo("VideoRewardDisabled", t, false);
				um.LockedTime = MakeText("LockedTime", um.VideoRewardDisabled.transform);
			}
			shop.SetActive(false);
			return shop;
		}

		static GameObject BuildPause(Transform canvas)
		{
			Pause p = Add<Pause>("Pause", canvas);
			Transform t = p.transform;
			MakeText("Title", t, "Paused");
			// Pause has its own music toggle, separate from the top bar's.
			p.MuteMusic = Make("MuteMusic", t, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
			p.MuteMusic.onValueChanged.AddListener(p.MutePressed);
			// In Account.ControlType's order; a toggle turned on chooses its control.
			string[] controls = { "Steering", "Arrows", "Tilt" };
			for (int i = 0; i < controls.Length; i++)
			{
				Toggle tg = Make(controls[i], t, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
				// Each toggle is stored in the Pause field of the same name, e.g. Pause.Arrows.
				typeof(Pause).GetField(controls[i]).SetValue(p, tg);
				int type = i;
				// Only a toggle turning on calls SetControlType with its position: 0 for Steering,
				// 1 for Arrows and 2 for Tilt. Turning one off calls nothing.
				tg.onValueChanged.AddListener(on => { if (on) p.SetControlType(type); });
			}
			MenuButton("ResumeButton", t, "Resume", () => MenuManager.instance.ClosePause());
			MenuButton("MenuButton", t, "Quit to menu", () => MenuManager.instance.CloseToMenu());
			p.gameObject.SetActive(false);
			// MenuManager.Pause holds a GameObject, so the object is returned rather than the
			// component.
			return p.gameObject;
		}

		static FuelShop BuildFuelShop(string name, Transform canvas)
		{
			FuelShop fs = Add<FuelShop>(name, canvas);
			Transform t = fs.transform;
			fs.SoftPrice = MenuPrice("BuySoft", t, () => fs.BuyFuel(true));
			fs.HardPrice = MenuPrice("BuyHard", t, () => fs.BuyFuel(false));
			// The video reward field is a RectTransform, so its Button is added to the object
			// afterwards.
			fs.VideoRewardButton = MenuRect("VideoRewardButton", t, 200f, 60f);
			fs.VideoRewardButton.gameObject.AddComponent<Button>().onClick.AddListener(fs.WatchVideo);
			MenuButton("CloseButton", t, "Close", fs.CloseFuelShop);
			return Fill(fs);
		}

		static LicenseUpgrade BuildLicenseUpgrade(Transform canvas)
		{
			LicenseUpgrade lu = Add<LicenseUpgrade>("LicenseUpgrade", canvas);
			Transform t = lu.transform;
			// Licence B costs 5000 soft or 50 hard, and licence C costs 20000 soft or 150 hard.
			lu.BSoftCost = 5000; lu.BHardCost = 50;
			lu.CSoftCost = 20000; lu.CHardCost = 150;
			lu.BSoftPrice = MenuPrice("BuyBSoft", t, () => lu.BuyBLicense(true));
			lu.BHardPrice = MenuPrice("BuyBHard", t, () => lu.BuyBLicense(false));
			lu.CSoftPrice = MenuPrice("BuyCSoft", t, () => lu.BuyCLicense(true));
			lu.CHardPrice = MenuPrice("BuyCHard", t, () => lu.BuyCLicense(false));
			// Over each licence's buy buttons: locked below its level, and once owned.
			Button[] b = { lu.BSoftPrice.transform.parent.GetComponent<Button>(), lu.BHardPrice.transform.parent.GetComponent<Button>() };
			Button[] c = { lu.CSoftPrice.transform.parent.GetComponent<Button>(), lu.CHardPrice.transform.parent.GetComponent<Button>() };
			// Each pair of buttons is given two overlays, locked and purchased. The assignment
			// inside the call stores the overlay and passes it on.
			Cover(lu.BLocked = MenuGo("BLocked", t), b);
			Cover(lu.BPurchased = MenuGo("BPurchased", t), b);
			Cover(lu.CLocked = MenuGo("CLocked", t), c);
			Cover(lu.CPurchased = MenuGo("CPurchased", t), c);
			MenuButton("CloseButton", t, "Close", lu.CloseLicenseUpgrade);
			return Fill(lu);
		}

		// ---------------------------------------------------------------- tutorial

		/// <summary>
		/// The driving tutorial's windows, one per tutState, with the button each one has: N = next window
		/// (CloseAndNext), C = close and resume (CloseTutorialWindow; the bus, a stop or a trigger opens
		/// the next one), F = finish, - = none (state 5 moves on by itself once everyone is in).
		/// </summary>
		static readonly (string text, char button)[] TutorialSteps =
		{
			("Welcome to the bus driving school!", 'N'),
			("Drive to the bus stop ahead. Use the pedals and steer.", 'C'),
			("This is the bus stop. Open the doors with the door button, and close them when everyone is in.", 'C'),
			("All passengers are in.", 'N'),
			("Switch the view with the camera buttons.", 'N'),
			("Check that the doors are closed.", '-'),
			("Close the doors before you drive on.", 'N'),
			("Follow the GPS route on the minimap.", 'C'),
			("Low on fuel? Stop at a gas station to refuel.", 'C'),
			("Drive to the last stop and stop there.", 'C'),
			("Open the doors to let the passengers out.", 'C'),
			("All passengers are out.", 'N'),
			("Well done, your passengers are happy!", 'N'),
			("You finished the tutorial!", 'F'),
		};

		static TutorialManager BuildTutorialManager(Transform canvas, InterfaceManager im)
		{
			// The tutorial world comes first: its stops must run their Awake (which hides them) before
			// the TutorialManager's Awake hides them and the whole tutorial world.
			Action<TutorialManager> linkWorld = BuildTutorialWorld();
			// The world must already exist, which is why the world builder returns a linker
			// instead of being given the manager.
			TutorialManager tm = Add<TutorialManager>("TutorialManager");
			linkWorld(tm);
			GameObject windows = MenuGo("TutorialWindows", canvas);
			for (int i = 0; i < TutorialSteps.Length; i++)
			{
				GameObject w = MenuGo("TutorialWindow" + i, windows.transform);
				MakeText("Text", w.transform, TutorialSteps[i].text);
				// A '-' step falls through the switch with no button, leaving window 5 with text
				// only.
				switch (TutorialSteps[i].button)
				{
					case 'N': MenuButton("NextButton", w.transform, "Next", tm.CloseAndNext); break;
					case 'C': MenuButton("OkButton", w.transform, "OK", tm.CloseTutorialWindow); break;
					case 'F': MenuButton("FinishButton", w.transform, "Finish", tm.TutorialCompleted); break;
				}
				tm.TutorialWindows.Add(w);
			}
			// The close-door window is kept apart from the numbered list, so it has no index among
			// TutorialWindows.
			tm.closeDoorWindow = MenuGo("CloseDoorWindow", windows.transform);
			MakeText("Text", tm.closeDoorWindow.transform, "Close the doors before you drive on.");
			tm.GPSMap = im.gpsMap.gameObject;
			// Viewports was made in BuildInterface and kept only in a local there, so it is found
			// by name.
			tm.Viewports = FindObject("Viewports");
			// The time text's parent is the TimeWindow made in BuildInterface.
			tm.TimeWindow = im.Time.transform.parent.gameObject;
			tm.Stats = im.Stats;
			return tm;
		}
	}
}
