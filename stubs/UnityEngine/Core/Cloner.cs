// Stand-in for Unity's Instantiate: copies a GameObject hierarchy the way Unity serialisation does (Unity is not on this machine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
#pragma warning disable SYSLIB0050 // Unity-style serialisation reads [Serializable] and [NonSerialized]

namespace UnityEngine
{
    /// <summary>
    /// Clones a hierarchy: each component is made fresh (field initialisers run), then its serialized fields
    /// (public or [SerializeField], not static/readonly/[NonSerialized]) are copied. [Serializable] classes,
    /// arrays and List&lt;T&gt; are deep-copied; references into the cloned hierarchy point at the clones.
    /// Stand-in engine components (this assembly) copy all their fields.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                new Cloner.Run().CopyFields(original, copy);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var run = new Run();
            var root = run.MakeTree(srcGo);
            foreach (var pair in run.pairs) run.CopyFields(pair.Key, pair.Value);
            root.name = srcGo.name + "(Clone)";
            var t = root.tr;
            if (pos.HasValue) { t.SetParentRaw(parent); t.position = pos.Value; t.rotation = rot.Value; }
            else if (parent != null && !worldSpace) t.SetParentRaw(parent);
            else
            {
                Vector3 wp = srcGo.tr.position; Quaternion wr = srcGo.tr.rotation;
                t.SetParentRaw(parent); t.position = wp; t.rotation = wr;
            }
            foreach (var g in run.order) Engine.objects.Add(g);
            Engine.SyncTree(root);
            return original is GameObject ? root : (Object)run.map[original];
        }

        sealed class Run
        {
            internal readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            internal readonly List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            internal readonly List<GameObject> order = new List<GameObject>();

            internal GameObject MakeTree(GameObject src)
            {
                var t = (Transform)Activator.CreateInstance(src.tr.GetType(), true);
                var g = new GameObject(t) { name = src.name, tag = src.tag, layer = src.layer };
                g.selfActive = src.selfActive;
                t.lpos = src.tr.lpos; t.lrot = src.tr.lrot; t.lscale = src.tr.lscale;
                map[src] = g; map[src.tr] = t;
                pairs.Add(new KeyValuePair<Component, Component>(src.tr, t));
                order.Add(g);
                foreach (var c in src.comps)
                {
                    if (c is Transform) continue;
                    var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    g.Attach(nc);
                    map[c] = nc;
                    pairs.Add(new KeyValuePair<Component, Component>(c, nc));
                }
                foreach (var ch in src.tr.children)
                {
                    var cg = MakeTree(ch.go);
                    cg.tr.parentT = t; t.children.Add(cg.tr);
                }
                return g;
            }

            internal void CopyFields(object from, object to)
            {
                foreach (var f in Fields(from.GetType()))
                {
                    var v = f.GetValue(from);
                    if (Copy(f.FieldType, v, out var nv)) f.SetValue(to, nv);
                }
                if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
            }

            /// <summary>Copies one serialized value; false when the type is not serialized (the clone keeps its initialiser).</summary>
            bool Copy(Type type, object v, out object result)
            {
                result = v;
                if (!Serializable(type)) return false;
                // A null field of a [Serializable] class type stays null in the clone here, unlike
                // Unity, whose serialisation has no null for such classes and gives the clone a
                // new default instance.
                if (v == null || type.IsPrimitive || type.IsEnum || v is string || (type.IsValueType && type.Assembly == typeof(Object).Assembly)) return true;
                if (v is Object o) { result = map.TryGetValue(o, out var m) ? m : o; return true; }
                if (map.TryGetValue(v, out var done)) { result = done; return true; }
                if (v is Array arr)
                {
                    var et = type.GetElementType();
                    var na = Array.CreateInstance(et, arr.Length);
                    map[v] = na;
                    for (int i = 0; i < arr.Length; i++) { Copy(et, arr.GetValue(i), out var e); na.SetValue(e, i); }
                    result = na; return true;
                }
                if (v is IList list && type.IsGenericType)
                {
                    var et = type.GetGenericArguments()[0];
                    var nl = (IList)Activator.CreateInstance(type);
                    map[v] = nl;
                    foreach (var item in list) { Copy(et, item, out var e); nl.Add(e); }
                    result = nl; return true;
                }
                var copy = Activator.CreateInstance(v.GetType(), true);
                // Each copied reference-type object is recorded in map, so fields that shared one
                // object in the original share one copy in the clone. Unity does not keep such
                // sharing for plain [Serializable] classes without [SerializeReference]: there,
                // each field gets its own copy.
                if (!v.GetType().IsValueType) map[v] = copy;
                CopyFields(v, copy);
                if (v is Events.UnityEventBase ev) CopyListeners(ev, (Events.UnityEventBase)copy);
                result = copy; return true;
            }

            /// <summary>Listeners wired at build time stand for the inspector's persistent calls, which Unity serialises:
            /// one aimed at an object inside the copied hierarchy is re-aimed at its clone, others are kept. A lambda's
            /// target is its closure (no UnityEngine.Object, nothing to re-aim), so it is kept and still acts on the originals.</summary>
            void CopyListeners(Events.UnityEventBase from, Events.UnityEventBase to)
            {
                foreach (var d in from.listeners)
                    to.listeners.Add(d.Target is Object o && map.TryGetValue(o, out var c) ? Delegate.CreateDelegate(d.GetType(), c, d.Method) : d);
            }

            static bool Serializable(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
                if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
                if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
                if (t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) return true;
                return t.IsSerializable && !t.IsGenericType && t != typeof(object) && t.Assembly != typeof(object).Assembly;
            }
            static bool Element(Type t) { return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(t); }

            /// <summary>The serialized fields of a type and its bases (for this assembly's types: all fields below the engine's base classes).</summary>
            static List<FieldInfo> Fields(Type type)
            {
                if (fieldCache.TryGetValue(type, out var list)) return list;
                list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                    && t != typeof(Component) && t != typeof(Object) && t != typeof(Transform); t = t.BaseType)
                {
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    foreach (var f in t.GetFields(All))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        if (engine || f.IsPublic || HasAttribute(f, "SerializeField")) list.Add(f);
                    }
                }
                fieldCache[type] = list;
                return list;
            }
            static bool HasAttribute(FieldInfo f, string name)
            {
                foreach (var a in f.GetCustomAttributes(true)) if (a.GetType().Name == name) return true;
                return false;
            }
        }
    }
}
