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
        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
        {
            TweenManager.EnsureUpdater();
        }

        public static Sequence Sequence() { return TweenManager.Add(new Sequence()); }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenManager.Add(new Tweener(null, duration, tw =>
            {
                Vector3 from = getter();
                Vector3 to = tw.isRelative ? from + endValue : endValue;
                return e => setter(from + (to - from) * e);
            }));
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenUpdater updater;

        static TweenManager()
        {
            Engine.OnReset += () => { tweens.Clear(); updater = null; };
        }

        internal static T Add<T>(T t) where T : Tween
        {
            EnsureUpdater();
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static void EnsureUpdater()
        {
            if (updater != null) return;
            var go = new GameObject("[DOTween]");
            updater = go.AddComponent<TweenUpdater>();
        }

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
