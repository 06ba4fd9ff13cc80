// Stand-in for DOTween's Tween, Tweener and Sequence (DOTween is not on this machine).
// A tween runs on the engine's frames: an optional delay, then `loops` passes of `duration`
// seconds (Restart or Yoyo), each pass eased, then OnComplete and it is killed.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { InSine, OutQuad, OutElastic }
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { ErrorsOnly }

    public abstract class Tween
    {
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative, started, active = true, complete, paused;
        internal Sequence parent;
        internal UnityEngine.Object target;
        internal TweenCallback onComplete, onStepComplete;

        /// <summary>Captures the start values; called when the tween first plays.</summary>
        internal abstract void Startup();

        /// <summary>Puts the target where it is at fraction `f` (0..1) of one pass.</summary>
        internal abstract void Render(float f);

        internal bool TargetGone => !ReferenceEquals(target, null) && target == null;

        /// <summary>Length of all passes with the delay (infinite when looping forever).</summary>
        internal float Span => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        /// <summary>Plays `dt` more seconds; false once the tween has ended.</summary>
        internal bool Advance(float dt)
        {
            if (!active) return false;
            if (TargetGone) { active = false; return false; }
            if (paused) return true;
            if (!started && elapsed + dt < delay) { elapsed += dt; return true; }
            return GotoTime(elapsed + dt, true);
        }

        /// <summary>Moves to time `t` (delay included). Fires step/complete callbacks when `callbacks`.</summary>
        internal bool GotoTime(float t, bool callbacks)
        {
            float before = elapsed - delay;
            elapsed = t;
            float played = t - delay;
            if (played < 0f) { if (started) Render(0f); return true; }
            if (!started) { started = true; Startup(); }
            if (duration <= 0f)
            {
                Render(1f);
                if (callbacks) Finish();
                return false;
            }
            int passesBefore = before <= 0f ? 0 : (int)(before / duration);
            int passes = (int)(played / duration);
            bool ended = loops >= 0 && passes >= loops;
            if (ended)
            {
                passes = loops;
                RenderPass(loops - 1, 1f);
            }
            else RenderPass(passes, (played - passes * duration) / duration);
            if (callbacks)
            {
                for (int i = passesBefore; i < passes; i++) onStepComplete?.Invoke();
                if (ended) Finish();
            }
            return !ended;
        }

        void RenderPass(int pass, float f)
        {
            if (loopType == LoopType.Yoyo && pass % 2 == 1) f = 1f - f;
            Render(f);
        }

        void Finish()
        {
            complete = true;
            active = false;
            onComplete?.Invoke();
        }

        internal void KillTween(bool completeFirst)
        {
            if (!active) return;
            if (completeFirst && loops >= 0) { GotoTime(Span, false); complete = true; active = false; onComplete?.Invoke(); }
            active = false;
        }

        internal static float Eased(Ease e, float t)
        {
            switch (e)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t;
                    const float p = 0.3f;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4) * 2 * Math.PI / p) + 1);
                default: return -t * (t - 2f);
            }
        }
    }

    /// <summary>A tween of one value: reads the start, applies start..end by the eased fraction.</summary>
    public class Tweener : Tween
    {
        readonly Func<Tweener, Action<float>> setup;
        Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Func<Tweener, Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
        }

        internal override void Startup() { apply = setup(this); }

        internal override void Render(float f)
        {
            if (TargetGone) return;
            apply(Eased(ease, f));
        }
    }

    /// <summary>Tweens placed on one timeline (Append, Join, Insert), played as one.</summary>
    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        float lastStart;

        internal Sequence() { }

        public Sequence Append(Tween t) { return Insert(duration, t); }

        public Sequence Join(Tween t) { return Insert(lastStart, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null) return this;
            TweenManager.Remove(t);
            t.parent = this;
            items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            lastStart = atPosition;
            duration = Math.Max(duration, atPosition + t.Span);
            return this;
        }

        internal override void Startup() { }

        internal override void Render(float f)
        {
            float time = f * duration;
            foreach (var item in items)
            {
                Tween t = item.Value;
                if (t.TargetGone) continue;
                float local = Math.Min(time - item.Key, t.Span);
                if (local < t.delay && !t.started) continue;
                t.GotoTime(Math.Max(local, 0f), false);
            }
        }
    }
}
