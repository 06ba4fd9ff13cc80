/*
 * Drives a rotating minimap for the road block the player is in: the block's map image sits in the
 * centre, the images of its connected blocks are laid out around it, and icons mark the current
 * bus stop and gas stations. CurBlockChanged must run after GameData.instance.curBlock changes; it
 * swaps the images and repositions the icons relative to that block's pivot. Each physics step,
 * FixedUpdate reads the cached curBlock to slide and rotate the map under the player, keeps icons
 * upright, and pins a rim icon when the bus stop lies beyond the visible map. Init must run first
 * to set the scale radii.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GPSMap : MonoBehaviour {

	/// <summary>
	/// Set in Init.
	/// </summary>
	public static GPSMap instance;

	public RectTransform mapParent;
	public RectTransform mapContainer;
	public Image CenterMap;
	public RectTransform lineRendererImage;
	public List<Image> NeighbourMaps = new List<Image> ();

	/// <summary>
	/// Cached copy of GameData.instance.curBlock, taken in CurBlockChanged; FixedUpdate and
	/// SetLocationIcon measure offsets from its Pivot, so it must be set before the game starts.
	/// </summary>
	RoadBlock curBlock;

	/// <summary>
	/// World distance shown between the map centre and the centre image's edge; Init fixes it at
	/// 100.
	/// </summary>
	float radiusWorld;
	/// <summary>
	/// Half the centre image width in UI pixels, so world offsets scale by radiusMap / radiusWorld.
	/// </summary>
	float radiusMap;
	public float radiusMapOffset;

	public RectTransform CargoPickupIcon;
	public RectTransform FinishIcon;
	public RectTransform GasStationIcon;
	public RectTransform GasStationIcon2;

	public RectTransform BorderCargoPickupIcon;
	public RectTransform BorderFinishIcon;
	/// <summary>
	/// Half the mapParent width; the rim where out-of-range icons are pinned.
	/// </summary>
	float borderRadius;

	public GameObject CalculatingGPS;

	public void Init () {
		instance = this;

		radiusMap = CenterMap.rectTransform.sizeDelta.x / 2;

		radiusWorld = 100;
		borderRadius = mapParent.sizeDelta.x / 2;
		BorderFinishIcon.gameObject.SetActive (false);
	}

	/// <summary>
	/// Hides all six icons, including both border icons, which CurBlockChanged leaves alone.
	/// </summary>
	public void ResetGPSMap () {
		CargoPickupIcon.gameObject.SetActive (false);
		FinishIcon.gameObject.SetActive (false);
		GasStationIcon.gameObject.SetActive (false);
		GasStationIcon2.gameObject.SetActive (false);

		BorderFinishIcon.gameObject.SetActive (false);
		BorderCargoPickupIcon.gameObject.SetActive (false);
	}

	void FixedUpdate () {
		if (!GameData.instance.GameStarted) {
			return;
		}

		// move gps+maps to simulate truck movement
		Vector3 diff = GameData.instance.curPlayer.transform.position - curBlock.Pivot.transform.position;
		Vector3 diffDir = diff.normalized;
		float diffMag = diff.magnitude;
		// Worked example: centre image 256 px wide gives radiusMap 128, so a player 50 units from
		// the pivot moves the container 50 / 100 * 128 = 64 px.
		float mapDist = (diffMag / radiusWorld) * radiusMap;
		mapContainer.localPosition = new Vector3 (diffDir.x * mapDist, diffDir.z * mapDist);

		// The whole map turns with the player's heading; each active icon below is given the
		// opposite z angle so it stays upright on screen.
		Vector3 rotation = new Vector3 (0, 0, GameData.instance.curPlayer.transform.eulerAngles.y + 180);
		mapParent.localEulerAngles = rotation;

		if (CargoPickupIcon.gameObject.activeSelf) {
			CargoPickupIcon.localEulerAngles = new Vector3 (0, 0, -mapParent.localEulerAngles.z);
		}

		if (GasStationIcon.gameObject.activeSelf) {
			GasStationIcon.localEulerAngles = new Vector3 (0, 0, -mapParent.localEulerAngles.z);
		}

		if (GasStationIcon2.gameObject.activeSelf) {
			GasStationIcon2.localEulerAngles = new Vector3 (0, 0, -mapParent.localEulerAngles.z);
		}

		// Outside FreeRide the rim icon is refreshed every step; in FreeRide it keeps whatever
		// state it last had.
		if (GameData.instance.gameState != GameData.GameState.FreeRide) {
			Vector3 diffCargo = GameData.instance.curPlayer.transform.position - MissionManager.instance.GetCurrentBusStop ().transform.position;
			// borderRadius is measured in UI pixels, so it is turned into the world distance the map
			// shows at its rim (radiusWorld units to radiusMap pixels) before the comparison.
			if (diffCargo.magnitude > borderRadius / radiusMap * radiusWorld && !GameData.instance.IsTutorial) {
				// Example: mapParent 300 px wide gives borderRadius 150; with radiusMap 128 the
				// icon appears once the stop is more than about 117 world units away, placed on
				// the rim along the player-to-stop direction.
				BorderCargoPickupIcon.gameObject.SetActive (true);
				diffCargo.Normalize ();
				BorderCargoPickupIcon.localPosition = new Vector3 (diffCargo.x, diffCargo.z, 0) * borderRadius;
				BorderCargoPickupIcon.localEulerAngles = new Vector3 (0, 0, -mapParent.localEulerAngles.z);
			} else {
				BorderCargoPickupIcon.gameObject.SetActive (false);
			}
		}

	}

	public void CurBlockChanged () {
		curBlock = GameData.instance.curBlock;
		if (curBlock == null)
			return;

		CenterMap.sprite = curBlock.GPSMap;

		int offset;
		// Yaw is rounded so values such as 179.99 still count as 180; blocks at 0 or 180 get a
		// -180 offset, others (for example 90) keep their own angle.
		if (Mathf.RoundToInt (curBlock.transform.localEulerAngles.y) == 0 || Mathf.RoundToInt (curBlock.transform.localEulerAngles.y) == 180) {
			offset = -180;
		} else {
			offset = 0;
		}
		CenterMap.rectTransform.localEulerAngles = new Vector3 (0, 0, curBlock.transform.eulerAngles.y + offset);

		// Icons are hidden first so none from the previous block linger unless CheckLocations
		// reactivates them.
		CargoPickupIcon.gameObject.SetActive (false);
		FinishIcon.gameObject.SetActive (false);
		GasStationIcon.gameObject.SetActive (false);
		GasStationIcon2.gameObject.SetActive (false);

		CheckLocations (curBlock, true);

		// Slot i shows connection i; slots past the block's connection count, and null
		// connections, are hidden.
		for (int i = 0; i < NeighbourMaps.Count; i++) {
			if (i < curBlock.RoadBlockConnections.Count) {

				if(curBlock.RoadBlockConnections [i] == null)
				{
					Debug.LogWarning("FixMe: roadBlock null error");
					NeighbourMaps [i].gameObject.SetActive (false);
					continue;
				}
				// move each neighbouring map to the right position on the parent map
				Vector3 diffBlock = (curBlock.Pivot.transform.position - curBlock.RoadBlockConnections [i].Pivot.transform.position).normalized;
				// Each neighbour sits one full centre-image width away along the normalized pivot
				// difference, e.g. direction (1, 0, 0) with width 256 gives (256, 0).
				NeighbourMaps [i].rectTransform.localPosition = new Vector3 (diffBlock.x, diffBlock.z, 0) * CenterMap.rectTransform.sizeDelta.x;

				if (Mathf.RoundToInt (curBlock.RoadBlockConnections [i].transform.eulerAngles.y) == 0 || Mathf.RoundToInt (curBlock.RoadBlockConnections [i].transform.eulerAngles.y) == 180) {
					offset = - 180;
				} else {
					offset = 0;
				}
				NeighbourMaps [i].rectTransform.localEulerAngles = new Vector3 (0, 0, curBlock.RoadBlockConnections [i].transform.eulerAngles.y + offset);
				NeighbourMaps [i].sprite = curBlock.RoadBlockConnections [i].GPSMap;

				// Icons are single objects, so each call overwrites earlier placements; the gas
				// icons end up at the stations of the last block in the loop that has any.
				CheckLocations (curBlock.RoadBlockConnections [i], false);

				NeighbourMaps [i].gameObject.SetActive (true);
			} else {
				NeighbourMaps [i].gameObject.SetActive (false);
			}
		}
	}

	public void CheckLocations (RoadBlock block, bool checkBorderIcons) {
		// If Cargo then get next delivery point
		if (MissionManager.instance.GetCurrentBusStop () != null) {
			SetLocationIcon (block, CargoPickupIcon, MissionManager.instance.GetCurrentBusStop ().transform);
		}

		if (block.myGasStations.Count > 0) {
			SetGasStation (block);
		}
	}

	/// <summary>
	/// Positions are always measured from curBlock's pivot, not from the block argument. Dividing
	/// by 200 and multiplying by the full width equals the radiusMap / radiusWorld scale used in
	/// FixedUpdate: 100 units away with width 256 gives 128 px.
	/// </summary>
	void SetLocationIcon (RoadBlock block, RectTransform icon, Transform location) {
		Vector3 diffDir = (curBlock.Pivot.transform.position - location.position).normalized;
		float mapScale = (Vector3.Distance (curBlock.Pivot.transform.position, location.position) / 200) * CenterMap.rectTransform.sizeDelta.x;
		icon.localPosition = new Vector3 (diffDir.x, diffDir.z, 0) * mapScale;
		icon.gameObject.SetActive (true);
	}

	void SetGasStation (RoadBlock block) {
		SetLocationIcon (block, GasStationIcon, block.myGasStations [0].transform);
		SetLocationIcon (block, GasStationIcon2, block.myGasStations [1].transform);
	}

	void SetLocation (RoadBlock block) {
		
	}
}
