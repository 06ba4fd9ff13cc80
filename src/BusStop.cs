/*
 * Starts loading or unloading a BusPlayer while its tagged trigger lingers in this stop's trigger,
 * the bus is slow and faces the stop's direction, and cancels that work when the bus leaves.
 * enterBus picks boarding from the attached spawn or dropping off into it, and inZone lets the
 * start happen once per visit.
 */
using UnityEngine;


[RequireComponent(typeof(AISpawn))]
public class BusStop : MonoBehaviour {
    public const string triggerTag = "BusTrigger";

    public AISpawn spawn;

    // true / false
    // true : enter player into bus
    // false : exit player from bus
    public bool enterBus = false;
    public bool forceAllPassengersOut = false;

    public RoadBlock roadBlock;
    public Transform spawnPosition;

    protected bool inZone = false;

    protected virtual void Awake() {
        // The stop begins inactive and stays hidden until it is enabled.
        this.gameObject.SetActive(false);
    }

    private void OnDisable() {
        this.inZone = false;
    }

    public void ResetBusStop() {
        enterBus = false;
        forceAllPassengersOut = false;
        inZone = false;
    }

    /// <summary>
    /// Runs each physics step while overlapping. The dot test passes when the bus's forward is
    /// within 90 degrees of the stop's arrow; a slow bus facing the other way gets the turn-around
    /// icon instead.
    /// </summary>
    protected virtual void OnTriggerStay(Collider other) {
        if (other.tag == triggerTag) {
            BusPlayer busPlayer = other.GetComponentInParent<BusPlayer>();
            if (busPlayer != null && !inZone) {
                if (Vector3.Dot(busPlayer.transform.rotation * Vector3.forward, this.transform.rotation * Vector3.forward) > 0f && GameData.instance.GetSpeed() < Database.instance.stopSpeedBusStop) {
                    if (enterBus) {
                        busPlayer.LoadPassengers(spawn.GetPassengers());
                    } else {
                        busPlayer.UnLoadPassengers(spawn);
                    }
                    if (InterfaceManager.instance != null) {
                        InterfaceManager.instance.ShowBusDoorButton();
                    }
                    inZone = true;
                    InterfaceManager.instance.ShowTurnAroundIcon(false);
                } else if (GameData.instance.GetSpeed() < Database.instance.stopSpeedBusStop) {
                    InterfaceManager.instance.ShowTurnAroundIcon(true);
                }
            }
        }
    }

    /// <summary>
    /// Leaving cancels the step in progress and resets inZone so the next visit can start again.
    /// </summary>
    protected virtual void OnTriggerExit(Collider other) {
        if (other.tag == triggerTag) {
            BusPlayer busPlayer = other.GetComponentInParent<BusPlayer>();
            if (busPlayer != null) {
                if (enterBus) {
                    busPlayer.CancelLoadPassengers();
                } else {
                    busPlayer.CancelUnLoadPassengers();
                }
                inZone = false;
                if (InterfaceManager.instance != null) {
                    InterfaceManager.instance.HideBusDoorButton();
                }
                InterfaceManager.instance.ShowTurnAroundIcon(false);
            }
        }
    }

    #region Debug
    protected virtual void OnDrawGizmos() {
        DebugExtension.DrawArrow(this.transform.position, this.transform.rotation * Vector3.forward, Color.red);
    }
    #endregion
}
