// Stand-in for UnityEngine's Transform and RectTransform (Unity is not on this machine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    /// <summary>Position, rotation and scale in a parent/child hierarchy.</summary>
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lpos;
        internal Quaternion lrot = Quaternion.identity;
        internal Vector3 lscale = Vector3.one;

        public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
        public Vector3 localScale { get { return lscale; } set { lscale = value; } }
        public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { lrot = Quaternion.Euler(value); } }

//REVIEW21         public Vector3 position
//REVIEW21         {
//REVIEW21             get { return parentT == null ? lpos : parentT.TransformPoint(lpos); }
//REVIEW21             set { lpos = parentT == null ? value : parentT.InverseTransformPoint(value); }
//REVIEW21         }
//REVIEW26         public Quaternion rotation
//REVIEW26         {
//REVIEW26             get { return parentT == null ? lrot : parentT.rotation * lrot; }
//REVIEW26             set { lrot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
//REVIEW26         }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

//REVIEW38         public Vector3 TransformPoint(Vector3 p)
//REVIEW38         {
//REVIEW38             var v = lpos + lrot * Vector3.Scale(lscale, p);
//REVIEW38             return parentT == null ? v : parentT.TransformPoint(v);
//REVIEW38         }
//REVIEW43         public Vector3 InverseTransformPoint(Vector3 p)
//REVIEW43         {
//REVIEW43             var v = Quaternion.Inverse(lrot) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - lpos);
//REVIEW43             return new Vector3(Div(v.x, lscale.x), Div(v.y, lscale.y), Div(v.z, lscale.z));
//REVIEW43         }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

//REVIEW51         public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
//REVIEW51         {
//REVIEW51             var q = Quaternion.Euler(eulers);
//REVIEW51             if (relativeTo == Space.Self) lrot = lrot * q; else rotation = q * rotation;
//REVIEW51         }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { Rotate(new Vector3(x, y, z), relativeTo); }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
//REVIEW58         public void LookAt(Vector3 worldPosition, Vector3 worldUp)
//REVIEW58         {
//REVIEW58             var d = worldPosition - position;
//REVIEW58             if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
//REVIEW58         }

        // ---- hierarchy ----
        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == (object)p) return true; return false; }

//REVIEW70         public void SetParent(Transform p, bool worldPositionStays)
//REVIEW70         {
//REVIEW70             if (p == (object)parentT) return;
//REVIEW70             if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
//REVIEW70             Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
//REVIEW70             if (parentT != null) parentT.children.Remove(this);
//REVIEW70             parentT = p;
//REVIEW70             if (p != null) p.children.Add(this);
//REVIEW70             if (worldPositionStays)
//REVIEW70             {
//REVIEW70                 position = wp; rotation = wr;
//REVIEW70                 var ps = p == null ? Vector3.one : p.lossyScale;
//REVIEW70                 lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
//REVIEW70             }
//REVIEW70             if (go != null && !go.destroyed) Engine.SyncTree(go);
//REVIEW70         }
//REVIEW86         internal void SetParentRaw(Transform p)
//REVIEW86         {
//REVIEW86             if (parentT != null) parentT.children.Remove(this);
//REVIEW86             parentT = p;
//REVIEW86             if (p != null) p.children.Add(this);
//REVIEW86         }

        /// <summary>Finds a child by name, or by a path "a/b" of names.</summary>
//REVIEW94         public Transform Find(string n)
//REVIEW94         {
//REVIEW94             var t = this;
//REVIEW94             foreach (var part in n.Split('/'))
//REVIEW94             {
//REVIEW94                 var next = t.children.Find(c => c.name == part);
//REVIEW94                 if (next == null) return null;
//REVIEW94                 t = next;
//REVIEW94             }
//REVIEW94             return t;
//REVIEW94         }
        public Transform FindChild(string n) { return Find(n); }

//REVIEW107         public void SetSiblingIndex(int index)
//REVIEW107         {
//REVIEW107             if (parentT == null) return;
//REVIEW107             var l = parentT.children;
//REVIEW107             l.Remove(this);
//REVIEW107             l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
//REVIEW107         }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>Puts <paramref name="t"/> in this transform's place (AddComponent&lt;RectTransform&gt;).</summary>
//REVIEW118         internal void ReplaceWith(Transform t)
//REVIEW118         {
//REVIEW118             t.lpos = lpos; t.lrot = lrot; t.lscale = lscale; t.parentT = parentT;
//REVIEW118             if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = t;
//REVIEW118             foreach (var c in children) { c.parentT = t; t.children.Add(c); }
//REVIEW118             children.Clear(); parentT = null;
//REVIEW118             go.comps.Remove(this);
//REVIEW118             go.Attach(t);
//REVIEW118             destroyed = true;
//REVIEW118         }
    }

    /// <summary>A UI object's transform: a size and a position relative to its anchors.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition { get { return new Vector2(lpos.x, lpos.y); } set { lpos = new Vector3(value.x, value.y, lpos.z); } }
    }
}
