// Stand-in for DOTween (DG.Tweening): the DOTween and DOVirtual entry points, the settings and
// control extensions (SetEase, SetLoops, OnComplete, Kill, ...) and the shortcuts on engine types
// (DOScale, DORotate, DOMove..., DOPunchScale, DOShakeRotation, DOValue, DOFade, DOKill).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var s = new DG.Tweening.Sequence();
            TweenRunner.Add(s);
            return s;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, null);
        }


        /// <summary>True if a live tween has this target (or id); with the flag, only a playing one.</summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            return TweenRunner.All.Any(t => t.active && !t.isNested && Matches(t, targetOrId) && (!alsoCheckIfIsPlaying || t.isPlaying));
        }

        /// <summary>Kills the tweens with this target (or id); returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var found = TweenRunner.All.Where(t => t.active && Matches(t, targetOrId)).ToList();
            foreach (var t in found) t.DoKill(complete);
            return found.Count;
        }


        static bool Matches(Tween t, object targetOrId)
        {
            return Equals(t.target, targetOrId) || (t.id != null && Equals(t.id, targetOrId));
        }

        internal static Tweener Make(DOGetter<float> getter, DOSetter<float> setter, float end, float duration, object target)
        {
            var t = new ValueTweener<float>(getter, setter, end, duration, (a, b, e) => a + (b - a) * e, (a, b) => a + b, (a, b) => a - b);
            t.target = target;
            TweenRunner.Add(t);
            return t;
        }

        internal static Tweener Make(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration, object target)
        {
            var t = new ValueTweener<Vector3>(getter, setter, end, duration, Vector3.LerpUnclamped, (a, b) => a + b, (a, b) => a - b);
            t.target = target;
            TweenRunner.Add(t);
            return t;
        }

        internal static Tweener MakeOffset(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Func<float, Vector3> offsetAt, object target)
        {
            var t = new OffsetTweener(getter, setter, duration, offsetAt);
            t.target = target;
            TweenRunner.Add(t);
            return t;
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls back with a float going from one value to another over the duration.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            // The ease is fixed to Linear here, whereas DOTween's Float keeps the default ease; a
            // later SetEase on the returned tween still overrides it.
            return DOTween.Make(() => value, v => { value = v; onVirtualUpdate(v); }, to, duration, null).SetEase(Ease.Linear);
        }

        /// <summary>Calls back once after the delay (unscaled time by default).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence();
            s.delay = delay;
            s.ignoreTimeScale = ignoreTimeScale;
            s.AddCallback(0f, callback);
            return s;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>Plays from the given end value back to the current one.</summary>
        public static T From<T>(this T t) where T : Tweener { t.SetFrom(false); return t; }
        public static T From<T>(this T t, bool isRelative) where T : Tweener { t.SetFrom(isRelative); return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.LastAppendedAt = s.TimeLineEnd;
            s.AddTween(s.TimeLineEnd, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t) { s.AddTween(s.LastAppendedAt, t); return s; }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.AddTween(atPosition, t); return s; }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.AddCallback(s.TimeLineEnd, callback); return s; }


    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t.active) t.isPlaying = true; return t; }
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.DoKill(complete); }
        public static bool IsComplete(this Tween t) { return t != null && t.completed; }
        /// <summary>
        /// includeDelay is ignored in this stub; in DOTween passing false rewinds to the point
        /// after the delay rather than before it.
        /// </summary>
        public static void Rewind(this Tween t, bool includeDelay = true) { if (t != null && t.active) t.DoRewind(); }
    }

    public static class ShortcutExtensions
    {
        static readonly Random random = new Random();

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(() => target.localScale, v => target.localScale = v, endValue, duration, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.position, v => target.position = Snap(v, snapping), endValue, duration, target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.position.y, v => { var p = target.position; p.y = snapping ? (float)Math.Round(v) : v; target.position = p; }, endValue, duration, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration, target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.localPosition.x, v => { var p = target.localPosition; p.x = snapping ? (float)Math.Round(v) : v; target.localPosition = p; }, endValue, duration, target);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.localPosition.z, v => { var p = target.localPosition; p.z = snapping ? (float)Math.Round(v) : v; target.localPosition = p; }, endValue, duration, target);
        }

        /// <summary>Rotates to the given euler angles (the short way round for each axis in Fast mode).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new RotationTweener(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, mode == RotateMode.Fast);
            t.target = target;
            TweenRunner.Add(t);
            return t;
        }

        /// <summary>Punches the scale towards the given amount and springs back to the start.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            float waves = Math.Max(1, vibrato);
            return DOTween.MakeOffset(() => target.localScale, v => target.localScale = v, duration,
                t => punch * ((float)Math.Sin(t * Math.PI * waves) * (1f - t * Mathf.Clamp01(elasticity))), target);
        }

        /// <summary>Shakes the rotation by up to the given strength and returns to the start.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            float waves = Math.Max(1, vibrato);
            // Only the phase is random here, so the shake always swings along the strength vector;
            // DOTween's shake picks a new random direction for each vibration, spread by
            // randomness.
            float phase = (float)(random.NextDouble() * randomness / 90.0 * Math.PI);
            return DOTween.MakeOffset(() => target.localEulerAngles, v => target.localEulerAngles = v, duration,
                t => strength * ((float)Math.Sin(t * Math.PI * 2 * waves + phase) * (fadeOut ? 1f - t : 1f)), target);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.value, v => target.value = snapping ? (float)Math.Round(v) : v, endValue, duration, target);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return DOTween.Make(() => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration, target);
        }


        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }
    }

    internal sealed class RotationTweener : Tweener
    {
        readonly DOGetter<Vector3> getter;
        readonly DOSetter<Vector3> setter;
        readonly bool shortest;
        Vector3 startValue, endValue;
        bool fromSet;

        internal RotationTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration, bool shortest)
        {
            this.getter = getter;
            this.setter = setter;
            endValue = end;
            this.duration = duration;
            this.shortest = shortest;
        }

        internal override void SetFrom(bool relative)
        {
            Vector3 current = getter();
            startValue = relative ? current + endValue : endValue;
            endValue = current;
            fromSet = true;
            setter(startValue);
        }

        internal override void Startup()
        {
            if (fromSet) return;
            startValue = getter();
            if (isRelative) endValue = startValue + endValue;
            else if (shortest)
                endValue = new Vector3(startValue.x + Mathf.DeltaAngle(startValue.x, endValue.x),
                                       startValue.y + Mathf.DeltaAngle(startValue.y, endValue.y),
                                       startValue.z + Mathf.DeltaAngle(startValue.z, endValue.z));
        }

        internal override void Apply(float eased, int incrementalLoop)
        {
            setter(Vector3.LerpUnclamped(startValue, endValue, eased));
        }
    }
}
