using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The empire map's side panel: shows the selected city or a running job, and places the
/// headquarters on the selected city.
/// </summary>
public class CityInspector : MonoBehaviour {
	public Button PlaceEmpireBtn;
	public Text titleLoc;
	public Text infoLoc;

	public CityInfo selectedCity;

	public void SetCity (CityInfo city) {
		selectedCity = city;
		titleLoc.text = city.name;
		infoLoc.text = city.routes.Count + " routes";
	}

	/// <summary>
	/// Called by PlaceEmpireBtn: the selected city becomes the headquarters, the company counts as
	/// placed (so it is restored on the next start) and wages are counted from now.
	/// </summary>
	public void PlaceEmpire () {
		if (!selectedCity)
			return;
		EmpireManager.instance.setHQ (selectedCity);
		Account.instance.empireUnlocked = 1;
		EmpireManager.instance.lastChecked = DateTime.Now;
		PlaceEmpireBtn.gameObject.SetActive (false);
		EmpireManager.instance.Save ();
		Account.instance.Save ();
	}

	public void SetTruckerJobInspector (JobData job, TruckerData trucker) {
		titleLoc.text = trucker.humanName + " (level " + trucker.myLevel + ")";
		infoLoc.text = job.missionName + "\n" + job.AlocationName + " - " + job.BlocationName + "\n" + job.distanceAmount + " km, $" + job.moneyAmount + ", " + job.xpAmount + " XP";
	}
}
