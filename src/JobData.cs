using UnityEngine;

/// <summary>
/// A driver's job: from the driver's city to another city along one of its routes. The time is in
/// seconds at the driver's average speed; money and XP grow with the distance.
/// </summary>
public class JobData {
	const int MoneyPerKm = 100;
	const int XPPerKm = 50;
	static readonly string[] MissionNames = { "School trip", "Airport shuttle", "Tour group", "Wedding party", "Team transfer" };

	public string missionName;
	public float distanceAmount;
	public float timeAmount;
	public int timeEnd;
	public int onJob;
	public string AlocationName;
	public string BlocationName;
	public int xpAmount;
	public int moneyAmount;
	public CityInfo locA;
	public CityInfo locB;
	public Route myRoute;
	public TruckerData myTrucker;
	public JobSlot mySlot;

	public void randomize (JobSlot slot, TruckerData trucker) {
		myTrucker = trucker;
		locA = trucker.CurrentLocation;
		myRoute = locA.routes [Random.Range (0, locA.routes.Count)];
		foreach (CityInfo city in CityDatabase.instance.cityDataList) {
			if (city.myNode == myRoute.endNode)
				locB = city;
		}
		missionName = MissionNames [Random.Range (0, MissionNames.Length)];
		AlocationName = locA.name;
		BlocationName = locB.name;
		distanceAmount = Mathf.Round (myRoute.totalLength);
		timeAmount = Mathf.Round (distanceAmount / trucker.averageSpeed * 3600f);
		moneyAmount = Mathf.RoundToInt (distanceAmount * MoneyPerKm);
		xpAmount = Mathf.RoundToInt (distanceAmount * XPPerKm);
		slot.SetValues (this);
	}

	public void SetSlot (JobSlot slot) {
		mySlot = slot;
	}
}
