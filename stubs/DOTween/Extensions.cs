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

//REVIEW27         public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
//REVIEW27         {
//REVIEW27             return Make(t, duration, tw =>
//REVIEW27             {
//REVIEW27                 Vector3 from = t.position;
//REVIEW27                 Vector3 to = tw.isRelative ? from + endValue : endValue;
//REVIEW27                 return e => t.position = from + (to - from) * e;
//REVIEW27             });
//REVIEW27         }

//REVIEW37         public static Tweener DOMoveX(this Transform t, float endValue, float duration)
//REVIEW37         {
//REVIEW37             return Float(t, () => t.position.x, v => { Vector3 p = t.position; p.x = v; t.position = p; }, endValue, duration);
//REVIEW37         }

//REVIEW42         public static Tweener DOMoveY(this Transform t, float endValue, float duration)
//REVIEW42         {
//REVIEW42             return Float(t, () => t.position.y, v => { Vector3 p = t.position; p.y = v; t.position = p; }, endValue, duration);
//REVIEW42         }

//REVIEW47         public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
//REVIEW47         {
//REVIEW47             return Float(t, () => t.localPosition.y, v => { Vector3 p = t.localPosition; p.y = v; t.localPosition = p; }, endValue, duration);
//REVIEW47         }

//REVIEW52         public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
//REVIEW52         {
//REVIEW52             return Make(t, duration, tw =>
//REVIEW52             {
//REVIEW52                 Quaternion from = t.rotation;
//REVIEW52                 Quaternion to = tw.isRelative ? from * Quaternion.Euler(endValue) : Quaternion.Euler(endValue);
//REVIEW52                 return e => t.rotation = Quaternion.Slerp(from, to, e);
//REVIEW52             });
//REVIEW52         }

//REVIEW62         public static Tweener DOScale(this Transform t, float endValue, float duration)
//REVIEW62         {
//REVIEW62             return Make(t, duration, tw =>
//REVIEW62             {
//REVIEW62                 Vector3 from = t.localScale;
//REVIEW62                 Vector3 to = tw.isRelative ? from + Vector3.one * endValue : Vector3.one * endValue;
//REVIEW62                 return e => t.localScale = from + (to - from) * e;
//REVIEW62             });
//REVIEW62         }

//REVIEW72         public static Tweener DOScaleY(this Transform t, float endValue, float duration)
//REVIEW72         {
//REVIEW72             return Float(t, () => t.localScale.y, v => { Vector3 s = t.localScale; s.y = v; t.localScale = s; }, endValue, duration);
//REVIEW72         }

//REVIEW77         public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration)
//REVIEW77         {
//REVIEW77             return Make(t, duration, tw =>
//REVIEW77             {
//REVIEW77                 Vector2 from = t.sizeDelta;
//REVIEW77                 Vector2 to = tw.isRelative ? from + endValue : endValue;
//REVIEW77                 return e => t.sizeDelta = new Vector2(Lerp(from.x, to.x, e), Lerp(from.y, to.y, e));
//REVIEW77             });
//REVIEW77         }

//REVIEW87         public static Tweener DOFade(this Image target, float endValue, float duration)
//REVIEW87         {
//REVIEW87             return Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
//REVIEW87         }

//REVIEW92         public static Tweener DOFade(this Text target, float endValue, float duration)
//REVIEW92         {
//REVIEW92             return Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
//REVIEW92         }

//REVIEW97         public static Tweener DOFillAmount(this Image target, float endValue, float duration)
//REVIEW97         {
//REVIEW97             return Float(target, () => target.fillAmount, v => target.fillAmount = Mathf.Clamp01(v), endValue, duration);
//REVIEW97         }

//REVIEW102         public static Tweener DOColor(this Text target, Color endValue, float duration)
//REVIEW102         {
//REVIEW102             return Make(target, duration, tw =>
//REVIEW102             {
//REVIEW102                 Color from = target.color;
//REVIEW102                 return e => target.color = new Color(Lerp(from.r, endValue.r, e), Lerp(from.g, endValue.g, e),
//REVIEW102                     Lerp(from.b, endValue.b, e), Lerp(from.a, endValue.a, e));
//REVIEW102             });
//REVIEW102         }

        /// <summary>Jolts the camera about its start position, `vibrato` times a second, fading
        /// out over the duration, and puts it back at the end.</summary>
//REVIEW114         public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness)
//REVIEW114         {
//REVIEW114             Transform t = target.transform;
//REVIEW114             return Make(target, duration, tw =>
//REVIEW114             {
//REVIEW114                 Vector3 from = t.localPosition;
//REVIEW114                 int steps = Math.Max(1, (int)(duration * vibrato));
//REVIEW114                 var offsets = new Vector3[steps];
//REVIEW114                 for (int i = 0; i < steps; i++)
//REVIEW114                 {
//REVIEW114                     Vector3 dir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
//REVIEW114                     offsets[i] = dir.normalized * strength * (1f - (float)i / steps);
//REVIEW114                 }
//REVIEW114                 return e => t.localPosition = e >= 1f ? from : from + offsets[Math.Min(steps - 1, (int)(e * steps))];
//REVIEW114             });
//REVIEW114         }
    }

    public static class TweenSettingsExtensions
    {
//REVIEW134         public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
//REVIEW134         {
//REVIEW134             if (t != null && !t.started) t.isRelative = isRelative;
//REVIEW134             return t;
//REVIEW134         }

        /// <summary>`loops` passes; -1 plays forever.</summary>
//REVIEW141         public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
//REVIEW141         {
//REVIEW141             if (t == null) return t;
//REVIEW141             t.loops = loops == 0 ? 1 : loops;
//REVIEW141             t.loopType = loopType;
//REVIEW141             return t;
//REVIEW141         }

//REVIEW149         public static T SetEase<T>(this T t, Ease ease) where T : Tween
//REVIEW149         {
//REVIEW149             if (t != null) t.ease = ease;
//REVIEW149             return t;
//REVIEW149         }

//REVIEW155         public static T SetDelay<T>(this T t, float delay) where T : Tween
//REVIEW155         {
//REVIEW155             if (t != null && !t.started) t.delay = delay;
//REVIEW155             return t;
//REVIEW155         }

//REVIEW161         public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
//REVIEW161         {
//REVIEW161             if (t != null) t.onComplete = action;
//REVIEW161             return t;
//REVIEW161         }

//REVIEW167         public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
//REVIEW167         {
//REVIEW167             if (t != null) t.onStepComplete = action;
//REVIEW167             return t;
//REVIEW167         }
    }

    /// <summary>Control methods; each accepts a null tween (one never made) and does nothing.</summary>
    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is; with `complete` it first jumps to its end.</summary>
//REVIEW178         public static void Kill(this Tween t, bool complete = false)
//REVIEW178         {
//REVIEW178             if (t == null) return;
//REVIEW178             if (t.parent != null) return;
//REVIEW178             t.KillTween(complete);
//REVIEW178         }

        /// <summary>True while the tween is alive and not finished (its delay counts as playing).</summary>
//REVIEW186         public static bool IsPlaying(this Tween t)
//REVIEW186         {
//REVIEW186             return t != null && t.active && !t.complete && !t.TargetGone;
//REVIEW186         }

        /// <summary>Length of one pass, or of all passes with `includeLoops` (infinite when looping forever).</summary>
//REVIEW192         public static float Duration(this Tween t, bool includeLoops = true)
//REVIEW192         {
//REVIEW192             if (t == null) return 0f;
//REVIEW192             if (!includeLoops) return t.duration;
//REVIEW192             return t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops;
//REVIEW192         }
    }
}
