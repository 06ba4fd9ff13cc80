// Part of the plugin stand-ins (the ad and store plugins are not on this machine): runs an
// action on a later frame, as the plugins' callbacks arrive after the call that asked for them.
// A hidden component does it; Engine.OnReset drops what is pending.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class Later
{
    static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
    static LaterRunner runner;

    static Later()
    {
        Engine.OnReset += () => { pending.Clear(); runner = null; };
    }

    /// <summary>Runs `action` in the first frame that begins after this call.</summary>
//REVIEW18     internal static void Do(Action action)
//REVIEW18     {
//REVIEW18         if (runner == null) runner = new GameObject("[Plugins]").AddComponent<LaterRunner>();
//REVIEW18         pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
//REVIEW18     }

//REVIEW24     internal static void RunDue()
//REVIEW24     {
//REVIEW24         var due = pending.FindAll(p => p.Key < Time.frameCount);
//REVIEW24         pending.RemoveAll(p => p.Key < Time.frameCount);
//REVIEW24         foreach (var p in due) p.Value();
//REVIEW24     }
}

internal class LaterRunner : MonoBehaviour
{
    void Update() { Later.RunDue(); }
}
