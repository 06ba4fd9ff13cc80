using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One driver of the company. EmployeeManager saves and loads the plain fields through
/// PlayerPrefs; the references (truck, slot, city) are found again on loading.
/// </summary>
[Serializable]
public class TruckerData {
	public string humanName;
	public int imgIndex;
	public bool hasPenis;
	public int truckerWage;
	public int myLevel;
	public int myXP;
	public float averageSpeed;
	public int truckIndex = -1;
	public Player myTruck;
	public TruckerSlot mySlot;
	public CityInfo CurrentLocation;
	public int onJob = -1;
	public List<JobData> myCustomJobs = new List<JobData> ();

	/// <summary>
	/// Average speed in km/h that job times are worked out from.
	/// </summary>
	public void SetSpeed (float speed) {
		averageSpeed = speed;
	}

	/// <summary>
	/// After loading: the truck from its index (marked in use while the driver is on a job) and the
	/// base speed of 22 when no speed was stored.
	/// </summary>
	public void RestoreAfterLoad () {
		myTruck = truckIndex == -1 ? null : Database.instance.AllTrucks [truckIndex];
		if (myTruck != null && onJob != -1)
			myTruck.myStats.inUse = true;
		SetSpeed (averageSpeed > 0 ? averageSpeed : 22);
	}

	/// <summary>
	/// Pays a finished job: its money to the account, its XP to the driver (levels at the
	/// 700 * 1.2^n thresholds, as JobFunctions.preEndingCall counts them), moves the driver to the
	/// job's end city and clears the job and the job offers.
	/// </summary>
	public void ProcessJob (JobData job) {
		Account.instance.GainSoftCurrency (job.moneyAmount);
		myXP += job.xpAmount;
		int newLvl = 0;
		while (myXP > Mathf.Pow (1.2f, newLvl) * 700) {
			newLvl++;
		}
		if (newLvl > myLevel)
			myLevel = newLvl;
		CurrentLocation = job.locB;
		onJob = -1;
		myCustomJobs.Clear ();
		EmpireManager.instance.SetEmpireBalance ();
	}
}
