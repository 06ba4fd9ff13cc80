/*
 * Shows job offers as slots in a UI strip and tracks the jobs that are running. AddJobSlot creates
 * an offer with randomized JobData for a trucker. StartJob turns an offer into a running job: it
 * removes the slot and spawns a JobFunctions object that runs the EndJob coroutine. The value of
 * jobCount ties the trucker, the job and that execution together. Save writes each execution to
 * PlayerPrefs under keys that end in its list index. Load rebuilds the executions and reconnects
 * each one to the owned trucker with the same id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class JobManager : MonoBehaviour
{

	public static JobManager instance;

	public RectTransform jobContainer;
	public RectTransform MapContainer;

	public Sprite ExecuteImage;
	public Sprite ExecuteActiveImage;

	public GameObject JobPrefab;
	public GameObject JobEndPrefab;

	public float ExtraSpace;
	/// <summary>
	/// Incremented once per started job; the new value becomes the shared id in TruckerData.onJob,
	/// JobData.onJob and JobFunctions.truckerIndex. It is saved as "JobCount", so ids keep rising
	/// across sessions.
	/// </summary>
	public int jobCount;
	public Color selectedColor;

	/// <summary>
	/// Offer slots now shown; their count sets the width of jobContainer.
	/// </summary>
	public List<JobSlot> allJobs = new List<JobSlot>();
	/// <summary>
	/// Running jobs in saved order; position i is the index suffix of this execution's PlayerPrefs
	/// keys.
	/// </summary>
	public List<JobFunctions> jobExecutions = new List<JobFunctions>();

	void Awake()
	{
		Init();
	}

	public void Init()
	{
		instance = this;
	}

	/// <summary>
	/// The slot is added to allJobs before resize so the width includes it. It is then moved to
	/// first sibling, so the newest offer appears at the start of the strip.
	/// </summary>
	public JobData AddJobSlot(TruckerData trucker)
	{

		JobSlot newJob = CreateNewJob().GetComponent<JobSlot>();
		allJobs.Add(newJob);
		resize();
		newJob.transform.parent = jobContainer.transform;
		newJob.transform.SetAsFirstSibling();

		JobData data = new JobData();
		data.randomize(newJob, trucker);


		return data;
	}

	private GameObject CreateNewJob()
	{
		GameObject newObject = Instantiate(JobPrefab, jobContainer.position, Quaternion.identity) as GameObject;
		newObject.transform.parent = jobContainer.transform;
		// Assigning transform.parent keeps the world transform, which can leave an odd local scale
		// under the UI container, so the scale is reset to 1.
		newObject.transform.localScale = new Vector3(1, 1, 1);
		newObject.transform.SetAsLastSibling();
		return newObject;
	}

	private void resize()
	{
		// Width is the slot count times the prefab width plus ExtraSpace: 3 slots of 200 with
		// ExtraSpace 50 give 650. Height is kept.
		jobContainer.sizeDelta = new Vector2(allJobs.Count * JobPrefab.GetComponent<RectTransform>().sizeDelta.x + ExtraSpace, jobContainer.sizeDelta.y);
	}

	/// <summary>
	/// Takes the trucker from EmployeeManager's currently selected slot, so a slot must be selected
	/// before this is called.
	/// </summary>
	public void StartJob(JobData myJob)
	{
		jobCount++;

		TruckerSlot currSlot = EmployeeManager.instance.currSelectedSlot;
		TruckerData myTrucker = currSlot.myData;

		// The offer is removed from the list before its objects are destroyed, so resize shrinks
		// the strip to the remaining offers.
		allJobs.Remove(myJob.mySlot);
		Destroy(myJob.mySlot.popUp.gameObject);
		Destroy(myJob.mySlot.gameObject);
		resize();

		myTrucker.onJob = jobCount;
		myJob.onJob = jobCount;

		currSlot.AssignJobRect.GetComponent<Button>().interactable = false;
		currSlot.AssignTruckRect.gameObject.SetActive(false);

		// A truckIndex of -1 skips marking any truck unavailable.
		if (myTrucker.truckIndex != -1)
		{
			EmployeeManager.instance.SetUnavailable(myTrucker.truckIndex);
		}

		EmployeeManager.instance.toMyEmployees();

		GameObject jobEndObj = Instantiate(JobEndPrefab, transform.position, Quaternion.identity) as GameObject;

		// With false, the object keeps its local values under the new parent.
		jobEndObj.transform.SetParent(TruckerDatabase.instance.transform, false);

		jobExecutions.Add(jobEndObj.GetComponent<JobFunctions>());

		jobEndObj.GetComponent<JobFunctions>().truckerIndex = jobCount;
		// The coroutine runs on the JobFunctions object and receives the JobData.
		jobEndObj.GetComponent<JobFunctions>().StartCoroutine("EndJob", myJob);
		ShowTime();

		// Both saves run only after the ids, the UI and jobExecutions are all updated.
		EmployeeManager.instance.Save();
		Save();

	}

	public void ShowTime()
	{
		foreach (var job in jobExecutions)
		{
			job.updateTime();
		}
	}

	/// <summary>
	/// Destroys every current slot and builds one per JobData in list order. These slots stay last
	/// sibling, so the given order is kept.
	/// </summary>
	public void ShowTheseJobs(List<JobData> newJobList)
	{
		for (int i = 0; i < allJobs.Count; i++)
		{
			Destroy(allJobs[i].gameObject);
		}
		allJobs.Clear();
		for (int i = 0; i < newJobList.Count; i++)
		{
			JobSlot newJob = CreateNewJob().GetComponent<JobSlot>();
			allJobs.Add(newJob);
			newJob.SetValues(newJobList[i]);

		}
		jobContainer.sizeDelta = new Vector2(newJobList.Count * JobPrefab.GetComponent<RectTransform>().sizeDelta.x + ExtraSpace, jobContainer.sizeDelta.y);
	}

	/// <summary>
	/// Locks the trucker's assign-job button and polls once per frame until all three offers have a
	/// route, then unlocks it. The button stays locked until every route is set.
	/// </summary>
	public IEnumerator GiveThreeJobs(TruckerData truckerData)
	{
		truckerData.mySlot.AssignJobRect.GetComponent<Button>().interactable = false;
		JobData job1 = AddJobSlot(truckerData);
		truckerData.myCustomJobs.Add(job1);
		JobData job2 = AddJobSlot(truckerData);
		truckerData.myCustomJobs.Add(job2);
		JobData job3 = AddJobSlot(truckerData);
		truckerData.myCustomJobs.Add(job3);
		while (job1.myRoute == null || job2.myRoute == null || job3.myRoute == null)
		{
			yield return 0;
		}
		truckerData.mySlot.AssignJobRect.GetComponent<Button>().interactable = true;

		yield return null;
	}

	/// <summary>
	/// Load reads these same key names, so any key renamed here must be renamed there too.
	/// </summary>
	public void Save()
	{
		Debug.Log("SAVE");
		Debug.Log(jobCount);
		PlayerPrefs.SetInt("JobCount", jobCount);
		PlayerPrefs.SetInt("ExecutionProgramCount", jobExecutions.Count);

		for (int i = 0; i < jobExecutions.Count; i++)
		{

			PlayerPrefs.SetInt("startDay" + i, jobExecutions[i].startDay);

			PlayerPrefs.SetInt("startTime" + i, jobExecutions[i].startTime);


			PlayerPrefs.SetInt("endDay" + i, jobExecutions[i].endDay);

			PlayerPrefs.SetInt("endTime" + i, jobExecutions[i].endTime);


			PlayerPrefs.SetInt("truckerID" + i, jobExecutions[i].truckerIndex);
			Debug.Log("Save Trucker Job Index: JobFunctions, Index: " + jobExecutions[i].truckerIndex);

			PlayerPrefs.SetString("Missionname" + i, jobExecutions[i].myJob.missionName);

			PlayerPrefs.SetFloat("myJobDistance" + i, jobExecutions[i].myJob.distanceAmount);

			PlayerPrefs.SetFloat("timeAmount" + i, jobExecutions[i].myJob.timeAmount);

			PlayerPrefs.SetInt("myJobendTimeAmount" + i, jobExecutions[i].myJob.timeEnd);

			PlayerPrefs.SetInt("jobDataID" + i, jobExecutions[i].myJob.onJob);

			PlayerPrefs.SetString("ALocname" + i, jobExecutions[i].myJob.AlocationName);

			PlayerPrefs.SetString("BLocname" + i, jobExecutions[i].myJob.BlocationName);

			PlayerPrefs.SetInt("myjobRewardXp" + i, jobExecutions[i].myJob.xpAmount);

			PlayerPrefs.SetInt("myjobRewardMoney" + i, jobExecutions[i].myJob.moneyAmount);

			PlayerPrefs.SetInt("ACityLocIndex" + i, jobExecutions[i].myJob.locA.cityIndex);
			PlayerPrefs.SetInt("BCityLocIndex" + i, jobExecutions[i].myJob.locB.cityIndex);

		}

	}

	/// <summary>
	/// Looks up EmployeeManager.OwnedTruckers and CityDatabase, so both must be filled before this
	/// runs.
	/// </summary>
	public void Load()
	{
		jobCount = PlayerPrefs.GetInt("JobCount", 0);

		int jobExecutionCount = PlayerPrefs.GetInt("ExecutionProgramCount", 0);
		for (int i = 0; i < jobExecutionCount; i++)
		{
			GameObject jobEndObj = Instantiate(JobEndPrefab, transform.position, Quaternion.identity) as GameObject;
			jobEndObj.transform.SetParent(TruckerDatabase.instance.transform, false);
			JobFunctions newJobFunc = jobEndObj.GetComponent<JobFunctions>();

			jobExecutions.Add(newJobFunc);

			newJobFunc.startDay = PlayerPrefs.GetInt("startDay" + i, 0);

			newJobFunc.startTime = PlayerPrefs.GetInt("startTime" + i, 0);


			newJobFunc.endDay = PlayerPrefs.GetInt("endDay" + i, 0);

			newJobFunc.endTime = PlayerPrefs.GetInt("endTime" + i, 0);


			newJobFunc.truckerIndex = PlayerPrefs.GetInt("truckerID" + i, 0);

			newJobFunc.myJob = new JobData();
			// Pairs the execution with the trucker whose onJob equals the saved id; StartJob gave
			// both the same jobCount.
			foreach (TruckerSlot t in EmployeeManager.instance.OwnedTruckers)
			{
				if (t.myData != null && t.myData.onJob == newJobFunc.truckerIndex)
				{
					newJobFunc.myTruckData = t.myData;
					newJobFunc.mySlot = t;
					newJobFunc.myJob.myTrucker = t.myData;
					Debug.Log(newJobFunc);
					Debug.Log(newJobFunc.myTruckData);
					Debug.Log(newJobFunc.myTruckData.myTruck);
				}
			}


			newJobFunc.myJob.missionName = PlayerPrefs.GetString("Missionname" + i, "deliver stuff to place");

			newJobFunc.myJob.distanceAmount = PlayerPrefs.GetFloat("myJobDistance" + i, 0);

			newJobFunc.myJob.timeAmount = PlayerPrefs.GetFloat("timeAmount" + i, 0);

			newJobFunc.myJob.timeEnd = PlayerPrefs.GetInt("myJobendTimeAmount" + i, 0);

			newJobFunc.myJob.onJob = PlayerPrefs.GetInt("jobDataID" + i, 0);

			newJobFunc.myJob.AlocationName = PlayerPrefs.GetString("ALocname" + i, "location A");

			newJobFunc.myJob.BlocationName = PlayerPrefs.GetString("BLocname" + i, "location B");

			newJobFunc.myJob.xpAmount = PlayerPrefs.GetInt("myjobRewardXp" + i, 0);

			newJobFunc.myJob.moneyAmount = PlayerPrefs.GetInt("myjobRewardMoney" + i, 0);

			var ACityId = PlayerPrefs.GetInt("ACityLocIndex" + i, 0);
			var BCityId = PlayerPrefs.GetInt("BCityLocIndex" + i, 0);

			// The saved city indexes are used directly as positions in cityDataList.
			newJobFunc.myJob.locA = CityDatabase.instance.cityDataList[ACityId];
			newJobFunc.myJob.locB =  CityDatabase.instance.cityDataList[BCityId];
			// A trucker with no current location is placed at the job's start city, so the route
			// search below has an origin.
			if (newJobFunc.myTruckData.CurrentLocation == null)
			{
				newJobFunc.myTruckData.CurrentLocation = newJobFunc.myJob.locA;
			}
			// Matches the trucker by the job's own id and locks its assign controls, as StartJob
			// does.
			foreach (TruckerSlot slot in EmployeeManager.instance.OwnedTruckers)
			{
				Debug.Log(slot.myData.onJob);
				Debug.Log(newJobFunc.myJob.onJob);
				if (slot.myData.onJob == newJobFunc.myJob.onJob)
				{
					newJobFunc.myTruckData = slot.myData;
					newJobFunc.mySlot = slot;

					slot.AssignTruckRect.gameObject.SetActive(false);
					slot.AssignJobRect.GetComponent<Button>().interactable = false;
				}
			}
			// Picks the route from the trucker's location that ends at locB's node; if several
			// match, the last one wins.
			for (int j = 0; j < newJobFunc.myTruckData.CurrentLocation.routes.Count; j++)
			{
				if (newJobFunc.myTruckData.CurrentLocation.routes[j].endNode == newJobFunc.myJob.locB.myNode)
				{
					newJobFunc.myJob.myRoute = newJobFunc.myTruckData.CurrentLocation.routes[j];
				}

			}
			// Without a route the avatar is skipped, but GetChecked still runs.
			if (newJobFunc.myJob.myRoute == null)
			{
				Debug.Log("no route");
			}
			else
			{
				Debug.Log("Set Avatar");
				newJobFunc.SetAvatar();
			}
			newJobFunc.GetChecked();
		}
		EmployeeManager.instance.CheckEmployees();
	}


}
