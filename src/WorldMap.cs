/*
 * Builds and shows a top-down map made of UI images. GenerateWorldMap clones the Tile, Location
 * and GasStation templates, one per scene RoadBlock, Location and GasStation, and places each at
 * its world X and Z divided by 200, times tileSize. OpenWorldMap fades the map in and shows either
 * the mission pickup marker or the location icons, toggling only icons that GenerateWorldMap made.
 * FixedUpdate keeps the player marker on the player's position and heading.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WorldMap : MonoBehaviour {
    public Image Tile;
    public RectTransform Container;
    public RectTransform Player;
    public Image GasStation;
    public Image Sleep;
    public Image Location;
	public Image MissionPickup;
	public RoadBlock centerBlock;
    public List<Image> Tiles = new List<Image>();
    public List<Image> LocationIcons = new List<Image>();
    public List<Image> GasStationIcons = new List<Image>();
    /// <summary>
    /// UI units per 200 world units; a world point at x 400, z -200 maps to (2, -1) * 20 = (40,
    /// -20).
    /// </summary>
    private int tileSize = 20;
    private List<RoadBlock> allBlocks = new List<RoadBlock>();
    public void OpenWorldMap()
    {
        RoadBlock block = GameData.instance.curBlock;
        FadeManager.instance.DoFade(null, GetComponent<CanvasGroup>(), null);
        // While a mission with a start location runs, the general location icons are hidden so
        // only mission markers show.
        if (GameData.instance.curMission != null && GameData.instance.curMission.startLocation != null)
        {
			foreach(Image LocationIcon in LocationIcons)
			{
				LocationIcon.gameObject.SetActive(false);
			}
			// The pickup marker shows only while no trailer is attached, at the current bus stop's
			// map position.
			if(!GameData.instance.curTrailer){
				Vector2 busStop = new Vector2(MissionManager.instance.GetCurrentBusStop().transform.position.x/200f, MissionManager.instance.GetCurrentBusStop().transform.position.z/200f);
				MissionPickup.rectTransform.localPosition = busStop*tileSize;
				MissionPickup.gameObject.SetActive(true);
			}else{
				MissionPickup.gameObject.SetActive(false);
			}
			Vector2 endPos = new Vector2(GameData.instance.curMission.endLocation.transform.position.x/200f, GameData.instance.curMission.endLocation.transform.position.z/200f);
		} else {
			MissionPickup.gameObject.SetActive(false);
			foreach(Image LocationIcon in LocationIcons)
			{
				LocationIcon.gameObject.SetActive(true);
			}
		}
    }

    void FixedUpdate()
    {
        // Uses the same world-to-map scale as the tiles, so the marker lines up with them.
        Vector2 playerPos = new Vector2(GameData.instance.curPlayer.transform.position.x/200f, GameData.instance.curPlayer.transform.position.z / 200f);
        Player.localPosition = playerPos * tileSize;
        // The yaw is negated because a positive Y turn is clockwise seen from above, while a
        // positive UI Z turn is counterclockwise on screen.
        Player.localEulerAngles = new Vector3(0, 0, -GameData.instance.curPlayer.transform.eulerAngles.y);
    }

    public void CloseWorldMap()
    {
        FadeManager.instance.DoFade(GetComponent<CanvasGroup>(), null, null);
    }
    /// <summary>
    /// Rebuilds the map from scratch, so repeated calls replace the old tiles and icons rather than
    /// adding to them.
    /// </summary>
    public void GenerateWorldMap()
    {
		tileSize = 20;
		// The template is shown while cloning so the copies start active, and is hidden again once
		// every tile is placed.
		Tile.gameObject.SetActive(true);
        // DestroyImmediate removes the old tiles now, before Tiles is cleared and refilled.
        foreach (Image tile in Tiles)
        {
            DestroyImmediate(tile.gameObject);
        }
        Tiles.Clear();
        allBlocks.Clear();
        RoadBlock[] blocks = FindObjectsOfType(typeof(RoadBlock)) as RoadBlock[];
        foreach (RoadBlock block in blocks)
        {
            allBlocks.Add(block);
        }

        // One tile per block, so Tiles[i] matches allBlocks[i] in the loop below.
        while (Tiles.Count != allBlocks.Count)
        {
            var tileObject = Instantiate(Tile.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
            tileObject.transform.parent = Tile.transform.parent;
            tileObject.transform.localScale = Tile.transform.localScale;
            tileObject.GetComponent<RectTransform>().sizeDelta = Tile.rectTransform.sizeDelta;
            Tiles.Add(tileObject.GetComponent<Image>());
        }

		// Without a block at the world origin the method returns here, with the new tiles still
		// unplaced and the template still shown.
		if(!centerBlock){
			centerBlock = GetCenterBlock();
		}
		if(!centerBlock){
			Debug.LogError ("No block is at 0, 0, 0!");
			return;
		}
        for (int i = 0; i < allBlocks.Count; i++)
        {
			
            RoadBlock block = allBlocks[i];
            Image curTile = Tiles[i];
            // Tiles use the block's pivot, while the location and gas station icons below use
            // their own transforms.
            Vector2 BlockPos = new Vector2(block.Pivot.transform.position.x/200f, block.Pivot.transform.position.z / 200f);
            
            curTile.rectTransform.localPosition = BlockPos * tileSize;
            int bonus;
            // Blocks turned to 90 or 270 degrees get their sprite flipped by an extra -180; blocks
            // at 0, 180 or 360 (a yaw just under 360) are left as they are.
            if (Mathf.RoundToInt(block.transform.eulerAngles.y) % 180 != 0)
            {
                bonus = -180;
            }
            else
            {
                bonus = 0;
            }
            // With a yaw of 90, 90 % 180 is not 0, so the tile's Z angle is 90 - 180 = -90.
            curTile.rectTransform.localEulerAngles = new Vector3(0, 0, block.transform.eulerAngles.y + bonus);
            curTile.sprite = block.GPSMap;
        }

        Tile.gameObject.SetActive(false);

        // Both templates are shown while cloning so their copies start active, then hidden at the
        // end.
        Location.gameObject.SetActive(true);
        GasStation.gameObject.SetActive(true);
        foreach (Image a in LocationIcons)
        {
            DestroyImmediate(a.gameObject);
        }
        LocationIcons.Clear();

        foreach (Image b in GasStationIcons)
        {
            DestroyImmediate(b.gameObject);
        }
        GasStationIcons.Clear();

        // One icon per Location in the scene, placed with the same scale as the tiles.
        Location[] Locations = FindObjectsOfType(typeof(Location)) as Location[];
        foreach (Location loc in Locations)
        {
            GameObject iconObject = Instantiate(Location.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
            iconObject.transform.parent = Location.transform.parent;
            iconObject.transform.localScale = Location.transform.localScale;
            Image Icon = iconObject.GetComponent<Image>();
            LocationIcons.Add(Icon);

            Vector2 Pos = new Vector2(loc.transform.position.x/(200f), loc.transform.position.z / (200f));
            Icon.rectTransform.localPosition = Pos * tileSize;
        }
        GasStation[] GasStations = FindObjectsOfType(typeof(GasStation)) as GasStation[];
        foreach (GasStation loc in GasStations)
        {
            GameObject iconObject = Instantiate(GasStation.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
            iconObject.transform.parent = Location.transform.parent;
            iconObject.transform.localScale = Location.transform.localScale;
            Image Icon = iconObject.GetComponent<Image>();
            GasStationIcons.Add(Icon);

            Vector2 Pos = new Vector2(loc.transform.position.x / (200f), loc.transform.position.z / (200f));
            Icon.rectTransform.localPosition = Pos * tileSize;
            // Each gas station icon is activated explicitly after it has been placed.
            iconObject.SetActive(true);
        }
        Location.gameObject.SetActive(false);
        GasStation.gameObject.SetActive(false);
    }
	/// <summary>
	/// Returns the first block whose transform equals the world origin under Unity's approximate
	/// Vector3 equality, or null when none does.
	/// </summary>
	RoadBlock GetCenterBlock(){
		foreach(RoadBlock block in allBlocks){
			if(block.transform.position == Vector3.zero){
				return block;
			}
		}
		return null;
	}
}
