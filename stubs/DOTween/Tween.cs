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
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public abstract class Tween
    {
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative, started, active = true, complete;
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
//REVIEW39         internal bool Advance(float dt)
//REVIEW39         {
//REVIEW39             if (!active) return false;
//REVIEW39             if (TargetGone) { active = false; return false; }
//REVIEW39             if (!started && elapsed + dt < delay) { elapsed += dt; return true; }
//REVIEW39             return GotoTime(elapsed + dt, true);
//REVIEW39         }

        /// <summary>Moves to time `t` (delay included). Fires step/complete callbacks when `callbacks`.</summary>
//REVIEW48         internal bool GotoTime(float t, bool callbacks)
//REVIEW48         {
//REVIEW48             float before = elapsed - delay;
//REVIEW48             elapsed = t;
//REVIEW48             float played = t - delay;
//REVIEW48             if (played < 0f) { if (started) Render(0f); return true; }
//REVIEW48             if (!started) { started = true; Startup(); }
//REVIEW48             if (duration <= 0f)
//REVIEW48             {
//REVIEW48                 Render(1f);
//REVIEW48                 if (callbacks) Finish();
//REVIEW48                 return false;
//REVIEW48             }
//REVIEW48             int passesBefore = before <= 0f ? 0 : (int)(before / duration);
//REVIEW48             int passes = (int)(played / duration);
//REVIEW48             bool ended = loops >= 0 && passes >= loops;
//REVIEW48             if (ended)
//REVIEW48             {
//REVIEW48                 passes = loops;
//REVIEW48                 RenderPass(loops - 1, 1f);
//REVIEW48             }
//REVIEW48             else RenderPass(passes, (played - passes * duration) / duration);
//REVIEW48             if (callbacks)
//REVIEW48             {
//REVIEW48                 for (int i = passesBefore; i < passes; i++) onStepComplete?.Invoke();
//REVIEW48                 if (ended) Finish();
//REVIEW48             }
//REVIEW48             return !ended;
//REVIEW48         }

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

//REVIEW91         internal void KillTween(bool completeFirst)
//REVIEW91         {
//REVIEW91             if (!active) return;
//REVIEW91             if (completeFirst && loops >= 0) { GotoTime(Span, false); complete = true; active = false; onComplete?.Invoke(); }
//REVIEW91             active = false;
//REVIEW91         }

//REVIEW98         internal static float Eased(Ease e, float t)
//REVIEW98         {
//REVIEW98             switch (e)
//REVIEW98             {
//REVIEW98                 case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
//REVIEW98                 case Ease.OutElastic:
//REVIEW98                     if (t <= 0f || t >= 1f) return t;
//REVIEW98                     const float p = 0.3f;
//REVIEW98                     return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4) * 2 * Math.PI / p) + 1);
//REVIEW98                 default: return -t * (t - 2f);
//REVIEW98             }
//REVIEW98         }
    }

    /// <summary>A tween of one value: reads the start, applies start..end by the eased fraction.</summary>
    public class Tweener : Tween
    {
        readonly Func<Tweener, Action<float>> setup;
        Action<float> apply;

//REVIEW118         internal Tweener(UnityEngine.Object target, float duration, Func<Tweener, Action<float>> setup)
//REVIEW118         {
//REVIEW118             this.target = target;
//REVIEW118             this.duration = duration;
//REVIEW118             this.setup = setup;
//REVIEW118         }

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

//REVIEW146         public Sequence Insert(float atPosition, Tween t)
//REVIEW146         {
//REVIEW146             if (t == null) return this;
//REVIEW146             TweenManager.Remove(t);
//REVIEW146             t.parent = this;
//REVIEW146             items.Add(new KeyValuePair<float, Tween>(atPosition, t));
//REVIEW146             lastStart = atPosition;
//REVIEW146             duration = Math.Max(duration, atPosition + t.Span);
//REVIEW146             return this;
//REVIEW146         }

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
