// Stand-in for DOTween's DOTween class and its updater (DOTween is not on this machine).
// Playing tweens are kept in one list; a hidden MonoBehaviour advances them each frame by
// Time.deltaTime. Engine.OnReset drops them all.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Makes sure the updater exists; the options only matter to the real library.</summary>
//REVIEW11         public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
//REVIEW11         {
//REVIEW11             TweenManager.EnsureUpdater();
//REVIEW11         }

        public static Sequence Sequence() { return TweenManager.Add(new Sequence()); }

//REVIEW18         public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
//REVIEW18         {
//REVIEW18             return TweenManager.Add(new Tweener(null, duration, tw =>
//REVIEW18             {
//REVIEW18                 Vector3 from = getter();
//REVIEW18                 Vector3 to = tw.isRelative ? from + endValue : endValue;
//REVIEW18                 return e => setter(from + (to - from) * e);
//REVIEW18             }));
//REVIEW18         }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenUpdater updater;

        static TweenManager()
        {
            Engine.OnReset += () => { tweens.Clear(); updater = null; };
        }

//REVIEW39         internal static T Add<T>(T t) where T : Tween
//REVIEW39         {
//REVIEW39             EnsureUpdater();
//REVIEW39             tweens.Add(t);
//REVIEW39             return t;
//REVIEW39         }

        internal static void Remove(Tween t) { tweens.Remove(t); }

//REVIEW48         internal static void EnsureUpdater()
//REVIEW48         {
//REVIEW48             if (updater != null) return;
//REVIEW48             var go = new GameObject("[DOTween]");
//REVIEW48             updater = go.AddComponent<TweenUpdater>();
//REVIEW48         }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.Advance(dt)) tweens.Remove(t);
            }
        }
    }

    /// <summary>The hidden component whose Update plays every tween.</summary>
    internal class TweenUpdater : MonoBehaviour
    {
        void Update() { TweenManager.Update(Time.deltaTime); }
    }
}
