// Stand-in for Unity's player loop, Time, coroutines and yield instructions (Unity is not on this machine).
// Engine is the host's small API: Reset, OnReset, BeginScene, EndScene, Step, Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Game time. Frames are a fixed 0.02 s; deltaTime = 0.02 * timeScale.</summary>
    public static class Time
    {
        internal const float Frame = 0.02f;
        internal static double now, unscaledNow;
        internal static float frameDelta = Frame, unscaledFrameDelta = Frame;
        internal static bool inFixed;
        static float scale = 1f;

        /// <summary>
        /// Reads the frame's time even while FixedUpdate runs, unlike Unity, where Time.time inside
        /// FixedUpdate returns Time.fixedTime.
        /// </summary>
        public static float time { get { return (float)now; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
        public static float unscaledDeltaTime { get { return unscaledFrameDelta; } }
        public static float fixedDeltaTime { get; set; } = Frame;
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
        public static int frameCount { get; internal set; }

        internal static void Clear()
        {
            now = unscaledNow = 0; frameDelta = unscaledFrameDelta = Frame; inFixed = false;
            scale = 1f; fixedDeltaTime = Frame; frameCount = 0;
        }
    }

    public class YieldInstruction { }

    /// <summary>Suspends a coroutine for the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running coroutine; yield it to wait until it finishes.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done;
        internal object wait;
        internal int frame;        // earliest frame to resume in
        internal double until;     // WaitForSeconds end (scaled time)
        internal Coroutine waiter; // a coroutine that yielded this one
    }

    /// <summary>A level load in progress: progress holds at 0.9 until allowSceneActivation, then it completes on the next frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal int startFrame = Time.frameCount;
        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }
        /// <summary>
        /// Reports 0.9 from the first frame, unlike Unity, where progress climbs from 0 toward 0.9
        /// while the level loads.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0.9f; } }
    }

    /// <summary>The host's API: reset the world, build a scene, run frames.</summary>
    public static class Engine
    {
        internal sealed class Invocation { public MonoBehaviour owner; public string method; public double at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool deferring, endOfFrame;
        static double fixedAccum;

        /// <summary>Other stand-ins clear their statics here.</summary>
        public static event Action OnReset;

        /// <summary>Destroys every object without messages, clears time, input and timers, reloads PlayerPrefs, raises OnReset.</summary>
        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); pendingDestroys.Clear(); loads.Clear();
            deferring = endOfFrame = false; fixedAccum = 0;
            Time.Clear(); Input.Clear(); Physics.Clear(); PlayerPrefs.Load(); Application.HasQuit = false;
            OnReset?.Invoke();
        }

        /// <summary>From now on Awake/OnEnable/Start wait until EndScene.</summary>
        public static void BeginScene() { deferring = true; }

        /// <summary>Runs the deferred Awake (then OnEnable) of active objects, in creation order.</summary>
        public static void EndScene()
        {
            deferring = false;
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb) Sync(mb);
        }

        /// <summary>Steps frames until <paramref name="seconds"/> of unscaled time have passed.</summary>
        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / Time.Frame - 1e-4);
            for (int i = 0; i < n; i++) Step();
        }

        /// <summary>One frame: Start, FixedUpdate and physics, Update, coroutines, Invoke, LateUpdate, render, OnGUI, end of frame, destroys.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.frameDelta = Time.Frame * Time.timeScale;
            Time.unscaledFrameDelta = Time.Frame;
            Time.now += Time.frameDelta;
            Time.unscaledNow += Time.Frame;
            Input.BeginFrame();

            foreach (var mb in behaviours.ToArray())
                if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start", null); }

            fixedAccum += Time.frameDelta;
            // Nothing caps the fixed steps per frame, unlike Unity, which limits the catch-up with
            // Time.maximumDeltaTime. With timeScale 5, frameDelta is 0.1, so this loop runs five
            // FixedUpdate and physics steps each frame, and higher scales run proportionally more.
            while (Time.fixedDeltaTime > 0 && fixedAccum >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccum -= Time.fixedDeltaTime;
                Time.inFixed = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                finally { Time.inFixed = false; }
            }

            Broadcast("Update");
            foreach (var op in loads.ToArray())
                if (op.allowSceneActivation && Time.frameCount > op.startFrame) { op.isDone = true; loads.Remove(op); }
            Resume(c => c.frame <= Time.frameCount && !(c.wait is WaitForEndOfFrame)
                && (!(c.wait is WaitForSeconds) || Time.now >= c.until - 1e-5)
                && (!(c.wait is Coroutine w) || w.done)
                && (!(c.wait is AsyncOperation a) || a.isDone));
            RunInvokes();
            Broadcast("LateUpdate");
            Camera.Render();
            Broadcast("OnGUI");
            endOfFrame = true;
            Resume(c => c.wait is WaitForEndOfFrame && c.frame <= Time.frameCount);
            endOfFrame = false;

            foreach (var p in pendingDestroys.ToArray())
                if (p.Value <= Time.now + 1e-5) { pendingDestroys.Remove(p); DestroyNow(p.Key, false); }
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void Broadcast(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.live && mb.started && !mb.destroyed) Call(mb, message, null);
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) { found = m; break; }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a message by name (with its one argument if it takes one); an IEnumerator result runs as a coroutine.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (Exception ex) { Debug.LogException(ex is TargetInvocationException t ? t.InnerException : ex); }
            return true;
        }

        internal static void SyncTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb) Sync(mb);
            foreach (var ch in g.tr.children.ToArray()) SyncTree(ch.go);
        }

        /// <summary>Brings a script's messages up to date with its active/enabled state (Awake, OnEnable, OnDisable).</summary>
        internal static void Sync(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go == null) return;
            if (!mb.go.activeInHierarchy)
            {
                if (mb.live) { mb.live = false; Call(mb, "OnDisable", null); }
                StopRoutines(mb, c => true);
                return;
            }
            if (!mb.awoken)
            {
                if (deferring) return;
                mb.awoken = true;
                Call(mb, "Awake", null);
                if (mb.destroyed || !mb.go.activeInHierarchy) return;
            }
            if (mb.isEnabled && !mb.live) { mb.live = true; Call(mb, "OnEnable", null); }
            else if (!mb.isEnabled && mb.live) { mb.live = false; Call(mb, "OnDisable", null); }
        }

        internal static void DestroyNow(Object o, bool immediate)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var ch in g.tr.children.ToArray()) DestroyNow(ch.go, immediate);
                for (int i = g.comps.Count - 1; i >= 0; i--) if (!(g.comps[i] is Transform)) DestroyNow(g.comps[i], immediate);
                if (g.tr.parentT != null) g.tr.parentT.children.Remove(g.tr);
                g.tr.destroyed = true;
                g.destroyed = true;
                objects.Remove(g);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.live) { mb.live = false; Call(mb, "OnDisable", null); }
                    if (mb.awoken) Call(mb, "OnDestroy", null);
                    StopRoutines(mb, r => true);
                    invokes.RemoveAll(i => i.owner == (object)mb);
                }
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + (owner.go == null ? "?" : owner.go.name) + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            if (routine == null) { c.done = true; return c; }
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in routines.ToArray())
                if (c.owner == (object)owner && which(c)) { c.done = true; routines.Remove(c); }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var c in routines.ToArray())
                if (!c.done && !c.owner.destroyed && ready(c)) Advance(c);
        }

        static void Advance(Coroutine c)
        {
            object cur;
            try
            {
                if (!c.routine.MoveNext()) { Finish(c); return; }
                cur = c.routine.Current;
            }
            catch (Exception e) { Debug.LogException(e); Finish(c); return; }
            if (c.done) return;   // stopped from inside
            c.wait = cur;
            c.frame = Time.frameCount + 1;
            if (cur is WaitForSeconds ws) c.until = Time.now + ws.seconds;
            else if (cur is WaitForEndOfFrame) c.frame = endOfFrame ? Time.frameCount + 1 : Time.frameCount;
            else if (cur is IEnumerator nested) c.wait = c.owner.StartCoroutine(nested);
            if (c.wait is Coroutine child && child != null)
            {
                if (child.done) c.frame = Time.frameCount; else child.waiter = c;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
            var w = c.waiter;
            if (w != null && !w.done && w.wait == c && !w.owner.destroyed) Advance(w);
        }

        // ---- Invoke ----
        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || Time.now < inv.at - 1e-5) continue;
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                invokes.Remove(inv);
                if (!Call(inv.owner, inv.method, null)) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }
    }
}
