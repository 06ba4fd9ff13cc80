/*
 * Runs the employees screen: owned trucker slots, truckers offered for hire, the job board and the
 * vehicle list. Each has its own container, sized by width and shown in one shared scroll view.
 * Start makes three offers and shows unlocked trucks. It then rebuilds owned slots from
 * PlayerPrefs before JobManager loads its jobs. The navigation methods swap the open window, point
 * the scroll view at it and remember the slot being acted on in currSelectedSlot. AddTrucker and
 * the truck pop-up rely on that slot. A vehicle's busy state is kept both as its slot's background
 * color and as the truck's inUse flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EmployeeManager : MonoBehaviour {
	public static EmployeeManager instance;

	public GameObject SlotPrefab;
	public GameObject slotPlus;
	/// <summary>
	/// Width added once to each container on top of the total slot width.
	/// </summary>
	public float ExtraSpace;
	/// <summary>
	/// Width of one slot prefab, read in Init; resize multiplies it by a slot count.
	/// </summary>
	float prefabWidth;

	public RectTransform myEmployeesContainer;
	public RectTransform forHireContainer;
	public RectTransform jobBoardContainer;
	public RectTransform truckContainer;

	public RectTransform thatScrollrect;

	/// <summary>
	/// Set when the hire, jobs or trucks screen opens for a slot, and cleared by toMyEmployees.
	/// </summary>
	public TruckerSlot currSelectedSlot;

	public Color TruckBusy;
	public Color TrucknotBusy;

	public List<TruckerSlot> OwnedTruckers = new List<TruckerSlot> ();
	public List<TruckerSlot> truckerOffer = new List<TruckerSlot> ();

	public List<VehicleSlot> Vehicles = new List<VehicleSlot> ();

	public RectTransform popUpAssignTruck;
	public RectTransform popUp;
	public Text TruckName;
	public Text DudeName;

	// Use this for initialization
	void Awake () {
		Init ();
	}
	void Init () {
		// Unlike EmpireManager, the latest component to wake always takes over the shared
		// reference.
		instance = this;

		prefabWidth = SlotPrefab.GetComponent<RectTransform> ().sizeDelta.x;
		resize(forHireContainer, truckerOffer.Count);
	}

	void Start () {
		
		MakeNewOffer ();
		MakeNewOffer ();
		MakeNewOffer ();

		// Counting starts at 1, so three unlocked trucks size the container for four slots.
		int UnlockedTruckCount = 1;
		for(int i = 0; i < Database.instance.AllTrucks.Count; i++){
			if(Database.instance.AllTrucks[i].myStats.Unlocked){
				UnlockTruck (i);
				UnlockedTruckCount++;
			}
		}
		// Saved owned slots are rebuilt before JobManager loads its jobs.
		Load ();
		JobManager.instance.Load ();

		resize (truckContainer, UnlockedTruckCount);
	}

	public void AddEployeeSlots(){
		// Shifts the employee list left by the slot width divided by 1.66, about 72 units for a
		// 120-wide slot, and sets its y to 0.
		myEmployeesContainer.anchoredPosition = new Vector2 (myEmployeesContainer.anchoredPosition.x - SlotPrefab.GetComponent<RectTransform>().sizeDelta.x/1.66f, 0);
		TruckerSlot truckersSlot = CreateNewTrucker (myEmployeesContainer).GetComponent<TruckerSlot> ();
		OwnedTruckers.Add (truckersSlot);
		// The extra one leaves room for the plus button, which is moved back to the end after the
		// new slot.
		resize(myEmployeesContainer, OwnedTruckers.Count + 1);
		truckersSlot.SetState (SlotState.Empty);
		slotPlus.transform.SetAsLastSibling ();

		EmpireManager.instance.UnlockButtons ();
	}

	GameObject CreateNewTrucker(RectTransform parent){
		GameObject newSlot = Instantiate(SlotPrefab, parent.position, Quaternion.identity) as GameObject;
		// Assigning transform.parent keeps the world position, and scale is reset to 1 afterwards.
		newSlot.transform.parent = parent.transform;
		newSlot.transform.localScale = new Vector3 (1, 1, 1);
		newSlot.transform.SetAsLastSibling ();
		return newSlot;
	}

	public void MakeNewOffer(){
		// The width is zeroed first, and the resize below sets it for the new offer count.
		forHireContainer.sizeDelta = new Vector2 (0, forHireContainer.sizeDelta.y);
		TruckerSlot truckersSlot = CreateNewTrucker (forHireContainer).GetComponent<TruckerSlot> ();
		truckersSlot.SetState (SlotState.Forhire);
		truckerOffer.Add (truckersSlot);
		resize (forHireContainer, truckerOffer.Count);
	}

	void RemoveOffer(){
		// Destroys every offer slot. After a hire, the next visit to the hire screen makes fresh
		// offers.
		foreach(TruckerSlot slot in truckerOffer){
			Destroy (slot.gameObject);
		}
		truckerOffer.Clear ();
	}
		
	void resize (RectTransform parent, float amount){
		// For example, 3 slots 120 wide with ExtraSpace 40 give a width of 400; the height is
		// kept.
		parent.sizeDelta = new Vector2 ((amount) * prefabWidth + ExtraSpace, parent.sizeDelta.y);
	}

	void SortEmployees () {
		// Sorts by the SlotState enum's underlying values. Reverse puts higher values first, and
		// sibling order follows the list, so the screen and Save's indices share one order.
		OwnedTruckers.Sort(delegate(TruckerSlot x, TruckerSlot y) {
			return x.myState.CompareTo(y.myState);
		});
		OwnedTruckers.Reverse ();
		for(int i = 0; i < OwnedTruckers.Count; i++){
			OwnedTruckers [i].GetComponent<RectTransform> ().SetSiblingIndex (i);
		}
		slotPlus.transform.SetAsLastSibling ();
	}

	public void RemoveTrucker (TruckerSlot mySlot, SlotState myState) {
		RectTransform replaceContainer = null; 
		// Owned containers are sized with one extra slot for the plus button: the count before the
		// removal is the count after it plus one. Offers use only their own count.
		int slotcount = OwnedTruckers.Count;

		switch (myState) {
		case SlotState.Empty:
			OwnedTruckers.Remove (mySlot);
			replaceContainer = myEmployeesContainer;
			break;
		case SlotState.Hired:
			OwnedTruckers.Remove (mySlot);
			replaceContainer = myEmployeesContainer;
			break;
		case SlotState.Forhire:
			truckerOffer.Remove (mySlot);
			replaceContainer = forHireContainer;
			slotcount = truckerOffer.Count;
			break;
		default:
			break;
		}
		resize(replaceContainer, slotcount);

		Destroy (mySlot.gameObject);

	}

	public void AddTrucker (TruckerData myData) {
		// currSelectedSlot must already be set by toForHire, since the chosen data fills that
		// slot.
		currSelectedSlot.SetData (myData);
		currSelectedSlot.SetState (SlotState.Hired);
		RemoveOffer ();
		SortEmployees ();
		// Going back to the employees list also clears the selection and saves.
		toMyEmployees ();

		AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.HireTrucker,1);
		AnalyticsManager.instance.CreateEvent("Empire","Hire Bus Driver " + OwnedTruckers.Count);
	}

	public void toForHire (TruckerSlot mySlot) {
		UIManager.instance.CloseSpecific (myEmployeesContainer.GetComponent<StandardWindow> ());
		UIManager.instance.OpenSpecific (forHireContainer.GetComponent<StandardWindow> ());

		// Below four offers the list is refilled to five: two offers get three more, and exactly
		// four get none.
		if(truckerOffer.Count<4){
			int offersToMake = 5 - truckerOffer.Count;
			for (int i = 0; i < offersToMake; i++) {
				MakeNewOffer ();
			}
		}
		thatScrollrect.GetComponent<ScrollRect> ().content = forHireContainer;
		currSelectedSlot = mySlot;
	}

	public void toMyEmployees () {
		UIManager.instance.CloseSpecific (forHireContainer.GetComponent<StandardWindow> ());
		UIManager.instance.CloseSpecific (jobBoardContainer.GetComponent<StandardWindow> ());
		UIManager.instance.CloseSpecific (truckContainer.GetComponent<StandardWindow> ());

		UIManager.instance.OpenSpecific (myEmployeesContainer.GetComponent<StandardWindow> ());
		JobManager.instance.ShowTime ();
		thatScrollrect.GetComponent<ScrollRect> ().content = myEmployeesContainer;
		currSelectedSlot = null;

		Save();
	}

	public void toMyJobs (TruckerSlot mySlot) {
		UIManager.instance.CloseSpecific (myEmployeesContainer.GetComponent<StandardWindow> ());
		UIManager.instance.OpenSpecific (jobBoardContainer.GetComponent<StandardWindow> ());
		thatScrollrect.GetComponent<ScrollRect> ().content = jobBoardContainer;
		currSelectedSlot = mySlot;
		if (currSelectedSlot.myData.myCustomJobs.Count == 0) {
			// A trucker with no custom jobs gets new ones from the GiveThreeJobs coroutine,
			// started by name on JobManager.
			JobManager.instance.StartCoroutine ("GiveThreeJobs", currSelectedSlot.myData);
		}
	}

	public void toMyTrucks (TruckerSlot mySlot) {
		UIManager.instance.CloseSpecific (myEmployeesContainer.GetComponent<StandardWindow> ());
		UIManager.instance.OpenSpecific (truckContainer.GetComponent<StandardWindow> ());
		thatScrollrect.GetComponent<ScrollRect> ().content = truckContainer;
		currSelectedSlot = mySlot;
	}
	//TRUCKS
	public void SetUnavailable(int index){
		// -1 is the no-truck value, with no vehicle slot to color or flag.
		if(index == -1){
			return;
		}
		Vehicles[index].Background.color = TruckBusy;
		Database.instance.AllTrucks [index].myStats.inUse = true;
	}

	public void SetAvailable(int index){
		if(index == -1){
			return;
		}
		Debug.Log (index);
		Vehicles[index].Background.color = TrucknotBusy;
		Database.instance.AllTrucks [index].myStats.inUse = false;
	}

	public void unEquip(TruckerData recivedData){
		// The same speed 22 and index -1 that EquipTruck's -1 path sets.
		recivedData.averageSpeed = 22;
		recivedData.SetSpeed(22);
		recivedData.truckIndex = -1;
		recivedData.myTruck = null;
		TruckName.text = "Crappy old vehicle Bob has owned";
		recivedData.mySlot.truckNameLoc.text = "Crappy old vehicle Bob has owned";
	}

	public void EquipTruck(int index, TruckerData recivedData){

		if(index == -1){
			recivedData.averageSpeed = 22;
			recivedData.SetSpeed(22);
			recivedData.truckIndex = index;
			recivedData.myTruck = null;
			TruckName.text = "Crappy Old Vehicle Bob Has Owned";
			recivedData.mySlot.truckNameLoc.text = "Crappy old vehicle Bob has owned";
			toMyEmployees ();
			return;
		}
		// A truck has one driver at a time, so any other trucker holding this index is unequipped
		// first. Slots with no data are skipped.
		foreach(TruckerSlot v in OwnedTruckers){
			if (v.myData != null) {
				if (v.myData.truckIndex == index) {
					unEquip (v.myData);
				}
			}
		}
		// Speed comes from Vehicles[index] while the truck comes from AllTrucks[index], so both
		// lists must be in the same order.
		recivedData.averageSpeed = Vehicles[index].avrgSpeed;
		recivedData.SetSpeed(recivedData.averageSpeed);
		recivedData.truckIndex = index;
		recivedData.myTruck = Database.instance.AllTrucks[index];
		recivedData.mySlot.truckNameLoc.text = Database.instance.AllTrucks [index].myStats.Name;

		TruckName.text = recivedData.myTruck.myStats.Name;
		// The pop-up shows the new truck's name and the trucker's name.
		popUp.gameObject.SetActive (true);
		DudeName.text = recivedData.humanName;
	}

	public void UnlockTruck(int index){
		// Matching uses each vehicle slot's truckIndex field, not its position in Vehicles.
		foreach(VehicleSlot v in Vehicles){
			if(v.truckIndex == index){
				v.gameObject.SetActive(true);
			} 
		}

		// Counted as in Start, starting at 1.
		int UnlockedTruckCount = 1;
		for(int i = 0; i < Database.instance.AllTrucks.Count; i++){
			if(Database.instance.AllTrucks[i].myStats.Unlocked){
				UnlockedTruckCount++;
			}
		}

		resize (truckContainer, UnlockedTruckCount);
	}
	//SAVE EVERYTHING
	public void Save () {
		// The count is saved first so Load knows how many indexed key sets to read.
		PlayerPrefs.SetInt ("CustomTruckerSlotAmount", OwnedTruckers.Count);
		for (int i = 0; i < OwnedTruckers.Count; i++) {
			PlayerPrefs.SetInt ("SlotState" + i, (int)OwnedTruckers[i].myState);
			// Empty slots store only their state, and Load reads nothing more for them.
			if (OwnedTruckers[i].myState != SlotState.Empty) {
				PlayerPrefs.SetInt ("MyTruck" + i, OwnedTruckers[i].myData.truckIndex);
				PlayerPrefs.SetInt ("truckerImgIndex" + i, OwnedTruckers[i].myData.imgIndex);
				PlayerPrefs.SetString ("humanName" + i, OwnedTruckers[i].myData.humanName);
				PlayerPrefs.SetInt ("truckerWage" + i, OwnedTruckers[i].myData.truckerWage);
				// The location is stored as a city index and matched against cityIndex when
				// loading.
				PlayerPrefs.SetInt ("truckerCurLocIndex" + i, OwnedTruckers[i].myData.CurrentLocation.cityIndex);
				PlayerPrefs.SetInt ("truckerJobIndex" + i, OwnedTruckers[i].myData.onJob);
				Debug.Log ("Save Trucker Job Index: " + OwnedTruckers[i].myData.humanName + ", Index: " + OwnedTruckers[i].myData.onJob);
				PlayerPrefs.SetInt ("truckermyLevel" + i, OwnedTruckers[i].myData.myLevel);
				PlayerPrefs.SetInt ("truckermyXP" + i, OwnedTruckers[i].myData.myXP);
				PlayerPrefs.SetFloat ("truckerTruckSpeed" + i, OwnedTruckers[i].myData.averageSpeed);
				PlayerPrefs.SetInt ("truckerGender" + i, OwnedTruckers[i].myData.hasPenis ? 1 : 0);
			}
		}
	}

	public void Load() {
		int amountSlots = PlayerPrefs.GetInt ("CustomTruckerSlotAmount", 0);
		for (int i = 0; i <amountSlots; i++) {
			TruckerSlot newSlot = CreateNewTrucker (myEmployeesContainer).GetComponent<TruckerSlot> ();
			newSlot.myState = (SlotState)PlayerPrefs.GetInt ("SlotState" + i, 0);
			if (newSlot.myState != SlotState.Empty) {
				TruckerData trucker = new TruckerData ();
				trucker.mySlot = newSlot;
				newSlot.myData = trucker;
				trucker.truckIndex = PlayerPrefs.GetInt ("MyTruck" + i, -1);
				// A saved truck index links the database truck again and colors its vehicle slot
				// busy.
				if(trucker.truckIndex != -1){
					trucker.myTruck = Database.instance.AllTrucks [trucker.truckIndex];
					Vehicles [trucker.truckIndex].Background.color = TruckBusy;
				}
				trucker.imgIndex = PlayerPrefs.GetInt ("truckerImgIndex" + i, 0);
				trucker.humanName = PlayerPrefs.GetString ("humanName" + i, string.Empty);
				trucker.truckerWage = PlayerPrefs.GetInt ("truckerWage" + i, 0);

				int newLoc = PlayerPrefs.GetInt ("truckerCurLocIndex" + i, 0);

				trucker.onJob = PlayerPrefs.GetInt ("truckerJobIndex" + i, -1);
				Debug.Log ("Load Trucker Job Index: " + trucker.humanName + ", Index: " + trucker.onJob);
				if(trucker.onJob == -1){
					newSlot.AssignJobRect.GetComponent<Button> ().interactable = true;
				}

				// Searches by cityIndex rather than by list position. If no city matches,
				// CurrentLocation is not assigned here.
				foreach(CityInfo cty in CityDatabase.instance.cityDataList){
					if(cty.cityIndex == newLoc){
						trucker.CurrentLocation = cty;
					}
				}

				trucker.myLevel = PlayerPrefs.GetInt ("truckermyLevel" + i, 0);
				trucker.myXP = PlayerPrefs.GetInt ("truckermyXP" + i, 0);
				trucker.averageSpeed = PlayerPrefs.GetFloat ("truckerTruckSpeed" + i, 0);
				trucker.hasPenis = PlayerPrefs.GetInt ("truckerGender" + i) == 0 ? false : true;

				trucker.RestoreAfterLoad ();
				newSlot.SetData (trucker);
			}
			// Every saved slot, empty or not, is added in saved order, matching the indices Save
			// used.
			OwnedTruckers.Add (newSlot);

		}

		// The extra one again leaves room for the plus button.
		resize(myEmployeesContainer, OwnedTruckers.Count + 1);
		slotPlus.transform.SetAsLastSibling ();
	}

	public void CheckEmployees () {
		List<JobFunctions> AllJobs = JobManager.instance.jobExecutions;

		Debug.Log ("check employees");

		foreach(TruckerSlot TS in OwnedTruckers){
			// A trucker counts as working only if some running job carries its onJob value as
			// truckerIndex.
			if (TS.myData.onJob != -1) {
				for (int i = 0; i < AllJobs.Count; i++) {
					Debug.Log (i);
					if (TS.myData.onJob == AllJobs[i].truckerIndex) {
						Debug.Log ("has a job");
						break;
					} else if (i == AllJobs.Count - 1) {
						if (TS.myData.myTruck != null) {
							TS.myData.myTruck.myStats.inUse = false;
						}
						Debug.Log ("has no job -- release");
						Debug.Log ("Set Trucker Job Index: " + TS.myData.humanName + ", Index: " + -1);
						TS.myData.onJob = -1;
						TS.myData.myTruck = null;
						TS.AssignJobRect.GetComponent<Button> ().interactable = true;
					} 
				}
				// With an empty job list the loop never runs, so the same release is done here.
				if (AllJobs.Count == 0) {
					if (TS.myData.myTruck != null) {
						TS.myData.myTruck.myStats.inUse = false;
					}
					Debug.Log ("Set Trucker Job Index: " + TS.myData.humanName + ", Index: " + -1);
					TS.myData.onJob = -1;
					TS.myData.myTruck = null;
					TS.AssignJobRect.GetComponent<Button> ().interactable = true;
				}
			}
		}
	}
}
