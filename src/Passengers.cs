using System.Collections;
using UnityEngine;

/// <summary>
/// A pooled passenger: waits at its stop's spawn spot, walks into the bus through a door and sits
/// down, walks out again at its exit stop, and shows a mood above its head.
/// </summary>
public class Passengers : MonoBehaviour {
    public enum Emotion {
        Happy,
        Angry,
        Shocked
    }

    #region Inspector Methods
    /// <summary>
    /// One object per Emotion, indexed by its value; only the current mood is active.
    /// </summary>
    public GameObject[] emotions;
    public float emotionTime = 3f;
    /// <summary>
    /// Metres per second; a door path of a few metres takes under a second.
    /// </summary>
    public float walkSpeed = 5f;
    #endregion

    /// <summary>
    /// The stop's spot this passenger stands on; set and cleared by AISpawn.
    /// </summary>
    public AISpawn.SpawnInfo spawnInfo;
    public AISpawn destination;

    private BusPlayer bus;
    private BusPlayer.Seat seat;
    private bool walkingIn;
    private bool pastDoor;

    private void Awake() {
        HideEmotions();
    }

    #region Public Methods
    /// <summary>
    /// Reserves a free seat at once (none free: stays at the stop), then walks in once the door is
    /// open and the passenger ahead has passed it.
    /// </summary>
    public void EnterBus(BusPlayer bus, BusPlayer.Door door, Passengers passengerAhead) {
        StopAllCoroutines();
        BusPlayer.Seat free = bus.GetRandomSitPlace();
        if (free == null) {
            return;
        }
        this.bus = bus;
        seat = free;
        seat.passenger = this;
        walkingIn = true;
        pastDoor = false;
        StartCoroutine(Enter(door, passengerAhead));
    }

    /// <summary>
    /// The bus frees the seat itself (BusPlayer.CancelLoadPassengers); the passenger walks back to
    /// its spot.
    /// </summary>
    public void CancelEnterBus() {
        StopAllCoroutines();
        walkingIn = false;
        seat = null;
        if (spawnInfo != null) {
            StartCoroutine(WalkBack(spawnInfo));
        }
    }

    /// <summary>
    /// Everyone leaves at an exit stop (the bus waits for an empty cabin), so unloadAll changes
    /// nothing. After the delay the passenger waits for its nearest door to open, gets up and walks
    /// out to the given spot.
    /// </summary>
    public void ExitBus(AISpawn.SpawnInfo spawnInfo, float delay, bool unloadAll) {
        StopAllCoroutines();
        StartCoroutine(Exit(spawnInfo, delay));
    }

    public void CancelExitBus() {
        StopAllCoroutines();
    }

    /// <summary>
    /// Shows the mood's object; with hideLater it is hidden again after emotionTime seconds.
    /// </summary>
    public void SetEmotion(Emotion emotion, bool hideLater) {
        HideEmotions();
        int index = (int)emotion;
        if (emotions != null && index < emotions.Length && emotions[index] != null) {
            emotions[index].SetActive(true);
        }
        CancelInvoke("HideEmotions");
        if (hideLater) {
            Invoke("HideEmotions", emotionTime);
        }
    }

    /// <summary>
    /// Stops walking and frees any seat before the pool takes the passenger back.
    /// </summary>
    public void ResetPassenger() {
        StopAllCoroutines();
        CancelInvoke();
        HideEmotions();
        if (seat != null && seat.passenger == this) {
            seat.passenger = null;
        }
        seat = null;
        bus = null;
        destination = null;
        walkingIn = false;
        pastDoor = false;
    }
    #endregion

    #region Private Methods
    private IEnumerator Enter(BusPlayer.Door door, Passengers passengerAhead) {
        yield return StartCoroutine(WalkTo(door.path[0]));
        while (door.doorState != BusPlayer.DoorType.Open || (passengerAhead != null && passengerAhead.walkingIn && !passengerAhead.pastDoor)) {
            yield return null;
        }
        for (int i = 1; i < door.path.Length; i++) {
            yield return StartCoroutine(WalkTo(door.path[i]));
            pastDoor = true;
        }
        pastDoor = true;
        yield return StartCoroutine(WalkTo(seat.transform));

        if (spawnInfo != null) {
            spawnInfo.spawn.DetachPassengersFromSpawn(this);
        }
        // Sitting directly under the seats parent is what counts as being on board.
        transform.parent = bus.passengerSeatsParent;
        transform.position = seat.transform.position;
        transform.rotation = seat.transform.rotation;
        walkingIn = false;
        bus.PlayMoneyEffect();
    }

    private IEnumerator Exit(AISpawn.SpawnInfo target, float delay) {
        yield return new WaitForSeconds(delay);
        BusPlayer.Door door = bus.GetNearestDoor(transform.position);
        while (door.doorState != BusPlayer.DoorType.Open) {
            yield return null;
        }
        bus.DetachToSeat(seat, this);
        seat = null;
        // The way out is fixed now, so it does not follow a bus that drives off.
        Vector3[] way = new Vector3[door.path.Length];
        for (int i = 0; i < way.Length; i++) {
            way[i] = door.path[way.Length - 1 - i].position;
        }
        foreach (Vector3 point in way) {
            yield return StartCoroutine(WalkTo(point));
        }
        yield return StartCoroutine(WalkTo(target.position));
        transform.rotation = target.rotation;
        // A stop hidden meanwhile (the mission moved on) keeps no list: back to the pool.
        if (!target.spawn.gameObject.activeInHierarchy) {
            AIPoolManager.instance.RemovePassenger(this);
            yield break;
        }
        target.spawn.AttachPassengersToSpawn(target, this);
        bus = null;
    }

    /// <summary>
    /// Follows a point that may move with the bus.
    /// </summary>
    private IEnumerator WalkTo(Transform point) {
        while (Step(point.position)) {
            yield return null;
        }
    }

    private IEnumerator WalkTo(Vector3 position) {
        while (Step(position)) {
            yield return null;
        }
    }

    private IEnumerator WalkBack(AISpawn.SpawnInfo spot) {
        yield return StartCoroutine(WalkTo(spot.position));
        transform.rotation = spot.rotation;
    }

    /// <summary>
    /// One frame's walk toward the point, facing it; false once there.
    /// </summary>
    private bool Step(Vector3 position) {
        Vector3 to = position - transform.position;
        if (to.sqrMagnitude < 0.0001f) {
            return false;
        }
        to.y = 0f;
        if (to.sqrMagnitude > 0.0001f) {
            transform.rotation = Quaternion.LookRotation(to);
        }
        transform.position = Vector3.MoveTowards(transform.position, position, walkSpeed * Time.deltaTime);
        return true;
    }

    private void HideEmotions() {
        if (emotions == null) {
            return;
        }
        foreach (GameObject item in emotions) {
            if (item != null) {
                item.SetActive(false);
            }
        }
    }
    #endregion
}
