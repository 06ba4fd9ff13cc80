/*
 * Data for one road segment: its node network, neighbouring blocks, gas stations, lights, speed
 * values and GPS sprite. It also holds a back-link that Location.SetLocation fills in.
 * ResetDestructibles resets each assigned destructible light and skips null entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoadBlock : MonoBehaviour
{
	public Transform PropsParent;

    public List<GameObject> GeneratedProps = new List<GameObject>();

    public NodeNetwork myNodeNetwork;

    public List<RoadBlock> RoadBlockConnections = new List<RoadBlock>();
    public List<GasStation> myGasStations = new List<GasStation>();

    public List<GameObject> Lights = new List<GameObject>();

    public List<Destructible> DestructibleLights = new List<Destructible>();

    public float NPCSpeed;

    public float SpeedLimit;
    	
    public Transform Pivot;

    public Sprite GPSMap;

    public Location myLocation;

    public void ResetDestructibles()
    {
        foreach(Destructible l in DestructibleLights)
        {
            if(l != null) { l.ResetDestructibles(); }
        }
    }
    
}
