// The start's scene builder, company part: EmpireManager, EmployeeManager, JobManager, MapManager,
// CityDatabase (map cities joined by roads), TruckerDatabase, the empire screens (main window with the
// headquarters stats and upgrade buttons, employees window with its four containers, world map with
// the city inspector), the company tutorial's windows, and the prefabs (trucker slot, job card, job
// timer). The empire screens live on MenuManager.mainCanvas (the canvas SetEmpire shows).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneBuilder
	{
		/// <summary>Invented map: city name and map position (pixels). One city per world location: Account
		/// takes the headquarters' city index as its base location (WorldManager.Locations[BaseLocation]).</summary>
		static readonly (string name, float x, float y)[] CityData = {
			("Northport", 0, 220), ("Eastfield", 260, 60), ("Midtown", 0, 0), ("Southvale", 80, -220) };

		/// <summary>Invented roads: the two cities and the length in km.</summary>
		static readonly (int a, int b, float km)[] RoadData = {
			(0, 2, 2), (1, 2, 2), (2, 3, 2), (0, 1, 3) };

		/// <summary>The company tutorial's windows (one per EmpiretutState) and what their button does.</summary>
		static readonly string[] EmpireTutorialTexts = {
			"Start your own bus company!",
			"Pick a city on the map and place your headquarters there.",
			"Your headquarters is placed.",
			"These are your employees.",
			"Tap the empty slot and hire a driver.",
			"Open the driver's jobs and send the driver on one.",
			"The job is running. Your driver earns money and experience.",
			"Your company is open!",
		};

		/// <summary>
		/// Fills the company screens in dependency order: it finds or makes the empire canvas, adds
		/// the managers, makes three closed windows and registers them with UIManager, then fills
		/// each window. UIManager and Database must already be in the scene (here and in
		/// BuildEmployees); a missing one throws a NullReferenceException. Each call adds new
		/// EmpireManager, JobManager, MapManager and database objects.
		/// </summary>
		static partial void BuildCompany()
		{
			MenuManager menu = Find<MenuManager>();
			// The menu's own canvas is used only when both the MenuManager and its mainCanvas
			// exist; otherwise a new one is made below.
			GameObject canvas = menu != null && menu.mainCanvas != null ? menu.mainCanvas.gameObject : null;
			if (canvas == null)
			{
				// It is made inactive, so the empire screens stay hidden until the canvas is
				// switched on.
				canvas = Make("EmpireCanvas", null, typeof(Canvas));
				canvas.SetActive(false);
				// Writing it back makes the menu and EmpireManager refer to one canvas.
				if (menu != null) menu.mainCanvas = canvas.GetComponent<Canvas>();
			}

			EmpireManager em = Add<EmpireManager>("EmpireManager", Managers);
			// Start follows AddComponent order; EmployeeManager.Start must load the employees before
			// Account.Start (EmpireManager.PreLoad pays overdue wages per employee), so BuildManagers may
			// add it before the Account; it is taken from there when it exists.
			EmployeeManager emp = Find<EmployeeManager>() ?? Add<EmployeeManager>("EmployeeManager", Managers);
			JobManager jm = Add<JobManager>("JobManager", Managers);
			MapManager mm = Add<MapManager>("MapManager", Managers);
			CityDatabase cities = Add<CityDatabase>("CityDatabase", Managers);
			Add<TruckerDatabase>("TruckerDatabase", Managers);
			// The same canvas the windows below are parented to.
			em.EmpireCanvas = canvas;

			StandardWindow mainWin = CoWindow("EmpireMainWindow", canvas.transform);
			StandardWindow empWin = CoWindow("EmployeesWindow", canvas.transform);
			StandardWindow mapWin = CoWindow("WorldmapWindow", canvas.transform);
			UIManager ui = Find<UIManager>();
			// With no UIManager in the scene, this line throws.
			ui.MainMenuWindow = mainWin;
			ui.WorldmapWindow = mapWin;
			ui.EmployeesWindow = empWin;
			// The company tutorial's step 3 opens allMainWindows[2]: the employees window.
			foreach (StandardWindow w in new[] { mainWin, mapWin, empWin })
				if (!ui.allMainWindows.Contains(w)) ui.allMainWindows.Add(w);
			// These listeners look up the managers through their static instance when the window
			// opens, not through the locals here.
			empWin.onOpen.AddListener(() => EmployeeManager.instance.toMyEmployees());
			mapWin.onOpen.AddListener(() => MapManager.instance.FindType());

			// The employees window is filled after the map: JobManager's map container is set in
			// BuildMap, and its job container and prefabs in BuildEmployees.
			BuildEmpireMain(em, mainWin.transform);
			BuildMap(mm, cities, jm, mapWin.transform);
			BuildEmployees(em, emp, jm, empWin.transform);
			BuildEmpireTutorial(menu != null ? menu.tutorialManager : null, canvas.transform, mainWin.transform);
		}

		static StandardWindow CoWindow(string name, Transform parent)
		{
			// Deactivated after Fill, so every company window and container starts closed.
			StandardWindow w = Fill(Add<StandardWindow>(name, parent));
			w.gameObject.SetActive(false);
			return w;
		}

		/// <summary>A one-time purchase button of ToCheck: locked until the level or stage, then buys once.</summary>
		static UnlockButton CoUnlock(string name, Transform parent, int level, int stage, int price, bool slot, params UnityAction[] bought)
		{
			// The button starts non-interactable with an active LOCK child; onUnlock makes it
			// interactable and hides LOCK, and until then the `click` command reports it as
			// locked.
			UnlockButton u = Add<UnlockButton>(name, parent);
			// The cast gives the conditional operator a single delegate type, because two method
			// groups alone have none; slot buttons buy an employee slot, the others an empire
			// level.
			Button b = MenuButton("Button", u.transform, name + " $" + price, slot ? (UnityAction)u.buyEmployeeSlot : u.BuyEmpireLvl);
			b.interactable = false;
			u.UnlockLevel = level;
			u.UnlockEmpireStage = stage;
			u.price = price;
			u.softBuy = true;
			u.LOCK = Make("LOCK", u.transform, typeof(RectTransform), typeof(Image));
			u.onUnlock = new UnityEvent();
			u.onUnlock.AddListener(() => { b.interactable = true; u.LOCK.SetActive(false); });
			u.callbackEvent = new UnityEvent();
			// The bought actions run in the order given when the purchase's callbackEvent fires.
			foreach (UnityAction a in bought) u.callbackEvent.AddListener(a);
			return u;
		}

		/// <summary>Headquarters stats, stage images, upgrade buttons and the buttons to the other windows.</summary>
		static void BuildEmpireMain(EmpireManager em, Transform win)
		{
			em.resetImage = Blank<Sprite>("CityMarker");
			// Five sprites each for the stage image and its icon.
			em.StageSprite = MenuSprites("Stage", 5);
			em.StageSpriteicon = MenuSprites("StageIcon", 5);

			em.EmpireStats = (RectTransform)Make("EmpireStats", win).transform;
			Transform s = em.EmpireStats;
			MakeText("StageLabel", s, "Stage");
			// A one-element array: the stage level shows in this single Text.
			em.empireLevelDisplay = new[] { MakeText("StageLevel", s, "0") };
			MakeText("EmployeesLabel", s, "Employees");
			em.amountEmployeesLoc = MakeText("Employees", s, "0");
			MakeText("TotalCashLabel", s, "Total earned");
			em.totalCashEarnedLoc = MakeText("TotalCash", s, "0");
			MakeText("BalanceLabel", s, "Balance");
			em.monthleyBalanceLoc = MakeText("Balance", s, "0");
			em.StageImage = MenuImage("StageImage", s);
			em.StageImageIcon = MenuImage("StageImageIcon", s);
			MenuButton("RemoveHeadquarters", s, "Remove headquarters", em.removeHeadquarters);
			// The stats panel starts hidden.
			em.EmpireStats.gameObject.SetActive(false);

			em.lvlUpScreen = (RectTransform)Make("HeadquartersLevel", win).transform;
			// Stages 1 to 4 make UpgradeToStage2 to UpgradeToStage5, priced 5000 times stage
			// squared: 5000, 20000, 45000 and 80000.
			for (int stage = 1; stage <= 4; stage++)
				em.ToCheck.Add(CoUnlock("UpgradeToStage" + (stage + 1), em.lvlUpScreen, 9999, stage, 5000 * stage * stage, false, () => EmpireManager.instance.OnLevelHq()));

			// Each button closes every open window first, so only the chosen one stays open.
			em.employeesBtn = MenuButton("EmployeesButton", win, "Employees", () => { UIManager.instance.CloseAll(); UIManager.instance.OpenSpecific(UIManager.instance.EmployeesWindow); });
			em.mapBtn = MenuButton("MapButton", win, "Map", () => { UIManager.instance.CloseAll(); UIManager.instance.OpenSpecific(UIManager.instance.WorldmapWindow); });
			// Both buttons start locked.
			em.employeesBtn.interactable = false;
			em.mapBtn.interactable = false;
		}

		/// <summary>Map cities (CityInfo + MapNode with a button) joined by roads, the inspector, the avatars' container.</summary>
		static void BuildMap(MapManager mm, CityDatabase db, JobManager jm, Transform win)
		{
			// The StandardWindow that CoWindow added to this window object.
			mm.myWindow = win.GetComponent<StandardWindow>();
			RectTransform map = (RectTransform)Make("MapContainer", win).transform;
			map.sizeDelta = new Vector2(700, 600);
			// JobManager shares the map container, so job objects can be placed on the same map.
			jm.MapContainer = map;

			CityInspector insp = Add<CityInspector>("CityInspector", win);
			insp.titleLoc = MakeText("Title", insp.transform, "Pick a city");
			insp.infoLoc = MakeText("Info", insp.transform);
			insp.PlaceEmpireBtn = MenuButton("PlaceEmpireButton", insp.transform, "Place headquarters", insp.PlaceEmpire);
			mm.mapInspector = insp;

			// nodes[i] and cityDataList[i] both follow CityData order, so a city's index in the
			// database is its CityData index.
			MapNode[] nodes = new MapNode[CityData.Length];
			for (int i = 0; i < CityData.Length; i++)
			{
				// One object carries the image, the button, the map node and the city data;
				// pressing it selects that city.
				GameObject go = Make(CityData[i].name, map, typeof(Image), typeof(Button), typeof(MapNode), typeof(CityInfo));
				RectTransform r = (RectTransform)go.transform;
				r.anchoredPosition = new Vector2(CityData[i].x, CityData[i].y);
				r.sizeDelta = new Vector2(20, 20);
				nodes[i] = go.GetComponent<MapNode>();
				nodes[i].theImage = r;
				CityInfo city = go.GetComponent<CityInfo>();
				city.myNode = nodes[i];
				go.GetComponent<Button>().onClick.AddListener(city.Select);
				db.cityDataList.Add(city);
			}
			// Roads are two-way: (0, 2, 2) makes Road_Northport_Midtown with length 2, adds it to
			// both nodes' roads, and lists each node as the other's connection.
			foreach (var d in RoadData)
			{
				MapConnection road = Add<MapConnection>("Road_" + CityData[d.a].name + "_" + CityData[d.b].name, map);
				road.Length = d.km;
				road.nodes.Add(nodes[d.a]);
				road.nodes.Add(nodes[d.b]);
				nodes[d.a].roads.Add(road); nodes[d.a].connections.Add(nodes[d.b]);
				nodes[d.b].roads.Add(road); nodes[d.b].connections.Add(nodes[d.a]);
			}
		}

		/// <summary>The employees window: scroll rect, the four containers, vehicles, the assigned popup and the prefabs.</summary>
		static void BuildEmployees(EmpireManager em, EmployeeManager emp, JobManager jm, Transform win)
		{
			// The four containers are closed StandardWindows under the scroll rect, each 300 high.
			emp.thatScrollrect = (RectTransform)Make("ScrollRect", win, typeof(ScrollRect)).transform;
			emp.myEmployeesContainer = CoContainer("MyEmployees", emp.thatScrollrect);
			emp.forHireContainer = CoContainer("ForHire", emp.thatScrollrect);
			emp.jobBoardContainer = CoContainer("JobBoard", emp.thatScrollrect);
			emp.truckContainer = CoContainer("Trucks", emp.thatScrollrect);
			emp.ExtraSpace = 40;
			emp.TruckBusy = new Color(0.8f, 0.3f, 0.3f);
			emp.TrucknotBusy = Color.white;

			// The slot unlock buttons sit under SlotPlus inside the MyEmployees container.
			emp.slotPlus = Make("SlotPlus", emp.myEmployeesContainer);
			// For slot n: unlock level 5n, stage n, price 1000n; slot 3 needs level 15 and stage 3
			// and costs $3000. On purchase, slots are added first and then saved.
			for (int n = 1; n <= 4; n++)
				em.ToCheck.Add(CoUnlock("EmployeeSlot" + n, emp.slotPlus.transform, 5 * n, n, 1000 * n, true, () => EmployeeManager.instance.AddEployeeSlots(), () => EmployeeManager.instance.Save()));

			emp.popUpAssignTruck = (RectTransform)Make("AssignTruckPopup", win).transform;
			emp.popUpAssignTruck.gameObject.SetActive(false);
			emp.popUp = (RectTransform)Make("TruckAssignedPopup", win).transform;
			emp.DudeName = MakeText("DriverName", emp.popUp);
			MakeText("Drives", emp.popUp, "now drives");
			emp.TruckName = MakeText("TruckName", emp.popUp);
			// The popup is kept in a local so the OK handler below closes over this popup; OK
			// hides it and refreshes the employees list.
			RectTransform assigned = emp.popUp;
			MenuButton("OkButton", emp.popUp, "OK", () => { assigned.gameObject.SetActive(false); EmployeeManager.instance.toMyEmployees(); });
			emp.popUp.gameObject.SetActive(false);

			// Vehicles[i] is the bus of Database.AllTrucks[i]; EmployeeManager.Start shows the unlocked ones.
			Database db = Find<Database>();
			// One slot per truck, kept inactive; speed 40 + 5i, so Vehicle0 gets 40 and Vehicle2
			// gets 50.
			for (int i = 0; i < db.AllTrucks.Count; i++)
			{
				VehicleSlot v = CoVehicle("Vehicle" + i, emp.truckContainer, i, db.AllTrucks[i].myStats.Name, 40 + 5 * i);
				v.gameObject.SetActive(false);
				emp.Vehicles.Add(v);
			}
			// Index -1 and left out of Vehicles; this slot stays active.
			CoVehicle("OldVehicle", emp.truckContainer, -1, "Crappy old vehicle Bob has owned", 22);

			emp.SlotPrefab = BuildSlotPrefab();
			// Job cards go into the employees window's job board container.
			jm.jobContainer = emp.jobBoardContainer;
			jm.JobPrefab = BuildJobPrefab();
			jm.JobEndPrefab = BuildJobTimerPrefab();
			jm.ExtraSpace = 40;
			jm.selectedColor = Color.yellow;
			jm.ExecuteImage = Blank<Sprite>("Execute");
			jm.ExecuteActiveImage = Blank<Sprite>("ExecuteActive");
		}

		static RectTransform CoContainer(string name, Transform parent)
		{
			StandardWindow w = CoWindow(name, parent);
			RectTransform r = (RectTransform)w.transform;
			// A width delta of zero with a height of 300.
			r.sizeDelta = new Vector2(0, 300);
			return r;
		}

		static VehicleSlot CoVehicle(string name, Transform parent, int index, string truck, int speed)
		{
			// The slot's own Image is its Background.
			GameObject go = Make(name, parent, typeof(Image), typeof(VehicleSlot));
			VehicleSlot v = go.GetComponent<VehicleSlot>();
			v.Background = go.GetComponent<Image>();
			v.nameLoc = MakeText("Name", go.transform);
			v.avrSpeedLoc = MakeText("Speed", go.transform);
			v.truckIndex = index;
			v.truckname = truck;
			v.avrgSpeed = speed;
			MenuButton("AssignButton", go.transform, "Assign", v.AssignTruck);
			return v;
		}

		/// <summary>The trucker slot: an empty, a hired and a for-hire view; its buttons call the slot's methods
		/// (Instantiate carries them over to each copy, as Unity does with the inspector's calls).</summary>
		static GameObject BuildSlotPrefab()
		{
			// Made under Prefabs, so it is a template outside the windows; each copy is a trucker
			// slot.
			GameObject go = Make("TruckerSlot", Prefabs, typeof(RectTransform), typeof(TruckerSlot));
			((RectTransform)go.transform).sizeDelta = new Vector2(200, 300);
			TruckerSlot slot = go.GetComponent<TruckerSlot>();
			Transform t = go.transform;
			slot.portrait = MenuImage("Portrait", t);
			slot.malePortraits = MenuSprites("DriverM", 3);
			slot.femalePortraits = MenuSprites("DriverF", 3);
			slot.nameLoc = MakeText("Name", t);
			slot.levelLoc = MakeText("Level", t);
			slot.wageLoc = MakeText("Wage", t);
			// Three views on one slot (empty, hired, for hire), each with its own button; the
			// TimeLeft text and the Jobs and Vehicle buttons live in the hired view.
			slot.emptyView = Make("EmptyView", t);
			MenuButton("HireButton", slot.emptyView.transform, "Hire a driver", slot.OpenForHire);
			slot.hiredView = Make("HiredView", t);
			slot.truckNameLoc = MakeText("Truck", slot.hiredView.transform);
			slot.timeLeftLoc = MakeText("TimeLeft", slot.hiredView.transform);
			slot.AssignJobRect = (RectTransform)MenuButton("JobsButton", slot.hiredView.transform, "Jobs", slot.OpenJobs).transform;
			slot.AssignTruckRect = (RectTransform)MenuButton("VehicleButton", slot.hiredView.transform, "Vehicle", slot.OpenTrucks).transform;
			slot.forHireView = Make("ForHireView", t);
			MenuButton("HireMeButton", slot.forHireView.transform, "Hire", slot.Hire);
			return go;
		}

		static GameObject BuildJobPrefab()
		{
			GameObject go = Make("JobCard", Prefabs, typeof(RectTransform), typeof(JobSlot));
			((RectTransform)go.transform).sizeDelta = new Vector2(220, 300);
			JobSlot js = go.GetComponent<JobSlot>();
			Transform t = go.transform;
			js.titleLoc = MakeText("Title", t);
			js.distanceLoc = MakeText("Distance", t);
			js.timeLoc = MakeText("Time", t);
			js.locALoc = MakeText("From", t);
			js.locBLoc = MakeText("To", t);
			js.XPLoc = MakeText("XP", t);
			js.moneyLoc = MakeText("Money", t);
			// Choose opens the card's confirm popup, and Start in that popup assigns the trucker;
			// the popup starts hidden.
			js.assignJobLoc = MenuButton("ChooseButton", t, "Choose", js.setPopUp);
			js.popUp = (RectTransform)Make("ConfirmJob", t).transform;
			MakeText("Message", js.popUp, "Send the driver on this job?");
			MenuButton("StartButton", js.popUp, "Start", js.AssignTrucker);
			js.popUp.gameObject.SetActive(false);
			return go;
		}

		static GameObject BuildJobTimerPrefab()
		{
			GameObject go = Make("JobTimer", Prefabs, typeof(JobFunctions));
			JobFunctions jf = go.GetComponent<JobFunctions>();
			// The avatar is a button image that JobManager can place on the shared map container.
			jf.myAvatar = (RectTransform)Make("Avatar", go.transform, typeof(Image), typeof(Button)).transform;
			jf.popUp = (RectTransform)Make("JobDonePopup", go.transform, typeof(RectTransform)).transform;
			Transform p = jf.popUp;
			MakeText("Title", p, "Job done!");
			jf.truckerName = MakeText("DriverName", p);
			jf.moneyReward = MakeText("MoneyReward", p);
			jf.xpReward = MakeText("XPReward", p);
			jf.moneyBonus = MakeText("MoneyBonus", p);
			jf.xpBonus = MakeText("XPBonus", p);
			// The level-up notice starts hidden inside the job-done popup, which starts hidden
			// too; Claim calls EndingCall.
			jf.lvlUp = Make("LevelUp", p);
			MakeText("Text", jf.lvlUp.transform, "Level up!");
			jf.lvlUp.SetActive(false);
			MenuButton("ClaimButton", p, "Claim", jf.EndingCall);
			jf.popUp.gameObject.SetActive(false);
			return go;
		}

		/// <summary>The company tutorial's windows (TutorialManager.EmpireTutorial) and a button that starts it.</summary>
		static void BuildEmpireTutorial(TutorialManager tm, Transform canvas, Transform mainWin)
		{
			// Nothing is built when there is no tutorial manager or its list is already filled, so
			// a second build adds no duplicate windows.
			if (tm == null || tm.EmpireTutorial.Count > 0) return;
			GameObject windows = Make("EmpireTutorialWindows", canvas);
			// Eight texts make windows 0 to 7, one per tutorial step; windows 0 to 3 and 6 get
			// Next.
			for (int i = 0; i < EmpireTutorialTexts.Length; i++)
			{
				GameObject w = Make("EmpireTutorialWindow" + i, windows.transform);
				MakeText("Text", w.transform, EmpireTutorialTexts[i]);
				// Steps 4 and 5 close their window and wait for the hire and the job start (HireATrucker,
				// SendOnMission); the last one finishes.
				if (i == 4 || i == 5) MenuButton("OkButton", w.transform, "OK", tm.CloseEmpireWindow);
				else if (i == EmpireTutorialTexts.Length - 1) MenuButton("FinishButton", w.transform, "Finish", tm.EndEmpireTut);
				else MenuButton("NextButton", w.transform, "Next", tm.EmpireCloseAndNext);
				w.SetActive(false);
				// Added in step order, so EmpireTutorial[i] is the window for step i; each starts
				// hidden.
				tm.EmpireTutorial.Add(w);
			}
			// This button on the main window starts the company tutorial.
			MenuButton("CompanyTutorial", mainWin, "Company tutorial", tm.StartEmpireTutorial);
		}
	}
}
