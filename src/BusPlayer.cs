/*
 * Drives a bus that boards passengers from a stop into seats, drops them off into a stop's spawn
 * area, animates its doors and shows a money pop-up. A passenger counts as on board only when
 * parented directly under passengerSeatsParent; a Seat holding a passenger not yet parented there
 * is reserved for someone walking in or out. LoadPassengers and UnLoadPassengers hand each
 * passenger its route and set busState, and Update then polls each frame until the step finishes,
 * advancing the tutorial or mission once and returning to None.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BusPlayer : Player {
    #region Structs & Enums & Defines
    public enum BusState {
        None = 0,
        LoadPassengers,
        UnloadPassengers
    }

    public enum DoorType {
        Closed,
        Open
    }

    [Serializable]
    public class MoneyEffect {
        public Transform moneySprite;
        public float delay = 0.7f;
        public float duration = 0.7f;
        public float offset = 0f;
        public Ease ease = Ease.OutElastic;
        public AudioClip clip;
        public AudioSource audioSource;
        /// <summary>
        /// Local position captured at startup; each play restarts the sprite from here.
        /// </summary>
        [NonSerialized] public Vector3 oldlocation;
        [NonSerialized] public Tweener tween;
    }

    public class Seat {
        public Transform transform;
        public Passengers passenger;
    }

    [Serializable]
    public class Door {
        /// <summary>
        /// Defaults to Closed, the enum's zero value, so a fresh door counts as shut and the first
        /// OpenDoor plays.
        /// </summary>
        public DoorType doorState {
            get;
            set;
        }

        public Animation doorAnimObj;
        public AnimationClip openDoorClip;
        public AnimationClip closeDoorClip;
        public AudioSource audioSource;
        public AudioClip openSound;
        public AudioClip closeSound;
        /// <summary>
        /// path[0] is the point every distance test in this class measures from.
        /// </summary>
        public Transform[] path;
    }

    public class PassengersInfo {
        public float distance;
        public Passengers passenger;
        public AISpawn.SpawnInfo spawnInfo;
        public Door door;
    }
    #endregion

    #region Inspector Methods
    public MoneyEffect moneyEffect;
    public Transform passengerSeatsParent;
    public Seat[] passengerSeats;
    public Door[] doors;
    #endregion

    /// <summary>
    /// Set by LoadPassengers and UnLoadPassengers and reset to None by Update when the step
    /// completes; in None, Update does nothing.
    /// </summary>
    public BusState busState {
        get;
        private set;
    }

    #region Unity Methods
    protected override void Awake() {
        base.Awake();

        InitializeDoors();
        InitializePassengerSeats();
        InitializeMoneyEffect();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Starts the tween only when none exists or the last one has stopped, so rapid calls don't
    /// restart a running animation; the sound still plays on every call.
    /// </summary>
    public void PlayMoneyEffect() {
        if (moneyEffect == null) {
            return;
        }
        if (moneyEffect.moneySprite == null) {
            return;
        }
        if (moneyEffect.tween == null) {
            PlayMoneyTween();
        } else {
            if (!moneyEffect.tween.IsPlaying()) {
                PlayMoneyTween();
            }
        }
        if (moneyEffect.audioSource != null && moneyEffect.clip != null) {
            moneyEffect.audioSource.PlayOneShot(moneyEffect.clip);
        }
    }

    /// <summary>
    /// Only passengers holding a seat but not yet parented under the seats are turned back and
    /// their seats freed; seated ones stay.
    /// </summary>
    public void CancelLoadPassengers() {
        if (passengerSeats == null) {
            return;
        }
        foreach (Seat seat in passengerSeats) {
            if (seat.passenger != null && seat.passenger.transform.parent != passengerSeatsParent) {
                seat.passenger.CancelEnterBus();
                seat.passenger = null;
            }
        }
    }

    /// <summary>
    /// Sorts passengers by squared distance to their nearest door's path start. The closest walks
    /// in alone through its own door; each later one gets the door and passenger just ahead of it,
    /// forming a queue. E.g. at distances 1, 4 and 9, B follows A through A's door and C follows B
    /// through the door recorded for B.
    /// </summary>
    public void LoadPassengers(List<Passengers> passengers) {
        if (passengers.Count == 0) {
            return;
        }
        List<PassengersInfo> list = new List<PassengersInfo>();
        foreach (var item in passengers) {
            if (item == null) {
                continue;
            }
            Vector3 pos = item.transform.position;
            Door nearestDoor = GetNearestDoor(pos);
            PassengersInfo data = new PassengersInfo();

            data.distance = Vector3.SqrMagnitude(nearestDoor.path[0].position - pos);
            data.passenger = item;
            data.door = nearestDoor;

            list.Add(data);
        }

        list = list.OrderBy(a => a.distance).ToList();

        list[0].passenger.EnterBus(this, list[0].door, null);
        for (int i = 1; i < list.Count; i++) {
            list[i].passenger.EnterBus(this, list[i - 1].door, list[i - 1].passenger);
        }
        busState = BusState.LoadPassengers;
    }

    /// <summary>
    /// Only passengers still parented under the seats get their exit cancelled; seat entries are
    /// left as they are.
    /// </summary>
    public void CancelUnLoadPassengers() {
        if (passengerSeats == null) {
            return;
        }
        foreach (Seat seat in passengerSeats) {
            if (seat.passenger != null && seat.passenger.transform.parent == passengerSeatsParent) {
                seat.passenger.CancelExitBus();
            }
        }
    }

    /// <summary>
    /// Draws a fresh drop-off point per occupied seat and measures points and passengers from the
    /// first door's path start. Passengers sorted nearest-first are paired with points sorted
    /// farthest-first, so the first out walks furthest, each leaving 0.25 s after the previous. The
    /// points are not registered with the spawn, so they are kept clear only of passengers already
    /// attached to it.
    /// </summary>
    public void UnLoadPassengers(AISpawn spawn, bool unloadAll = false) {
        List<PassengersInfo> spawnInfoList = new List<PassengersInfo>();
        List<PassengersInfo> passengerInfoList = new List<PassengersInfo>();
        Door nearestDoor = doors[0];
        foreach (Seat seat in passengerSeats) {
            if (seat.passenger != null) {
                AISpawn.SpawnInfo spawnInfo = spawn.CreateSpawnInfo();
                PassengersInfo data = new PassengersInfo();

                data.spawnInfo = spawnInfo;
                data.distance = Vector3.SqrMagnitude(nearestDoor.path[0].position - spawnInfo.position);

                spawnInfoList.Add(data);

                data = new PassengersInfo();
                data.distance = Vector3.SqrMagnitude(nearestDoor.path[0].position - seat.passenger.transform.position);
                data.passenger = seat.passenger;

                passengerInfoList.Add(data);
            }
        }

        spawnInfoList = spawnInfoList.OrderByDescending(a => a.distance).ToList();
        passengerInfoList = passengerInfoList.OrderBy(a => a.distance).ToList();

        for (int i = 0; i < passengerInfoList.Count; i++) {
            passengerInfoList[i].passenger.ExitBus(spawnInfoList[i].spawnInfo, i * 0.25f, unloadAll);
        }
        busState = BusState.UnloadPassengers;
    }

    /// <summary>
    /// Counts only passengers parented under the seats, so walkers are excluded; Update waits for
    /// zero after unloading.
    /// </summary>
    public int TotalPassengersInBus() {
        if (passengerSeats == null) {
            return 0;
        }
        int total = 0;
        foreach (Seat seat in passengerSeats) {
            if (seat.passenger != null && seat.passenger.transform.parent == passengerSeatsParent) {
                total++;
            }
        }
        return total;
    }

    /// <summary>
    /// False only if some seat holder is still outside the seats parent; empty seats don't block
    /// it, so it is true with no passengers at all.
    /// </summary>
    public bool AllPassengersAreInTheBus() {
        foreach (Seat seat in passengerSeats) {
            if (seat.passenger != null && seat.passenger.transform.parent != passengerSeatsParent) {
                return false;
            }
        }
        return true;
    }

    public void SetEmotion(Passengers.Emotion NewEmote) {
        if (passengerSeats == null) {
            return;
        }
        foreach (Seat seat in passengerSeats) {
            if (seat.passenger != null && seat.passenger.transform.parent == passengerSeatsParent) {
                seat.passenger.SetEmotion(NewEmote, true);
            }
        }

    }

    /// <summary>
    /// Counts seats with no passenger assigned, so seats reserved by walkers already count as
    /// taken.
    /// </summary>
    public int AvailableSeats() {
        if (passengerSeats == null) {
            return 0;
        }
        int total = 0;
        foreach (Seat seat in passengerSeats) {
            if (seat.passenger == null) {
                total++;
            }
        }
        return total;
    }

    public int TotalSeats() {
        if (passengerSeats == null) {
            return 0;
        }
        return passengerSeats.Length;
    }

    /// <summary>
    /// Keeps the first door whose path start is strictly closer, so ties go to the earlier door;
    /// null when doors is empty.
    /// </summary>
    public Door GetNearestDoor(Vector3 Position) {
        Door door = null;
        float dis = float.MaxValue;

        foreach (Door d in doors) {
            float nd = Vector3.SqrMagnitude(d.path[0].position - Position);
            if (nd < dis) {
                dis = Vector3.SqrMagnitude(d.path[0].position - Position);
                door = d;
            }
        }
        return door;
    }

    /// <summary>
    /// Seats the passenger directly under the seats parent, at its seat, which is what counts as on board.
    /// </summary>
    public void AttachToSeat(Seat seat, Passengers passenger) {
        seat.passenger = passenger;
        passenger.transform.parent = passengerSeatsParent;
        passenger.transform.position = seat.transform.position;
        passenger.transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Clears the seat and unparents the passenger while keeping its world position and rotation.
    /// </summary>
    public void DetachToSeat(Seat seat, Passengers passenger) {
        seat.passenger = null;
        var p = passenger.transform.position;
        var r = passenger.transform.rotation;
        passenger.transform.parent = null;
        passenger.transform.position = p;
        passenger.transform.rotation = r;
    }

    /// <summary>
    /// Chooses uniformly among unassigned seats, since the int Range excludes its upper bound; null
    /// when every seat is assigned.
    /// </summary>
    public Seat GetRandomSitPlace() {
        List<Seat> list = new List<Seat>();
        for (int i = 0; i < passengerSeats.Length; i++) {
            if (passengerSeats[i].passenger == null) {
                list.Add(passengerSeats[i]);
            }
        }
        if (list.Count == 0) {
            return null;
        }
        int index = UnityEngine.Random.Range(0, list.Count);
        return list[index];
    }

    public void OpenAllDoors() {
        for (int i = 0; i < doors.Length; i++) {
            OpenDoor(i);
        }
    }

    public void CloseAllDoors() {
        for (int i = 0; i < doors.Length; i++) {
            CloseDoor(i);
        }
    }

    /// <summary>
    /// The state check makes repeated calls harmless: animation and sound run only on a real
    /// change, under the clip name InitializeDoors registered.
    /// </summary>
    public void OpenDoor(int index) {
        if (doors == null) {
            return;
        }
        if (doors[index].doorAnimObj == null) {
            return;
        }
        Door door = doors[index];
        if (door.doorState == DoorType.Closed) {
            door.doorAnimObj.Play("OpenDoor");
            door.doorState = DoorType.Open;
            PlayDoorSound(door, door.openSound);
        }
    }

    public void CloseDoor(int index) {
        if (doors == null) {
            return;
        }
        if (doors[index].doorAnimObj == null) {
            return;
        }
        Door door = doors[index];
        if (door.doorState == DoorType.Open) {
            door.doorAnimObj.Play("CloseDoor");
            door.doorState = DoorType.Closed;
            PlayDoorSound(door, door.closeSound);
        }
    }
    #endregion

    #region Private Methods
    private void InitializeMoneyEffect() {
        if (moneyEffect != null && moneyEffect.moneySprite != null) {
            moneyEffect.oldlocation = moneyEffect.moneySprite.localPosition;
            moneyEffect.moneySprite.gameObject.SetActive(false);
            if (moneyEffect.audioSource != null) {
                moneyEffect.audioSource.playOnAwake = false;
            }
        }
    }

    private void PlayMoneyTween() {
        moneyEffect.moneySprite.transform.localPosition = moneyEffect.oldlocation;
        moneyEffect.moneySprite.gameObject.SetActive(true);
        moneyEffect.tween = moneyEffect.moneySprite.DOLocalMoveY(moneyEffect.offset, moneyEffect.duration).SetEase(moneyEffect.ease).SetDelay(moneyEffect.delay).OnComplete(OnMoneyEffectComplete);
    }

    private void OnMoneyEffectComplete() {
        if (moneyEffect == null) {
            return;
        }
        if (moneyEffect.moneySprite == null) {
            return;
        }
        moneyEffect.moneySprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the seat array from the children of passengerSeatsParent, one Seat per child in
    /// child order, replacing whatever the inspector held.
    /// </summary>
    private void InitializePassengerSeats() {
        if (passengerSeatsParent == null) {
            return;
        }
        var childCount = passengerSeatsParent.childCount;

        Array.Resize(ref passengerSeats, childCount);

        for (int i = 0; i < childCount; i++) {
            Seat seat = new Seat();
            seat.transform = passengerSeatsParent.GetChild(i).transform;
            passengerSeats[i] = seat;
        }
    }

    private void PlayDoorSound(Door door, AudioClip clip) {
        if (door.audioSource != null) {
            door.audioSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// A door without its own Animation falls back to the one on the bus; auto-play is off so doors
    /// move only through OpenDoor and CloseDoor, with clips registered under the names those
    /// methods play.
    /// </summary>
    private void InitializeDoors() {
        foreach (Door door in doors) {
            if (door.doorAnimObj == null) {
                door.doorAnimObj = GetComponent<Animation>();
            }
            if (door == null) {
                continue;
            }
            door.doorAnimObj.playAutomatically = false;
            if (door.closeDoorClip != null) {
                door.doorAnimObj.AddClip(door.closeDoorClip, "CloseDoor");
            }
            if (door.openDoorClip != null) {
                door.doorAnimObj.AddClip(door.openDoorClip, "OpenDoor");
            }
        }
    }
    #endregion

    #region Debug
    private void OnDrawGizmos() {
        foreach (Door door in doors) {
            for (int i = 0; i < door.path.Length - 1; i++) {
                if (door.path[i] != null && door.path[i + 1] != null) {
                    Debug.DrawLine(door.path[i].position, door.path[i + 1].position);
                }
            }
        }
    }
    #endregion

    #region Update Methods
    private void Update() {
        switch (busState) {
            case BusState.LoadPassengers:
                // Boarding ends only when the first door is closed, the current stop has nobody
                // left waiting and no seat holder is still outside; the tutorial or mission then
                // advances once.
                if (doors[0].doorState == DoorType.Closed) {
                    var currentBusStop = MissionManager.instance.GetCurrentBusStop();
                    if (currentBusStop != null) {
                        if (currentBusStop.spawn.GetPassengers().Count == 0 && AllPassengersAreInTheBus()) {
                            if (GameData.instance.IsTutorial) {
                                TutorialManager.instance.ShowNextTutorial();
                            } else {
                                MissionManager.instance.SetNextObjective();
                            }                            
                            busState = BusState.None;
                        }
                    }
                }
                break;
            case BusState.UnloadPassengers:
                // Unloading ends once nobody is parented under the seats.
                if (TotalPassengersInBus() == 0) {
                    if (GameData.instance.IsTutorial) {
                        TutorialManager.instance.ShowNextTutorial();
                    } else {
                        MissionManager.instance.SetNextObjective();
                    }
                    busState = BusState.None;
                }
                break;
        }
    }
    /// <summary>
    /// Destroying the bus resets the passenger pool if it still exists.
    /// </summary>
    private void OnDestroy() {
        if(AIPoolManager.instance != null)
            AIPoolManager.instance.ResetPool();
    }
    #endregion
}
