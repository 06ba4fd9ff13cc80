/*
 * Shows the current bus player's passenger total in a Text, recounting only while the first door
 * is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class PassengerCount : MonoBehaviour
{
    BusPlayer bus;

    public Text PassengerAmount;

    int totalPassengers;

	// Use this for initialization
	void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
        bus = (BusPlayer)GameData.instance.curPlayer;

        if (bus != null)
        {
            CountingPassengers();
        }

	}

    void CountingPassengers()
    {
        if (bus.doors[0].doorState == BusPlayer.DoorType.Open)
        {
            totalPassengers = bus.TotalPassengersInBus();
        }

        // Between openings this shows the last count, and it shows 0 before the first one.
        PassengerAmount.text = "" + totalPassengers;
    }
}
