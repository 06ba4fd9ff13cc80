/*
 * Tutorial bus stop that can hide the door button, freeze the bus at a set pose, and advance the
 * tutorial on arrival.
 */
using UnityEngine;

[RequireComponent(typeof(AISpawn))]
public class BusStopTutorial : BusStop {

    /// <summary>
    /// When true the door button stays hidden on arrival.
    /// </summary>
    public bool disableUIButton = false;

    /// <summary>
    /// When true the bus is frozen at lockLocation on arrival, so lockLocation must then be set.
    /// </summary>
    public bool lockBus = false;
    public Transform lockLocation;
    public bool isTriggered { get; set; }

    protected override void OnTriggerStay(Collider other) {

        if (other.tag == triggerTag) {
            BusPlayer busPlayer = other.GetComponentInParent<BusPlayer>();
            if (busPlayer != null && !inZone) {
                if (Vector3.Dot(busPlayer.transform.rotation * Vector3.forward, this.transform.rotation * Vector3.forward) > 0f && GameData.instance.GetSpeed() < Database.instance.stopSpeedBusStop) {
                    // inZone is set before loading starts, so the latch is already in place while
                    // the bus methods run.
                    inZone = true;
                    if (enterBus) {
                        busPlayer.LoadPassengers(spawn.GetPassengers());
                    } else {
                        busPlayer.UnLoadPassengers(spawn);
                    }
                    if (InterfaceManager.instance != null && disableUIButton == false) {
                        InterfaceManager.instance.ShowBusDoorButton();
                    }
                    // Zeroing velocity and making the body kinematic stops physics from moving the
                    // bus before it is snapped to lockLocation's pose.
                    if (lockBus) {
                        Rigidbody body = busPlayer.GetComponent<Rigidbody>();
                        body.velocity = Vector3.zero;
                        body.isKinematic = true;
                        busPlayer.transform.rotation = lockLocation.transform.rotation;
                        busPlayer.transform.position = lockLocation.transform.position;
                    }
                    InterfaceManager.instance.ShowTurnAroundIcon(false);
                    // isTriggered is never reset here, so the guide advances only on the first
                    // arrival.
                    if (!isTriggered)
                    {
                        TutorialManager.instance.ShowNextTutorial();
                        isTriggered = true;
                    }
                } else if (GameData.instance.GetSpeed() < Database.instance.stopSpeedBusStop) {
                    InterfaceManager.instance.ShowTurnAroundIcon(true);
                }
            }
        }
    }

    protected override void OnTriggerExit(Collider other) {
        if (other.tag == triggerTag) {
            BusPlayer busPlayer = other.GetComponentInParent<BusPlayer>();
            if (busPlayer != null) {
                if (enterBus) {
                    busPlayer.CancelLoadPassengers();
                } else {
                    busPlayer.CancelUnLoadPassengers();
                }
                if (InterfaceManager.instance != null) {
                    InterfaceManager.instance.HideBusDoorButton();
                }
            }
            // Here inZone and the icon reset for any collider with the trigger tag, even one
            // without a BusPlayer parent.
            inZone = false;
            InterfaceManager.instance.ShowTurnAroundIcon(false);
        }
    }
}
