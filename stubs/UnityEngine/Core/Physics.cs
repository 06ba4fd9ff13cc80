// Stand-in for UnityEngine's physics: colliders, Rigidbody, trigger/collision messages and Raycast (Unity is not on this machine).
// Plain: boxes overlap-tested as world-space oriented boxes each fixed step; no gravity, no contact response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112, FreezeAll = 126
    }

    /// <summary>Base collider: a local box (center, size) on its object.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(true); } }
        /// <summary>The collider as a world-space oriented box.</summary>
//REVIEW22         internal Box WorldBox()
//REVIEW22         {
//REVIEW22             var t = transform; var q = t.rotation; var s = Vector3.Scale(LocalSize, t.lossyScale) * 0.5f;
//REVIEW22             return new Box
//REVIEW22             {
//REVIEW22                 c = t.TransformPoint(LocalCenter),
//REVIEW22                 u = new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward },
//REVIEW22                 e = new[] { Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z) }
//REVIEW22             };
//REVIEW22         }
    }

    /// <summary>An oriented box: center, unit axes, half extents.</summary>
    internal struct Box
    {
        public Vector3 c; public Vector3[] u; public float[] e;

        /// <summary>Separating-axis test of two oriented boxes (touching is not overlapping).</summary>
//REVIEW40         public static bool Overlap(Box a, Box b)
//REVIEW40         {
//REVIEW40             var R = new float[3, 3]; var A = new float[3, 3]; var t = new float[3];
//REVIEW40             var d = b.c - a.c;
//REVIEW40             for (int i = 0; i < 3; i++)
//REVIEW40             {
//REVIEW40                 t[i] = Vector3.Dot(d, a.u[i]);
//REVIEW40                 for (int j = 0; j < 3; j++) { R[i, j] = Vector3.Dot(a.u[i], b.u[j]); A[i, j] = Math.Abs(R[i, j]) + 1e-6f; }
//REVIEW40             }
//REVIEW40             for (int i = 0; i < 3; i++)
//REVIEW40                 if (Math.Abs(t[i]) >= a.e[i] + b.e[0] * A[i, 0] + b.e[1] * A[i, 1] + b.e[2] * A[i, 2]) return false;
//REVIEW40             for (int j = 0; j < 3; j++)
//REVIEW40                 if (Math.Abs(t[0] * R[0, j] + t[1] * R[1, j] + t[2] * R[2, j]) >= a.e[0] * A[0, j] + a.e[1] * A[1, j] + a.e[2] * A[2, j] + b.e[j]) return false;
//REVIEW40             for (int i = 0; i < 3; i++)
//REVIEW40                 for (int j = 0; j < 3; j++)
//REVIEW40                 {
//REVIEW40                     int i1 = (i + 1) % 3, i2 = (i + 2) % 3, j1 = (j + 1) % 3, j2 = (j + 2) % 3;
//REVIEW40                     float ra = a.e[i1] * A[i2, j] + a.e[i2] * A[i1, j], rb = b.e[j1] * A[i, j2] + b.e[j2] * A[i, j1];
//REVIEW40                     if (Math.Abs(t[i2] * R[i1, j] - t[i1] * R[i2, j]) >= ra + rb) return false;
//REVIEW40                 }
//REVIEW40             return true;
//REVIEW40         }

        /// <summary>Distance along a unit ray to where it enters the box.</summary>
//REVIEW64         public bool Ray(Vector3 o, Vector3 dir, out float tEnter)
//REVIEW64         {
//REVIEW64             tEnter = 0;
//REVIEW64             float tExit = float.PositiveInfinity;
//REVIEW64             var p = o - c;
//REVIEW64             for (int i = 0; i < 3; i++)
//REVIEW64             {
//REVIEW64                 float oi = Vector3.Dot(p, u[i]), di = Vector3.Dot(dir, u[i]);
//REVIEW64                 if (Math.Abs(di) < 1e-9f) { if (oi < -e[i] || oi > e[i]) return false; continue; }
//REVIEW64                 float t1 = (-e[i] - oi) / di, t2 = (e[i] - oi) / di;
//REVIEW64                 if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
//REVIEW64                 if (t1 > tEnter) tEnter = t1;
//REVIEW64                 tExit = Math.Min(tExit, t2);
//REVIEW64                 if (tEnter > tExit) return false;
//REVIEW64             }
//REVIEW64             return tEnter > 0;   // a ray starting inside a box does not hit it, as in Unity
//REVIEW64         }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public bool detectCollisions = true;
        public RigidbodyConstraints constraints;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

//REVIEW102         internal void Move(float dt)
//REVIEW102         {
//REVIEW102             if (isKinematic) return;
//REVIEW102             var c = constraints;
//REVIEW102             if ((c & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
//REVIEW102             if ((c & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
//REVIEW102             if ((c & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
//REVIEW102             if ((c & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation) angularVelocity = Vector3.zero;
//REVIEW102             if (velocity.sqrMagnitude > 0) transform.position += velocity * dt;
//REVIEW102             float w = angularVelocity.magnitude;
//REVIEW102             if (w > 0) transform.rotation = Quaternion.AngleAxis(w * Mathf.Rad2Deg * dt, angularVelocity / w) * transform.rotation;
//REVIEW102         }
    }

    /// <summary>What OnCollisionEnter/Stay/Exit receive: the other collider and the relative velocity.</summary>
    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        sealed class Contact { public Collider a, b; public bool trigger; }
        static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();

        internal static void Clear() { contacts = new Dictionary<(int, int), Contact>(); cached = new List<Collider>(); cachedFrame = -1; }

        static List<Collider> cached = new List<Collider>();
        static List<Box> boxes = new List<Box>();
        static int cachedFrame = -1;

        /// <summary>Enabled colliders on active objects and their world boxes, taken once a frame (and at each physics step).</summary>
        static List<Collider> Live(bool refresh = false)
        {
            if (!refresh && cachedFrame == Time.frameCount) return cached;
            cached = new List<Collider>();
            foreach (var g in Engine.objects)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (var c in g.comps) if (c is Collider col && col.enabled) cached.Add(col);
            boxes = cached.ConvertAll(c => c.WorldBox());
            cachedFrame = Time.frameCount;
            return cached;
        }
        static bool Valid(Collider c) { return c && c.enabled && c.gameObject.activeInHierarchy; }

        /// <summary>One fixed step: moves bodies by their velocity, then sends trigger and collision messages.</summary>
