/*
 * A truck choice in the picker. AssignTruck equips this truck on the trucker of the currently
 * selected employee slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class VehicleSlot : MonoBehaviour {
    public Text avrSpeedLoc;
    public Text nameLoc;
    public Image Background;
    public int truckIndex;
    public string truckname;
    public int avrgSpeed;

    public void Start() {
        avrSpeedLoc.text = avrgSpeed.ToString();
        nameLoc.text = truckname;
    }

    public void AssignTruck() {
        // Index -1 skips the Database lookup and goes to EquipTruck as it is.
        if (truckIndex == -1) {
            EmployeeManager.instance.EquipTruck(truckIndex, EmployeeManager.instance.currSelectedSlot.myData);
            return;
        }
        Stats myStats = Database.instance.AllTrucks[truckIndex].myStats;
        // Trucks in use or still locked are only logged, not equipped.
        if (myStats.inUse || !myStats.Unlocked) {
            Debug.Log("cannot equip");
        }
        else if (!myStats.inUse && myStats.Unlocked) {
            EmployeeManager.instance.EquipTruck(truckIndex, EmployeeManager.instance.currSelectedSlot.myData);
        }
    }

}
