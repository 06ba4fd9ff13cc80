/*
 * Links a scene location to the nearest road block and the nearest node in that block's node
 * network, and shows or hides a drop-off marker. On Start the marker is hidden. If either link is
 * unset, SetLocation searches all RoadBlocks in the scene, and then that block's Nodes, for the
 * smallest squared distance, and sets the block's myLocation back to this location. DropOffCargo
 * completes the mission if a trailer is attached, asks GameManager to hook one if the current
 * truck index is 0, and hides the marker in every case.
 */
using UnityEngine;
using System.Collections.Generic;

public class Location : MonoBehaviour
{
    [System.Serializable]
    public class LocationConnection
    {
        public List<Location> Connections = new List<Location>();
    }

    public Transform PlayerStart;
    public Transform CargoSpawn; 
    public GameObject DropOffPoint;

    public BusStop[] busStop;

    /// <summary>
    /// Each entry is one tier of reachable locations. GetPossibleLocations reads entries 0 to
    /// businessRange-1, so businessRange must not exceed Count. The 3 only sets the initial
    /// capacity, and the list starts empty.
    /// </summary>
    public List<LocationConnection> Connections = new List<LocationConnection>(3); 

    public RoadBlock myBlock;
    public Node closestNode;

    void Start()
    {
        DropOffPoint.SetActive (false);

        if (!myBlock || !closestNode)
        {
            SetLocation();
        }

    }

    public void SetLocation()
    {
        RoadBlock closestBlock = null;

        //Find RoadBlock
        RoadBlock[] foundObjects = FindObjectsOfType(typeof(RoadBlock)) as RoadBlock[];
        foreach (RoadBlock rb in foundObjects)
        {
            if (closestBlock)
            {
                // Squared distances give the same order as real distances without a square root. A
                // strict less-than keeps the earlier block on a tie.
                if ((transform.position - rb.transform.position).sqrMagnitude < (transform.position - closestBlock.transform.position).sqrMagnitude)
                {
                    closestBlock = rb;
                }
            }
            else
            {
                closestBlock = rb;
            }
        }
        myBlock = closestBlock;     
        myBlock.myLocation = this; 

        //Find Node in roadblock
        Node closestNode = null;
        // The same nearest search as above, now limited to the nodes of the chosen block.
        foreach (Node node in myBlock.myNodeNetwork.Nodes)
        {
            if (closestNode)
            {
                if ((transform.position - node.transform.position).sqrMagnitude < (transform.position - closestNode.transform.position).sqrMagnitude)
                {
                    closestNode = node;
                }
            }
            else
            {
                closestNode = node;
            }
        }
        this.closestNode = closestNode;
    }


    public void SetDropOff(bool state)
    {
        DropOffPoint.SetActive(state);
    }
    public void DropOffCargo()
    {
        if(GameData.instance.curTrailer)
        {
            Debug.Log("Parked");
            MissionManager.instance.CompleteMission(); 
                    
        }
        else if(Account.instance.CurrentTruck == 0)
        {
            Debug.Log("Hook Trailer");
            GameManager.instance.HookTrailer();
        }
     

        DropOffPoint.SetActive(false);

    }

    public List<Location> GetPossibleLocations(int businessRange)
    {
        List<Location> possibleLocations = new List<Location>();

        // With businessRange 2, the lists of tiers 0 and 1 are joined in order. A location listed
        // in both tiers appears twice.
        for (int i = 0; i < businessRange; i++)
        {
            possibleLocations.AddRange(Connections [i].Connections);
        }

        return possibleLocations;
    }
}
