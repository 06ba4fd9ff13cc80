using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One card in the employee screens: an empty owned slot, a hired driver or a driver for hire.
/// Its buttons call the public methods below.
/// </summary>
public class TruckerSlot : MonoBehaviour {
	static readonly string[] MaleNames = { "Bob", "Jack", "Tom", "Sam", "Max", "Leo" };
	static readonly string[] FemaleNames = { "Anna", "Lucy", "Emma", "Mia", "Kate", "Rose" };
	static readonly string[] LastNames = { "Miller", "Smith", "Baker", "Walker", "Stone", "Young" };

	public TruckerData myData = new TruckerData ();
	public SlotState myState;

	[Header("Views")]
	public GameObject emptyView;
	public GameObject hiredView;
	public GameObject forHireView;

	[Header("UI")]
	public Image portrait;
	public Sprite[] malePortraits;
	public Sprite[] femalePortraits;
	public Text nameLoc;
	public Text levelLoc;
	public Text wageLoc;
	public Text truckNameLoc;
	public Text timeLeftLoc;
	public RectTransform AssignJobRect;
	public RectTransform AssignTruckRect;

	int timerRun;

	/// <summary>
	/// Shows the view of the state; a slot for hire gets a freshly generated driver.
	/// </summary>
	public void SetState (SlotState state) {
		myState = state;
		if (state == SlotState.Forhire) {
			SetData (NewDriver ());
		}
		ShowView ();
	}

	/// <summary>
	/// A slot restored by EmployeeManager.Load has its state set directly: show that state's view.
	/// </summary>
	void Start () {
		ShowView ();
	}

	void ShowView () {
		emptyView.SetActive (myState == SlotState.Empty);
		hiredView.SetActive (myState == SlotState.Hired);
		forHireView.SetActive (myState == SlotState.Forhire);
	}

	TruckerData NewDriver () {
		TruckerData data = new TruckerData ();
		data.hasPenis = UnityEngine.Random.Range (0, 2) == 1;
		string[] firstNames = data.hasPenis ? MaleNames : FemaleNames;
		data.humanName = firstNames [UnityEngine.Random.Range (0, firstNames.Length)] + " " + LastNames [UnityEngine.Random.Range (0, LastNames.Length)];
		data.imgIndex = UnityEngine.Random.Range (0, Mathf.Max (1, (data.hasPenis ? malePortraits : femalePortraits).Length));
		data.truckerWage = UnityEngine.Random.Range (5, 16) * 10;
		data.myLevel = 1;
		data.SetSpeed (22);
		return data;
	}

	/// <summary>
	/// Takes the driver into this slot and shows name, level, wage and vehicle.
	/// </summary>
	public void SetData (TruckerData data) {
		myData = data;
		data.mySlot = this;
		Sprite[] faces = data.hasPenis ? malePortraits : femalePortraits;
		if (data.imgIndex < faces.Length)
			portrait.sprite = faces [data.imgIndex];
		nameLoc.text = data.humanName;
		levelLoc.text = data.myLevel.ToString ();
		wageLoc.text = data.truckerWage.ToString ();
		truckNameLoc.text = data.myTruck != null ? data.myTruck.myStats.Name : "Crappy old vehicle Bob has owned";
	}

	/// <summary>
	/// Button of an empty slot: opens the drivers for hire for this slot.
	/// </summary>
	public void OpenForHire () {
		EmployeeManager.instance.toForHire (this);
	}

	/// <summary>
	/// Button of a driver for hire: hires the driver into the selected slot, starting at the
	/// headquarters.
	/// </summary>
	public void Hire () {
		if (!myData.CurrentLocation)
			myData.CurrentLocation = EmpireManager.instance.HeadquarterLocation ? EmpireManager.instance.HeadquarterLocation : CityDatabase.instance.cityDataList [0];
		EmployeeManager.instance.AddTrucker (myData);
		TutorialManager.instance.HireATrucker ();
	}

	/// <summary>
	/// Button of a hired driver: opens the job board with this driver's jobs.
	/// </summary>
	public void OpenJobs () {
		EmployeeManager.instance.toMyJobs (this);
		JobManager.instance.ShowTheseJobs (myData.myCustomJobs);
	}

	/// <summary>
	/// Button of a hired driver: opens the vehicles to assign one to this driver.
	/// </summary>
	public void OpenTrucks () {
		EmployeeManager.instance.toMyTrucks (this);
	}

	/// <summary>
	/// Shows the time left on the driver's running job each second while the slot is shown; a later
	/// call replaces an earlier one, and the text clears once the job is over.
	/// </summary>
	public IEnumerator UpdateTimeLeft (JobData job) {
		int run = ++timerRun;
		while (run == timerRun && myData.onJob != -1 && myData.onJob == job.onJob) {
			float left = job.timeEnd - (DateTime.Now.Hour * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second);
			// timeEnd counts from the start day's midnight; past midnight a day is taken off.
			while (left > job.timeAmount)
				left -= 86400;
			left = Mathf.Max (0, left);
			timeLeftLoc.text = string.Format ("{0:0}:{1:00}:{2:00}", Mathf.Floor (left / 3600f), Mathf.Floor ((left % 3600f) / 60f), Mathf.Floor (left % 60f));
			yield return new WaitForSeconds (1);
		}
		if (run == timerRun)
			timeLeftLoc.text = string.Empty;
	}
}
