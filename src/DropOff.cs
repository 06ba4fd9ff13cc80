/*
 * Counts trigger contacts and, once HelpersRequired of them are inside and speed is under 15, runs
 * one action: drop cargo at myLocation, open the fuel shop for myGasStation, or otherwise hook a
 * trailer.
 */
using UnityEngine;

public class DropOff : MonoBehaviour{
    public Location myLocation;
    public GasStation myGasStation;
	private int ParkingHelperCounter;
	public int HelpersRequired = 2;
	int maxHelpers = 2;
	bool inZone;
	void OnEnable(){
		inZone = false;
		ParkingHelperCounter = 0;
        maxHelpers = HelpersRequired;
	}
	void FixedUpdate(){
		if (inZone && GameData.instance.Speed < 15) {
			if(myLocation){
				myLocation.DropOffCargo();
			}else if(myGasStation){
				myGasStation.OpenGasStation();
			}else{
				Transform PlayerTf = GameData.instance.curPlayer.transform;
				// A negative dot product puts this zone behind the player's forward direction, so
				// the trailer is hooked only in that case.
				if(Vector3.Dot(PlayerTf.TransformDirection( Vector3.forward), transform.position - PlayerTf.position) < 0){
					GameManager.instance.HookTrailer();
				}

			}
			inZone = false;
		}
	}

	void OnTriggerEnter(){
		ParkingHelperCounter = Mathf.Clamp(ParkingHelperCounter +1, 0, maxHelpers);
		if (ParkingHelperCounter == maxHelpers) {
			inZone = true;
		}
    }
    void OnTriggerExit()
    {
        // Any exit clears inZone, so another enter must bring the counter back up to maxHelpers
        // before an action can fire again.
        ParkingHelperCounter = Mathf.Clamp(ParkingHelperCounter - 1, 0, maxHelpers);
        inZone = false;
    }
}
