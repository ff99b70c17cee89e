// Stand-in for DOTween (DG.Tweening): the tween, tweener and sequence types, easing and the runner.
// Tweens run on the engine stand-in's frames from a hidden runner object, set their value over
// their duration (with delay, ease, loops, relative and From) and then call OnComplete, so code
// waiting on a tween goes on.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        /// <summary>
        /// Ease has no Flash, InFlash, OutFlash or InOutFlash members here, unlike DOTween, whose
        /// enum has them, so code that names them does not build against this stub.
        /// </summary>
        InBounce, OutBounce, InOutBounce
    }

    /// <summary>A running animation. Position runs over delay + duration × loops.</summary>
    public abstract class Tween
    {
        internal object target;
        internal object id;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative;
        internal bool ignoreTimeScale;
        internal bool isPlaying = true;
        internal bool started;
        internal bool active = true;
        internal bool isNested;
        internal float position;
        /// <summary>
        /// Only start and complete callbacks exist on these tweens, while DOTween tweens also carry
        /// update, step-complete, play, pause, rewind and kill callbacks.
        /// </summary>
        internal TweenCallback onStart;
        /// <summary>Called once when the tween completes (the game adds to it directly).</summary>
        public TweenCallback onComplete;

        public bool IsActive() => active;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal bool TargetIsDead
        {
            get
            {
                var o = target as UnityEngine.Object;
                return !ReferenceEquals(o, null) && o == null;
            }
        }

        /// <summary>Advances a root tween by one frame; completes and kills it at its end.</summary>
        internal void Advance(float dt, float unscaledDt)
        {
            if (!active || !isPlaying) return;
            if (TargetIsDead) { DoKill(false); return; }
            Goto(position + (ignoreTimeScale ? unscaledDt : dt), true);
        }

        /// <summary>Moves to the given position (delay included), applying the value and firing callbacks.</summary>
        internal void Goto(float to, bool fireCallbacks)
        {
            if (!active) return;
            float full = FullDuration;
            if (completed && to >= full) return;
            if (to > full) to = full;
            if (to < 0f) to = 0f;
            position = to;
            if (to < delay && !(to >= full)) return;

            if (!started)
            {
                started = true;
                Startup();
                if (fireCallbacks && onStart != null) onStart();
            }

            float inner = to - delay;
            int loop = duration > 0f ? (int)Math.Floor(inner / duration) : (loops < 0 ? 0 : loops);
            float t;
            bool done = !float.IsInfinity(full) && to >= full;
            if (done) { loop = loops - 1; t = 1f; }
            else if (duration > 0f) t = (inner - loop * duration) / duration;
            else t = 1f;

            bool backwards = loopType == LoopType.Yoyo && (loop % 2) == 1;
            float eased = Easing.Evaluate(ease, backwards ? 1f - t : t);
            Apply(eased, loopType == LoopType.Incremental ? loop : 0);

            if (done)
            {
                completed = true;
                isPlaying = false;
                if (fireCallbacks && onComplete != null) onComplete();
                // A finished root tween is always killed in this stub, while DOTween kills it only
                // when autoKill is on, which is its default, so a tween kept for replay is gone
                // here once it ends.
                if (!isNested) DoKill(false);
            }
        }

        internal virtual void Startup() { }
        internal abstract void Apply(float eased, int incrementalLoop);

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete && !float.IsInfinity(FullDuration)) Goto(FullDuration, true);
            if (!active) return;
            active = false;
            isPlaying = false;
            TweenRunner.Remove(this);
        }

        internal bool completed;

        internal void ResetForReplay()
        {
            position = 0f;
            completed = false;
            started = false;
        }

        internal void DoRewind()
        {
            if (started) { Apply(Easing.Evaluate(ease, 0f), 0); }
            position = 0f;
            completed = false;
            isPlaying = false;
        }
    }

    /// <summary>A tween of one value from its start to an end value.</summary>
    public abstract class Tweener : Tween
    {
        internal abstract void SetFrom(bool relative);
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly Func<T, T, T> subtract;
        T endValue, startValue, change;
        bool fromSet;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> subtract)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
            this.subtract = subtract;
        }

        internal override void SetFrom(bool relative)
        {
            // The target jumps to the given value now and tweens back to where it was.
            T current = getter();
            T from = relative ? add(current, endValue) : endValue;
            startValue = from;
            endValue = current;
            fromSet = true;
            setter(from);
        }

        internal override void Startup()
        {
            if (!fromSet)
            {
                startValue = getter();
                if (isRelative) endValue = add(startValue, endValue);
            }
            change = subtract(endValue, startValue);
        }

        internal override void Apply(float eased, int incrementalLoop)
        {
            T from = startValue;
            T to = endValue;
            for (int i = 0; i < incrementalLoop; i++) { from = add(from, change); to = add(to, change); }
            setter(lerp(from, to, eased));
        }
    }

    /// <summary>A tween that moves a value around its start and comes back to it (punch and shake).</summary>
    internal sealed class OffsetTweener : Tweener
    {
        readonly DOGetter<Vector3> getter;
        readonly DOSetter<Vector3> setter;
        readonly Func<float, Vector3> offsetAt;
        Vector3 startValue;

        internal OffsetTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Func<float, Vector3> offsetAt)
        {
            this.getter = getter;
            this.setter = setter;
            this.duration = duration;
            this.offsetAt = offsetAt;
            ease = Ease.Linear;
        }

        internal override void SetFrom(bool relative) { }
        internal override void Startup() { startValue = getter(); }
        internal override void Apply(float eased, int incrementalLoop)
        {
            setter(eased >= 1f ? startValue : startValue + offsetAt(eased));
        }
    }

    /// <summary>Tweens and callbacks placed on one time line.</summary>
    public sealed class Sequence : Tween
    {
        struct Item { public float at; public Tween tween; public TweenCallback callback; }
        readonly List<Item> items = new List<Item>();
        float lastAppendedAt;
        float lastPosition = -1f;

        internal Sequence() { ease = Ease.Linear; }

        internal void AddTween(float at, Tween t)
        {
            if (t == null) return;
            TweenRunner.Remove(t);
            t.isNested = true;
            t.isPlaying = false;
            items.Add(new Item { at = at, tween = t });
            float end = at + t.FullDuration;
            if (end > duration) duration = end;
        }

        internal void AddCallback(float at, TweenCallback cb)
        {
            items.Add(new Item { at = at, callback = cb });
            if (at > duration) duration = at;
        }

        internal float TimeLineEnd => duration;
        internal float LastAppendedAt { get => lastAppendedAt; set => lastAppendedAt = value; }

        internal override void Apply(float eased, int incrementalLoop)
        {
            float local = eased * duration;
            float prev = lastPosition;
            if (local < prev)
            {
                // played again from the start (a loop): the children start over too
                prev = -1f;
                foreach (var it in items) if (it.tween != null) it.tween.ResetForReplay();
            }
            lastPosition = local;
            foreach (var it in items.ToArray())
            {
                if (it.callback != null)
                {
                    if (it.at <= local && (prev < 0f || it.at > prev))
                        it.callback();
                    continue;
                }
                var t = it.tween;
                if (!t.active || t.TargetIsDead) continue;
                if (local < it.at && !t.started) continue;
                t.Goto(local - it.at, true);
            }
        }
    }

    internal static class Easing
    {
        public static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
            const float c4 = (float)(2 * Math.PI / 3), c5 = (float)(2 * Math.PI / 4.5);
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 2) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (float)Math.Pow(1f - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - (float)Math.Pow(1f - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 4) / 2f;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return 1f - (float)Math.Pow(1f - t, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 5) / 2f;
                case Ease.InExpo: return (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo: return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? (1f - (float)Math.Sqrt(1 - 4 * t * t)) / 2f : ((float)Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1f) / 2f;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1f + c3 * (float)Math.Pow(t - 1, 3) + c1 * (float)Math.Pow(t - 1, 2);
                case Ease.InOutBack:
                    return t < 0.5f
                        ? (float)(Math.Pow(2 * t, 2) * ((c2 + 1) * 2 * t - c2)) / 2f
                        : (float)(Math.Pow(2 * t - 2, 2) * ((c2 + 1) * (t * 2 - 2) + c2) + 2) / 2f;
                case Ease.InElastic: return -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * c4));
                case Ease.OutElastic: return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * c4) + 1);
                case Ease.InOutElastic:
                    return t < 0.5f
                        ? -(float)(Math.Pow(2, 20 * t - 10) * Math.Sin((20 * t - 11.125) * c5)) / 2f
                        : (float)(Math.Pow(2, -20 * t + 10) * Math.Sin((20 * t - 11.125) * c5)) / 2f + 1f;
                case Ease.InBounce: return 1f - Bounce(1f - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
                default: return t;
            }
        }

        static float Bounce(float x)
        {
            const float n1 = 7.5625f, d1 = 2.75f;
            if (x < 1f / d1) return n1 * x * x;
            if (x < 2f / d1) { x -= 1.5f / d1; return n1 * x * x + 0.75f; }
            if (x < 2.5f / d1) { x -= 2.25f / d1; return n1 * x * x + 0.9375f; }
            x -= 2.625f / d1; return n1 * x * x + 0.984375f;
        }
    }

    /// <summary>Runs the root tweens each frame from a hidden object.</summary>
    internal sealed class TweenRunner : MonoBehaviour
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner instance;

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            if (!tweens.Contains(t)) tweens.Add(t);
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static List<Tween> All => tweens;

        void Update()
        {
            float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
            foreach (var t in tweens.ToArray())
                if (t.active && !t.isNested) t.Advance(dt, udt);
        }
    }
}
