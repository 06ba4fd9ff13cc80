/*
 * Sets the map mode from whether a headquarters exists and acts on it. With no headquarters it
 * shows the button to place one. Otherwise it starts a coroutine that refreshes the progress of
 * every running job every two seconds while the map window is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MapManager : MonoBehaviour
{

	public static MapManager instance;
	public CityInspector mapInspector;
	public StandardWindow myWindow;

	public MapType myMap;

	void Awake()
	{
		Init();
	}

	void Init()
	{
		instance = this;

	}

	public void FindType()
	{
		// With no headquarters yet the map offers to place one; otherwise it shows the work in progress.
		if (EmpireManager.instance.HeadquarterLocation == null)
		{
			myMap = MapType.SelectBase;
		}
		else
		{
			myMap = MapType.WorkProgress;
		}
		MapContent();
	}

	void MapContent()
	{
		switch (myMap)
		{
			case MapType.BaseMap:
				break;
			case MapType.SelectBase:
				mapInspector.PlaceEmpireBtn.gameObject.SetActive(true);
				break;
			case MapType.WorldMap:
				break;
			case MapType.WorkProgress:
				StartCoroutine("ShowWorkprogress");
				break;
		}

	}

	/// <summary>
	/// Removes the progress highlight from every running job.
	/// </summary>
	public void DeSelectTruck()
	{
		foreach (var job in JobManager.instance.jobExecutions)
		{
			job.HighlightProgress(false);
		}
	}

	/// <summary>
	/// The loop ends once the window is inactive. The check happens only every two seconds, so
	/// shown positions can lag by up to that much.
	/// </summary>
	public IEnumerator ShowWorkprogress()
	{

		while (myWindow.gameObject.activeSelf)
		{

            if (Application.isEditor)
            {
                Debug.Log("updating Positions");
            }
            foreach (var job in JobManager.instance.jobExecutions)
			{            
				job.ShowJobProgress();				
			}
			yield return new WaitForSeconds(2);
		}
		yield return null;
	}
}
