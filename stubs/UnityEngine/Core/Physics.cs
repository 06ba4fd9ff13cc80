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
        /// <summary>
        /// The base collider is tested as a unit cube centred on its object and scaled by
        /// lossyScale, unless a subclass overrides these; Unity colliders each use their own shape.
        /// </summary>
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(true); } }
        /// <summary>The collider as a world-space oriented box.</summary>
        internal Box WorldBox()
        {
            var t = transform; var q = t.rotation; var s = Vector3.Scale(LocalSize, t.lossyScale) * 0.5f;
            return new Box
            {
                c = t.TransformPoint(LocalCenter),
                u = new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward },
                e = new[] { Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z) }
            };
        }
    }

    /// <summary>An oriented box: center, unit axes, half extents.</summary>
    internal struct Box
    {
        public Vector3 c; public Vector3[] u; public float[] e;

        /// <summary>Separating-axis test of two oriented boxes (touching is not overlapping).</summary>
        public static bool Overlap(Box a, Box b)
        {
            var R = new float[3, 3]; var A = new float[3, 3]; var t = new float[3];
            var d = b.c - a.c;
            for (int i = 0; i < 3; i++)
            {
                t[i] = Vector3.Dot(d, a.u[i]);
                for (int j = 0; j < 3; j++) { R[i, j] = Vector3.Dot(a.u[i], b.u[j]); A[i, j] = Math.Abs(R[i, j]) + 1e-6f; }
            }
            for (int i = 0; i < 3; i++)
                if (Math.Abs(t[i]) >= a.e[i] + b.e[0] * A[i, 0] + b.e[1] * A[i, 1] + b.e[2] * A[i, 2]) return false;
            for (int j = 0; j < 3; j++)
                if (Math.Abs(t[0] * R[0, j] + t[1] * R[1, j] + t[2] * R[2, j]) >= a.e[0] * A[0, j] + a.e[1] * A[1, j] + a.e[2] * A[2, j] + b.e[j]) return false;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    int i1 = (i + 1) % 3, i2 = (i + 2) % 3, j1 = (j + 1) % 3, j2 = (j + 2) % 3;
                    float ra = a.e[i1] * A[i2, j] + a.e[i2] * A[i1, j], rb = b.e[j1] * A[i, j2] + b.e[j2] * A[i, j1];
                    if (Math.Abs(t[i2] * R[i1, j] - t[i1] * R[i2, j]) >= ra + rb) return false;
                }
            return true;
        }

        /// <summary>Distance along a unit ray to where it enters the box.</summary>
        public bool Ray(Vector3 o, Vector3 dir, out float tEnter)
        {
            tEnter = 0;
            float tExit = float.PositiveInfinity;
            var p = o - c;
            for (int i = 0; i < 3; i++)
            {
                float oi = Vector3.Dot(p, u[i]), di = Vector3.Dot(dir, u[i]);
                if (Math.Abs(di) < 1e-9f) { if (oi < -e[i] || oi > e[i]) return false; continue; }
                float t1 = (-e[i] - oi) / di, t2 = (e[i] - oi) / di;
                if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                if (t1 > tEnter) tEnter = t1;
                tExit = Math.Min(tExit, t2);
                if (tEnter > tExit) return false;
            }
            return tEnter > 0;   // a ray starting inside a box does not hit it, as in Unity
        }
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

        /// <summary>
        /// Moves only by velocity and angularVelocity: useGravity is never read and no drag is
        /// applied. Unlike Unity, a non-kinematic body with useGravity true does not fall.
        /// </summary>
        internal void Move(float dt)
        {
            if (isKinematic) return;
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
            // Angular velocity is cleared only when all three rotation bits (112) are set. A
            // single Unity per-axis rotation flag (16, 32 or 64) has no effect here, whereas Unity
            // freezes that axis alone.
            if ((c & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation) angularVelocity = Vector3.zero;
            if (velocity.sqrMagnitude > 0) transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 0) transform.rotation = Quaternion.AngleAxis(w * Mathf.Rad2Deg * dt, angularVelocity / w) * transform.rotation;
        }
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
        internal static void Simulate(float dt)
        {
            foreach (var g in Engine.objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (var c in g.comps.ToArray()) if (c is Rigidbody rb) rb.Move(dt);

            var cols = Live(true);
            var bodies = cols.ConvertAll(c => c.attachedRigidbody);
            var now = new Dictionary<(int, int), Contact>();
            for (int i = 0; i < cols.Count; i++)
            {
                Rigidbody ra = bodies[i];
                if (ra == null || !ra.detectCollisions) continue;
                for (int j = 0; j < cols.Count; j++)
                {
                    Rigidbody rb = bodies[j];
                    if (j == i || ra == rb || (rb != null && (j < i || !rb.detectCollisions))) continue;
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    if (!trigger && ra.isKinematic && (rb == null || rb.isKinematic)) continue;
                    if (!Box.Overlap(boxes[i], boxes[j])) continue;
                    var key = cols[i].id < cols[j].id ? (cols[i].id, cols[j].id) : (cols[j].id, cols[i].id);
                    now[key] = new Contact { a = cols[i], b = cols[j], trigger = trigger };
                }
            }
            var before = contacts;
            contacts = now;
            foreach (var kv in now)
                Send(kv.Value, before.ContainsKey(kv.Key) ? "Stay" : "Enter");
            foreach (var kv in before)
                if (!now.ContainsKey(kv.Key) && Valid(kv.Value.a) && Valid(kv.Value.b)) Send(kv.Value, "Exit");
        }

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
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            var d = direction.normalized;
            if (d.sqrMagnitude == 0) return false;
            var cols = Live();
            for (int i = 0; i < cols.Count; i++)
            {
                var c = cols[i];
                if (c && (layerMask & (1 << c.gameObject.layer)) != 0 && boxes[i].Ray(origin, d, out float t) && t <= maxDistance) return true;
            }
            return false;
        }
    }
}
