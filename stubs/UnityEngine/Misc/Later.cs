// Part of the store and ad stand-ins (the store and ad plugins are not on this machine): runs an
// action on a later frame, as their callbacks arrive after the call that asked for them.
// A hidden component does it; Engine.OnReset drops what is pending.
using System;
using System.Collections.Generic;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Plugins")]

namespace UnityEngine
{
    internal static class Later
    {
        static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
        static LaterRunner runner;

        static Later()
        {
            Engine.OnReset += () => { pending.Clear(); runner = null; };
        }

        /// <summary>Runs `action` in the first frame that begins after this call.</summary>
        internal static void Do(Action action)
        {
            if (runner == null) runner = new GameObject("[Plugins]").AddComponent<LaterRunner>();
            pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        internal static void RunDue()
        {
            var due = pending.FindAll(p => p.Key < Time.frameCount);
            pending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var p in due) p.Value();
        }
    }

    internal class LaterRunner : MonoBehaviour
    {
        void Update() { Later.RunDue(); }
    }
}