//REVIEW151         internal static void Simulate(float dt)
//REVIEW151         {
//REVIEW151             foreach (var g in Engine.objects.ToArray())
//REVIEW151                 if (!g.destroyed && g.activeInHierarchy)
//REVIEW151                     foreach (var c in g.comps.ToArray()) if (c is Rigidbody rb) rb.Move(dt);
//REVIEW151 
//REVIEW151             var cols = Live(true);
//REVIEW151             var bodies = cols.ConvertAll(c => c.attachedRigidbody);
//REVIEW151             var now = new Dictionary<(int, int), Contact>();
//REVIEW151             for (int i = 0; i < cols.Count; i++)
//REVIEW151             {
//REVIEW151                 Rigidbody ra = bodies[i];
//REVIEW151                 if (ra == null || !ra.detectCollisions) continue;
//REVIEW151                 for (int j = 0; j < cols.Count; j++)
//REVIEW151                 {
//REVIEW151                     Rigidbody rb = bodies[j];
//REVIEW151                     if (j == i || ra == rb || (rb != null && (j < i || !rb.detectCollisions))) continue;
//REVIEW151                     bool trigger = cols[i].isTrigger || cols[j].isTrigger;
//REVIEW151                     if (!trigger && ra.isKinematic && (rb == null || rb.isKinematic)) continue;
//REVIEW151                     if (!Box.Overlap(boxes[i], boxes[j])) continue;
//REVIEW151                     var key = cols[i].id < cols[j].id ? (cols[i].id, cols[j].id) : (cols[j].id, cols[i].id);
//REVIEW151                     now[key] = new Contact { a = cols[i], b = cols[j], trigger = trigger };
//REVIEW151                 }
//REVIEW151             }
//REVIEW151             var before = contacts;
//REVIEW151             contacts = now;
//REVIEW151             foreach (var kv in now)
//REVIEW151                 Send(kv.Value, before.ContainsKey(kv.Key) ? "Stay" : "Enter");
//REVIEW151             foreach (var kv in before)
//REVIEW151                 if (!now.ContainsKey(kv.Key) && Valid(kv.Value.a) && Valid(kv.Value.b)) Send(kv.Value, "Exit");
//REVIEW151         }

        static void Send(Contact k, string phase)
        {
            if (!Valid(k.a) || !Valid(k.b)) return;
            SendSide(k.a, k.b, k.trigger, phase);
            if (Valid(k.a) && Valid(k.b)) SendSide(k.b, k.a, k.trigger, phase);
        }

        /// <summary>Sends to the scripts on <paramref name="self"/>'s object and on its rigidbody's object.</summary>
        static void SendSide(Collider self, Collider other, bool trigger, string phase)
        {
            object arg = other;
            if (!trigger)
            {
                var rs = self.attachedRigidbody; var ro = other.attachedRigidbody;
                arg = new Collision { collider = other, relativeVelocity = (rs == null ? Vector3.zero : rs.velocity) - (ro == null ? Vector3.zero : ro.velocity) };
            }
            string msg = (trigger ? "OnTrigger" : "OnCollision") + phase;
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var g in targets)
                foreach (var c in g.comps.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy) Engine.Call(mb, msg, arg);
        }

        /// <summary>Whether the ray meets the box of an enabled collider on a layer in <paramref name="layerMask"/> within maxDistance.</summary>
//REVIEW209         public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers)
//REVIEW209         {
//REVIEW209             var d = direction.normalized;
//REVIEW209             if (d.sqrMagnitude == 0) return false;
//REVIEW209             var cols = Live();
//REVIEW209             for (int i = 0; i < cols.Count; i++)
//REVIEW209             {
//REVIEW209                 var c = cols[i];
//REVIEW209                 if (c && (layerMask & (1 << c.gameObject.layer)) != 0 && boxes[i].Ray(origin, d, out float t) && t <= maxDistance) return true;
//REVIEW209             }
//REVIEW209             return false;
//REVIEW209         }
    }
}
