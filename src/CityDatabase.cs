using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cities of the empire map; a city's position in cityDataList is its cityIndex. The routes
/// between the cities are built here in Awake, so they exist before any Start reads them.
/// </summary>
public class CityDatabase : MonoBehaviour {
	public static CityDatabase instance;

	public List<CityInfo> cityDataList = new List<CityInfo> ();

	void Awake () {
		instance = this;
		for (int i = 0; i < cityDataList.Count; i++) {
			cityDataList [i].cityIndex = i;
			cityDataList [i].BuildRoutes (cityDataList);
		}
	}
}
