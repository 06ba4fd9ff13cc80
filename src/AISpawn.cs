/*
 * Places pooled passengers at random points inside a rectangle around this object and keeps the
 * list of who is waiting here. On enable it pulls total passengers from the pool, picks a pose for
 * each with CreateSpawnInfo, nudges that point away from registered passengers, and registers the
 * pair; on disable it hands them back. Each passenger's spawnInfo link and its spawnList entry are
 * set and cleared together by the attach and detach methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class AISpawn : MonoBehaviour {

    public class SpawnInfo {
        public Passengers passenger;
        public Vector3 position;
        public Quaternion rotation;
        public AISpawn spawn;

    }

    public class PassengersDestination {
        public AISpawn destination;
        public int amount;
    }

    public const float collisionRadius = 1f;

    public int total = 1;
    public float randomRotation = 60f;
    public Vector2 size = new Vector2();

    public List<PassengersDestination> passengersDestination = new List<PassengersDestination>();

    /// <summary>
    /// One entry per registered passenger, in attach order; CollisionCheck tests new points only
    /// against these.
    /// </summary>
    private List<SpawnInfo> spawnList = new List<SpawnInfo>();

    #region Unity Methods
    private void OnEnable() {
        CreateSpawns();
    }

    private void OnDisable() {
        RemoveAllSpawns();
    }
    #endregion

    #region Public Methods
    public List<Passengers> GetPassengers() {
        List<Passengers> list = new List<Passengers>();
        foreach (SpawnInfo info in spawnList) {
            list.Add(info.passenger);
        }
        return list;
    }

    /// <summary>
    /// Picks a uniform local point in the size rectangle and converts it to world space; e.g. size
    /// (4, 2) gives local x in [-2, 2] and z in [-1, 1]. Yaw is the spawn's own yaw plus up to
    /// randomRotation either way, so 90 with 60 gives 30 to 150 degrees. The result is not added to
    /// spawnList here.
    /// </summary>
    public SpawnInfo CreateSpawnInfo() {
        SpawnInfo info = new SpawnInfo();
        Vector3 pos = Vector3.zero;
        Vector2 halfSize = (size / 2);
        float rotation = this.transform.eulerAngles.y + Random.Range(-randomRotation, randomRotation);

        pos.x = Random.Range(-halfSize.x, halfSize.x);
        pos.z = Random.Range(-halfSize.y, halfSize.y);

        info.spawn = this;
        info.position = this.transform.TransformPoint(pos);
        info.rotation = Quaternion.Euler(0f, rotation, 0f);

        CollisionCheck(ref info);

        return info;
    }

    /// <summary>
    /// A passenger still linked to another spawn's entry is detached from that spawn first, so that
    /// spawn no longer reports it.
    /// </summary>
    public SpawnInfo AttachPassengersToSpawn(SpawnInfo spawnInfo, Passengers passengers) {
        if(passengers.spawnInfo != null) {
            if (passengers.spawnInfo.spawn != this && passengers.spawnInfo != spawnInfo) {
                passengers.spawnInfo.spawn.DetachPassengersFromSpawn(passengers);
            }
        }
        spawnInfo.passenger = passengers;
        passengers.spawnInfo = spawnInfo;
        spawnList.Add(spawnInfo);
        return spawnInfo;
    }

    /// <summary>
    /// Removes only the first matching entry and clears the link; no match changes nothing.
    /// </summary>
    public void DetachPassengersFromSpawn(Passengers passengers) {
        for (int i = 0; i < spawnList.Count; i++) {
            if (spawnList[i].passenger == passengers) {
                passengers.spawnInfo = null;
                spawnList.RemoveAt(i);
                break;
            }
        }
    }
    #endregion

    #region Private Methods
    public void CreateSpawns() {
        CreateSpawns(total);
    }

    public void CreateSpawns(int value) {
        for (int i = 0; i < value; i++) {
            SpawnInfo info = AttachPassengersToSpawn(CreateSpawnInfo(), AIPoolManager.instance.GetPassenger());
            info.passenger.transform.position = info.position;
            info.passenger.transform.rotation = info.rotation;
            // Takes the first entry where amount + j*i >= i. With amounts 2 and 3, passengers 0 to
            // 2 get the first destination, and passenger 3 fails 2 >= 3 but passes 3 + 3 >= 3.
            // With no entries the destination is left as it was.
            if (passengersDestination.Count != 0) {
                for (int j = 0; j < passengersDestination.Count; j++) {
                    if (passengersDestination[j].amount + (j * i) >= i) {
                        info.passenger.destination = passengersDestination[j].destination;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passengers go back to the pool and are unlinked only while the pool exists; the list is
    /// cleared either way.
    /// </summary>
    private void RemoveAllSpawns() {
        for (int i = 0; i < spawnList.Count; i++) {
            SpawnInfo spawn = spawnList[i];
            if(AIPoolManager.instance != null) {
                AIPoolManager.instance.RemovePassenger(spawn.passenger);
                spawn.passenger.spawnInfo = null;
            }
        }
        spawnList.Clear();
    }

    /// <summary>
    /// Compares squared distance to collisionRadius; this holds only because the radius is 1, where
    /// the squared and plain thresholds agree.
    /// </summary>
    private void CollisionCheck(ref SpawnInfo spawnInfo) {
        List<Vector3> posToCheck = new List<Vector3>();
        #region Find nearby spawn
        for (int i = 0; i < spawnList.Count; i++) {
            SpawnInfo info = spawnList[i];
            if (info == spawnInfo) {
                continue;
            }
            Vector3 position = spawnList[i].position;
            float dis = Vector3.SqrMagnitude(spawnInfo.position - position);
            if (dis < collisionRadius) {
                posToCheck.Add(position);
            }
        }
        #endregion

        // no collision
        if (posToCheck.Count == 0) {
            return;
        }

        #region
        Vector3 offset;
        offset = new Vector3();
        Vector3 collision;
        collision = new Vector3();

        float best = float.MaxValue;
        #region Gest offset & nearest Vector
        // Each crowding neighbour adds its averaged unit push direction, and the new point is
        // projected onto the segment to the next neighbour, wrapping to the first; with one
        // neighbour that segment is a single point. The nearest projection becomes the anchor.
        for (int i = 0; i < posToCheck.Count; i++) {
            Vector3 normal = (Vector3.Normalize(spawnInfo.position - posToCheck[i]));
            offset += normal / posToCheck.Count;
            #region Get Collision
            Vector3 line;
            line = new Vector3();
            if (i + 1 < posToCheck.Count)
                line = Math3D.ProjectPointOnLineClamp(posToCheck[i], posToCheck[i + 1], spawnInfo.position);
            else
                line = Math3D.ProjectPointOnLineClamp(posToCheck[i], posToCheck[0], spawnInfo.position);
            float dis = Vector3.SqrMagnitude(spawnInfo.position - line);
            if (dis < best) {
                collision = line;
                best = dis;
            }
            #endregion Get Collision
        }
        #endregion
        offset.Normalize();
        // position
        spawnInfo.position = Utilityfunctions.ClampPointInPlane(this.transform, size, collision + (offset * collisionRadius));
        #endregion

    }

    /// <summary>
    /// Raised one unit so the 2-unit-high gizmo cube spans from the spawn's height up to two units.
    /// </summary>
    public Matrix4x4 GetBoxMatrix() {
        Vector3 pos = this.transform.position;
        pos.y += 1f;
        return Matrix4x4.TRS(pos, this.transform.rotation, Vector3.one);
    }
    #endregion

    #region  Debug
    private void OnDrawGizmos() {
        Matrix4x4 boxMatrix = GetBoxMatrix();
        DebugExtension.DebugLocalCube(boxMatrix, new Vector3(this.size.x, 2f, this.size.y), Color.red);
        DebugExtension.DrawArrow(this.transform.position, this.transform.rotation * Vector3.up, Color.red);
        DebugExtension.DrawArrow(this.transform.position, this.transform.rotation * Vector3.forward, Color.red);
    }
    #endregion
}
