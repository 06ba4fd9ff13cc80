// Stand-in for DOTween's shortcut, settings and control extension methods (DOTween is not on
// this machine). Only the ones the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Make(UnityEngine.Object target, float duration, Func<Tweener, Action<float>> setup)
        {
            return TweenManager.Add(new Tweener(target, duration, setup));
        }

        static float Lerp(float a, float b, float e) { return a + (b - a) * e; }

        static Tweener Float(UnityEngine.Object target, Func<float> get, Action<float> set, float endValue, float duration)
        {
            return Make(target, duration, tw =>
            {
                float from = get();
                float to = tw.isRelative ? from + endValue : endValue;
                return e => set(Lerp(from, to, e));
            });
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return Make(t, duration, tw =>
            {
                Vector3 from = t.position;
                Vector3 to = tw.isRelative ? from + endValue : endValue;
                return e => t.position = from + (to - from) * e;
            });
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
        {
            return Float(t, () => t.position.x, v => { Vector3 p = t.position; p.x = v; t.position = p; }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return Float(t, () => t.position.y, v => { Vector3 p = t.position; p.y = v; t.position = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return Float(t, () => t.localPosition.y, v => { Vector3 p = t.localPosition; p.y = v; t.localPosition = p; }, endValue, duration);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            return Make(t, duration, tw =>
            {
                Quaternion from = t.rotation;
                Quaternion to = tw.isRelative ? from * Quaternion.Euler(endValue) : Quaternion.Euler(endValue);
                return e => t.rotation = Quaternion.Slerp(from, to, e);
            });
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return Make(t, duration, tw =>
            {
                Vector3 from = t.localScale;
                Vector3 to = tw.isRelative ? from + Vector3.one * endValue : Vector3.one * endValue;
                return e => t.localScale = from + (to - from) * e;
            });
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return Float(t, () => t.localScale.y, v => { Vector3 s = t.localScale; s.y = v; t.localScale = s; }, endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration)
        {
            return Make(t, duration, tw =>
            {
                Vector2 from = t.sizeDelta;
                Vector2 to = tw.isRelative ? from + endValue : endValue;
                return e => t.sizeDelta = new Vector2(Lerp(from.x, to.x, e), Lerp(from.y, to.y, e));
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Float(target, () => target.fillAmount, v => target.fillAmount = Mathf.Clamp01(v), endValue, duration);
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return Make(target, duration, tw =>
            {
                Color from = target.color;
                return e => target.color = new Color(Lerp(from.r, endValue.r, e), Lerp(from.g, endValue.g, e),
                    Lerp(from.b, endValue.b, e), Lerp(from.a, endValue.a, e));
            });
        }

        /// <summary>Jolts the camera about its start position, `vibrato` times a second, fading
        /// out over the duration, and puts it back at the end.</summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness)
        {
            Transform t = target.transform;
            return Make(target, duration, tw =>
            {
                Vector3 from = t.localPosition;
                int steps = Math.Max(1, (int)(duration * vibrato));
                var offsets = new Vector3[steps];
                for (int i = 0; i < steps; i++)
                {
                    // This stub ignores randomness, so every jolt points in a fully random
                    // direction; in DOTween, randomness limits how far each jolt's direction may
                    // turn, and 0 shakes along a single direction.
                    Vector3 dir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                    offsets[i] = dir.normalized * strength * (1f - (float)i / steps);
                }
                return e => t.localPosition = e >= 1f ? from : from + offsets[Math.Min(steps - 1, (int)(e * steps))];
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (t != null && !t.started) t.isRelative = isRelative;
            return t;
        }

        /// <summary>`loops` passes; -1 plays forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null) return t;
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.started) t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStepComplete = action;
            return t;
        }
    }

    /// <summary>Control methods; each accepts a null tween (one never made) and does nothing.</summary>
    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is; with `complete` it first jumps to its end.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) return;
            if (t.parent != null) return;
            t.KillTween(complete);
        }

        /// <summary>Sends the tween back to its start, so its target has the start values again, and pauses it.</summary>
        public static void Rewind(this Tween t)
        {
            if (t == null || !t.active) return;
            if (t.started) t.GotoTime(0f, false);
            t.paused = true;
        }

        /// <summary>True while the tween is alive and not finished (its delay counts as playing).</summary>
        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && !t.complete && !t.paused && !t.TargetGone;
        }

        /// <summary>Length of one pass, or of all passes with `includeLoops` (infinite when looping forever).</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0f;
            if (!includeLoops) return t.duration;
            return t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops;
        }
    }
}
