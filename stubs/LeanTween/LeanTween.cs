// Stand-in for LeanTween (global LeanTween, LTDescr, LeanTweenType, TweenAction, LTSpline): tweens
// kept in a fixed pool and run on the engine stand-in's frames from a hidden runner object; each
// sets its value over its time (with delay, ease or curve, ping-pong and repeats) and then calls
// its OnComplete, so code waiting on a tween goes on.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
    easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
    easeInCirc, easeOutCirc, easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce,
    easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic,
    easeSpring, easeShake, punch, once, clamp, pingPong, animationCurve, easeOutElasticLegacy, undefined
}

public enum TweenAction
{
    MOVE_X, MOVE_Y, MOVE_Z, MOVE_LOCAL_X, MOVE_LOCAL_Y, MOVE_LOCAL_Z, MOVE_CURVED, MOVE_SPLINE, MOVE_TO_TRANSFORM,
    SCALE_X, SCALE_Y, SCALE_Z, ROTATE_X, ROTATE_Y, ROTATE_Z, ALPHA, CANVAS_ALPHA, CALLBACK, MOVE, MOVE_LOCAL,
    ROTATE, ROTATE_LOCAL, SCALE, VALUE3, VALUE2, COLOR
}

/// <summary>A Catmull-Rom path through the points; the first and last points only shape the ends.</summary>
public class LTSpline
{
    public Vector3[] pts;

    public LTSpline(params Vector3[] pts)
    {
        if (pts == null || pts.Length < 4) throw new ArgumentException("LTSpline needs at least 4 points.");
        this.pts = pts;
    }

    public Vector3 place(float ratio)
    {
        // The ratio is split evenly over the segments, so each segment takes the same time
        // whatever its length; LeanTween's own LTSpline by default spaces the motion by arc length
        // for an even speed.
        int segments = pts.Length - 3;
        float f = Mathf.Clamp01(ratio) * segments;
        int i = Math.Min((int)Math.Floor(f), segments - 1);
        float u = f - i;
        Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
        return 0.5f * (2f * b + (-a + c) * u + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + 3f * b - 3f * c + d) * (u * u * u));
    }
}

/// <summary>One tween (a slot of the pool); the set* calls chain.</summary>
public class LTDescr
{
    public bool toggle;
    public int id;
    public Transform trans;
    public RectTransform rectTransform;
    public TweenAction type;
    public float time;
    public float passed;
    public float delay;
    public int loopCount;
    public LeanTweenType loopType = LeanTweenType.once;
    public LeanTweenType tweenType = LeanTweenType.linear;
    public AnimationCurve animationCurve;
    public bool onCompleteOnRepeat;
    public Vector3 from, to;
    public Color fromColor, toColor;
    public Action onComplete;

    internal Action<float> onUpdateFloat;
    internal Action<Vector2> onUpdateVector2;
    internal Action<Color> onUpdateColor;
    internal CanvasGroup canvasGroup;
    internal Transform toTransform;
    internal LTSpline spline;
    internal Vector3[] bezier;
    internal bool hasInitialized;
    internal bool fromSet;
    internal bool paused;
    internal int direction = 1;

    /// <summary>Stops this tween where it is (no OnComplete).</summary>
    public void reset()
    {
        if (toggle) LeanTween.Stop(this);
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        tweenType = easeType == LeanTweenType.notUsed || easeType == LeanTweenType.undefined ? LeanTweenType.linear : easeType;
        animationCurve = null;
        return this;
    }

    public LTDescr setEase(AnimationCurve easeCurve)
    {
        animationCurve = easeCurve;
        tweenType = LeanTweenType.animationCurve;
        return this;
    }

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnCompleteOnRepeat(bool isOn) { onCompleteOnRepeat = isOn; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Color> onUpdate) { onUpdateColor = onUpdate; return this; }

    /// <summary>Starts from the given value instead of the current one.</summary>
    public LTDescr setFrom(Vector3 from)
    {
        this.from = from;
        fromSet = true;
        if (trans != null) { hasInitialized = true; Apply(0f); }
        return this;
    }

    /// <summary>Goes to the end and back, forever.</summary>
    public LTDescr setLoopPingPong() { return setLoopPingPong(-1); }

    /// <summary>Goes to the end and back the given number of times (0 or less: forever).</summary>
    public LTDescr setLoopPingPong(int loops)
    {
        loopType = LeanTweenType.pingPong;
        loopCount = loops > 0 ? loops * 2 - 1 : -1;
        return this;
    }

    public LTDescr setLoopType(LeanTweenType loopType)
    {
        this.loopType = loopType;
        return this;
    }

    /// <summary>Plays the given number of times in all (less than 0: forever).</summary>
    public LTDescr setRepeat(int repeat)
    {
        loopCount = repeat < 0 ? -1 : Math.Max(0, repeat - 1);
        if (loopType == LeanTweenType.once && loopCount != 0) loopType = LeanTweenType.clamp;
        return this;
    }

    internal void Initialize()
    {
        hasInitialized = true;
        if (fromSet) return;
        switch (type)
        {
            case TweenAction.MOVE: case TweenAction.MOVE_TO_TRANSFORM: from = trans.position; break;
            case TweenAction.MOVE_X: from = new Vector3(trans.position.x, 0f, 0f); break;
            case TweenAction.MOVE_Y: from = new Vector3(trans.position.y, 0f, 0f); break;
            case TweenAction.MOVE_Z: from = new Vector3(trans.position.z, 0f, 0f); break;
            case TweenAction.MOVE_LOCAL: from = trans.localPosition; break;
            case TweenAction.MOVE_LOCAL_X: from = new Vector3(trans.localPosition.x, 0f, 0f); break;
            case TweenAction.MOVE_LOCAL_Y: from = new Vector3(trans.localPosition.y, 0f, 0f); break;
            case TweenAction.MOVE_LOCAL_Z: from = new Vector3(trans.localPosition.z, 0f, 0f); break;
            case TweenAction.ROTATE: from = trans.eulerAngles; to = Closest(from, to); break;
            case TweenAction.ROTATE_LOCAL: from = trans.localEulerAngles; to = Closest(from, to); break;
            case TweenAction.ROTATE_X: from = new Vector3(trans.eulerAngles.x, 0f, 0f); to = Closest(from, to); break;
            case TweenAction.ROTATE_Y: from = new Vector3(trans.eulerAngles.y, 0f, 0f); to = Closest(from, to); break;
            case TweenAction.ROTATE_Z: from = new Vector3(trans.eulerAngles.z, 0f, 0f); to = Closest(from, to); break;
            case TweenAction.SCALE: from = trans.localScale; break;
            case TweenAction.SCALE_X: from = new Vector3(trans.localScale.x, 0f, 0f); break;
            case TweenAction.SCALE_Y: from = new Vector3(trans.localScale.y, 0f, 0f); break;
            case TweenAction.SCALE_Z: from = new Vector3(trans.localScale.z, 0f, 0f); break;
            case TweenAction.CANVAS_ALPHA: from = new Vector3(canvasGroup.alpha, 0f, 0f); break;
            case TweenAction.ALPHA:
                var g = trans.GetComponent<Graphic>();
                from = new Vector3(g != null ? g.color.a : 1f, 0f, 0f);
                break;
        }
    }

    static Vector3 Closest(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x + Mathf.DeltaAngle(a.x, b.x), a.y + Mathf.DeltaAngle(a.y, b.y), a.z + Mathf.DeltaAngle(a.z, b.z));
    }

    internal void Apply(float ratio)
    {
        float e = LeanTween.Ease(this, ratio);
        Vector3 v = Vector3.LerpUnclamped(from, to, e);
        float x = v.x;
        Vector3 p;
        switch (type)
        {
            case TweenAction.MOVE: trans.position = v; break;
            case TweenAction.MOVE_TO_TRANSFORM:
                if (toTransform != null) to = toTransform.position;
                trans.position = Vector3.LerpUnclamped(from, to, e); break;
            case TweenAction.MOVE_X: p = trans.position; p.x = x; trans.position = p; break;
            case TweenAction.MOVE_Y: p = trans.position; p.y = x; trans.position = p; break;
            case TweenAction.MOVE_Z: p = trans.position; p.z = x; trans.position = p; break;
            case TweenAction.MOVE_LOCAL: trans.localPosition = v; break;
            case TweenAction.MOVE_LOCAL_X: p = trans.localPosition; p.x = x; trans.localPosition = p; break;
            case TweenAction.MOVE_LOCAL_Y: p = trans.localPosition; p.y = x; trans.localPosition = p; break;
            case TweenAction.MOVE_LOCAL_Z: p = trans.localPosition; p.z = x; trans.localPosition = p; break;
            case TweenAction.MOVE_SPLINE: trans.position = spline.place(e); break;
            case TweenAction.MOVE_CURVED: trans.position = BezierAt(e); break;
            case TweenAction.ROTATE: trans.eulerAngles = v; break;
            case TweenAction.ROTATE_LOCAL: trans.localEulerAngles = v; break;
            case TweenAction.ROTATE_X: p = trans.eulerAngles; p.x = x; trans.eulerAngles = p; break;
            case TweenAction.ROTATE_Y: p = trans.eulerAngles; p.y = x; trans.eulerAngles = p; break;
            case TweenAction.ROTATE_Z: p = trans.eulerAngles; p.z = x; trans.eulerAngles = p; break;
            case TweenAction.SCALE: trans.localScale = v; break;
            case TweenAction.SCALE_X: p = trans.localScale; p.x = x; trans.localScale = p; break;
            case TweenAction.SCALE_Y: p = trans.localScale; p.y = x; trans.localScale = p; break;
            case TweenAction.SCALE_Z: p = trans.localScale; p.z = x; trans.localScale = p; break;
            case TweenAction.CANVAS_ALPHA: if (canvasGroup != null) canvasGroup.alpha = x; break;
            case TweenAction.ALPHA:
                foreach (var g in trans.GetComponents<Graphic>()) { var c = g.color; c.a = x; g.color = c; }
                break;
            case TweenAction.VALUE3:
                if (onUpdateFloat != null) onUpdateFloat(x);
                break;
            case TweenAction.VALUE2:
                if (onUpdateVector2 != null) onUpdateVector2(new Vector2(v.x, v.y));
                break;
            case TweenAction.COLOR:
                var col = Color.LerpUnclamped(fromColor, toColor, e);
                if (onUpdateColor != null) onUpdateColor(col);
                break;
        }
        if (type != TweenAction.VALUE3 && onUpdateFloat != null) onUpdateFloat(e);
    }

    // A path of cubic Bézier curves given as groups of four points (start, control, control, end).
    Vector3 BezierAt(float ratio)
    {
        int curves = bezier.Length / 4;
        float f = Mathf.Clamp01(ratio) * curves;
        int i = Math.Min((int)Math.Floor(f), curves - 1);
        float u = f - i, w = 1f - u;
        // Each group is read as start, start control, end control, end; LeanTween's LTBezierPath
        // takes the middle two the other way round (start, end control, start control, end), so a
        // path built for the library bends differently here.
        Vector3 a = bezier[i * 4], b = bezier[i * 4 + 1], c = bezier[i * 4 + 2], d = bezier[i * 4 + 3];
        return w * w * w * a + 3f * w * w * u * b + 3f * w * u * u * c + u * u * u * d;
    }
}

public class LeanTween : MonoBehaviour
{
    public static int maxSimulataneousTweens = 400;
    public static int maxSearch = -1;
    public static int tweensRunning { get { int n = 0; if (tweens != null) for (int i = 0; i <= maxSearch; i++) if (tweens[i].toggle) n++; return n; } }

    private static LTDescr[] tweens;
    static int nextId = 1;
    static LeanTween runner;

    /// <summary>Sets the pool size (only growing it).</summary>
    public static void init(int maxSimultaneousTweens)
    {
        // A later call with a larger size grows the pool and keeps its running tweens, whereas
        // LeanTween itself only sizes its pool on the first init.
        if (tweens != null && tweens.Length >= maxSimultaneousTweens) return;
        var old = tweens;
        tweens = new LTDescr[maxSimultaneousTweens];
        for (int i = 0; i < tweens.Length; i++) tweens[i] = old != null && i < old.Length ? old[i] : new LTDescr();
        maxSimulataneousTweens = maxSimultaneousTweens;
    }

    static LTDescr Start(GameObject go, TweenAction type, float time)
    {
        if (tweens == null) init(maxSimulataneousTweens);
        if (runner == null)
        {
            var holder = new GameObject("~LeanTween");
            holder.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(holder);
            runner = holder.AddComponent<LeanTween>();
        }
        int slot = -1;
        for (int i = 0; i < tweens.Length; i++) if (!tweens[i].toggle) { slot = i; break; }
        // A full pool throws here, where LeanTween logs an error rather than throwing an
        // exception.
        if (slot < 0) throw new InvalidOperationException("LeanTween: more than " + tweens.Length + " tweens at once; raise it with LeanTween.init.");
        // a fresh descriptor per tween, so a reference kept to a finished one cannot touch a later tween
        var d = new LTDescr();
        tweens[slot] = d;
        d.toggle = true;
        d.id = nextId++;
        d.type = type;
        d.time = time;
        d.trans = go != null ? go.transform : null;
        d.rectTransform = d.trans as RectTransform;
        if (slot > maxSearch) maxSearch = slot;
        return d;
    }

    static LTDescr Start(GameObject go, TweenAction type, Vector3 to, float time)
    {
        var d = Start(go, type, time);
        d.to = to;
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return Start(gameObject, TweenAction.MOVE, to, time); }
    public static LTDescr move(GameObject gameObject, Transform to, float time) { var d = Start(gameObject, TweenAction.MOVE_TO_TRANSFORM, to.position, time); d.toTransform = to; return d; }
    public static LTDescr move(GameObject gameObject, LTSpline to, float time) { var d = Start(gameObject, TweenAction.MOVE_SPLINE, time); d.spline = to; return d; }
    public static LTDescr move(GameObject gameObject, Vector3[] to, float time)
    {
        if (to == null || to.Length < 4 || to.Length % 4 != 0) throw new ArgumentException("LeanTween.move: a Bézier path needs groups of 4 points.");
        var d = Start(gameObject, TweenAction.MOVE_CURVED, time);
        d.bezier = to;
        return d;
    }
    public static LTDescr moveX(GameObject gameObject, float to, float time) { return Start(gameObject, TweenAction.MOVE_X, new Vector3(to, 0f, 0f), time); }
    public static LTDescr moveY(GameObject gameObject, float to, float time) { return Start(gameObject, TweenAction.MOVE_Y, new Vector3(to, 0f, 0f), time); }
    public static LTDescr moveZ(GameObject gameObject, float to, float time) { return Start(gameObject, TweenAction.MOVE_Z, new Vector3(to, 0f, 0f), time); }
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) { return Start(gameObject, TweenAction.MOVE_LOCAL, to, time); }
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) { return Start(gameObject, TweenAction.MOVE_LOCAL_X, new Vector3(to, 0f, 0f), time); }
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return Start(gameObject, TweenAction.MOVE_LOCAL_Y, new Vector3(to, 0f, 0f), time); }
    public static LTDescr moveLocalZ(GameObject gameObject, float to, float time) { return Start(gameObject, TweenAction.MOVE_LOCAL_Z, new Vector3(to, 0f, 0f), time); }
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) { return Start(gameObject, TweenAction.ROTATE, to, time); }
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time) { return Start(gameObject, TweenAction.ROTATE_LOCAL, to, time); }
    public static LTDescr rotateX(GameObject gameObject, float to, float time) { return Start(gameObject, TweenAction.ROTATE_X, new Vector3(to, 0f, 0f), time); }
    public static LTDescr rotateY(GameObject gameObject, float to, float time) { return Start(gameObject, TweenAction.ROTATE_Y, new Vector3(to, 0f, 0f), time); }
    public static LTDescr rotateZ(GameObject gameObject, float to, float time) { return Start(gameObject, TweenAction.ROTATE_Z, new Vector3(to, 0f, 0f), time); }
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return Start(gameObject, TweenAction.SCALE, to, time); }
    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) { return Start(rectTrans.gameObject, TweenAction.SCALE, to, time); }
    public static LTDescr scaleX(GameObject gameObject, float to, float time) { return Start(gameObject, TweenAction.SCALE_X, new Vector3(to, 0f, 0f), time); }
    public static LTDescr scaleY(GameObject gameObject, float to, float time) { return Start(gameObject, TweenAction.SCALE_Y, new Vector3(to, 0f, 0f), time); }
    public static LTDescr scaleZ(GameObject gameObject, float to, float time) { return Start(gameObject, TweenAction.SCALE_Z, new Vector3(to, 0f, 0f), time); }
    public static LTDescr alpha(RectTransform rectTrans, float to, float time) { return Start(rectTrans.gameObject, TweenAction.ALPHA, new Vector3(to, 0f, 0f), time); }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        var d = Start(canvasGroup.gameObject, TweenAction.CANVAS_ALPHA, new Vector3(to, 0f, 0f), time);
        d.canvasGroup = canvasGroup;
        return d;
    }

    /// <summary>A float from one value to another, read through setOnUpdate.</summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var d = Start(gameObject, TweenAction.VALUE3, new Vector3(to, 0f, 0f), time);
        d.from = new Vector3(from, 0f, 0f);
        d.fromSet = true;
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr value(GameObject gameObject, Action<Vector2> callOnUpdate, Vector2 from, Vector2 to, float time)
    {
        var d = Start(gameObject, TweenAction.VALUE2, new Vector3(to.x, to.y, 0f), time);
        d.from = new Vector3(from.x, from.y, 0f);
        d.fromSet = true;
        d.onUpdateVector2 = callOnUpdate;
        return d;
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        var d = Start(gameObject, TweenAction.COLOR, time);
        d.fromColor = from;
        d.toColor = to;
        d.fromSet = true;
        return d;
    }

    public static LTDescr delayedCall(float delayTime, Action callback) { return delayedCall(null, delayTime, callback); }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        var d = Start(gameObject, TweenAction.CALLBACK, delayTime);
        d.onComplete = callback;
        return d;
    }

    public static bool isTweening(GameObject gameObject)
    {
        if (tweens == null || gameObject == null) return false;
        var t = gameObject.transform;
        for (int i = 0; i <= maxSearch; i++) if (tweens[i].toggle && tweens[i].trans == t) return true;
        return false;
    }

    public static bool isTweening(int uniqueId) { return Find(uniqueId) != null; }

    public static void cancel(GameObject gameObject)
    {
        if (tweens == null || gameObject == null) return;
        var t = gameObject.transform;
        for (int i = 0; i <= maxSearch; i++) if (tweens[i].toggle && tweens[i].trans == t) Remove(tweens[i]);
    }

    public static void cancel(int uniqueId) { cancel(uniqueId, false); }

    public static void cancel(int uniqueId, bool callOnComplete)
    {
        var d = Find(uniqueId);
        if (d == null) return;
        var complete = d.onComplete;
        Remove(d);
        if (callOnComplete && complete != null) complete();
    }

    public static void cancelAll()
    {
        if (tweens == null) return;
        for (int i = 0; i <= maxSearch; i++) if (tweens[i].toggle) Remove(tweens[i]);
    }

    public static void pause(int uniqueId) { var d = Find(uniqueId); if (d != null) d.paused = true; }
    public static void resume(int uniqueId) { var d = Find(uniqueId); if (d != null) d.paused = false; }

    static LTDescr Find(int uniqueId)
    {
        if (tweens == null || uniqueId == 0) return null;
        for (int i = 0; i <= maxSearch; i++) if (tweens[i].toggle && tweens[i].id == uniqueId) return tweens[i];
        return null;
    }

    internal static void Stop(LTDescr d) { Remove(d); }

    static void Remove(LTDescr d)
    {
        d.toggle = false;
        d.onComplete = null;
        while (maxSearch >= 0 && !tweens[maxSearch].toggle) maxSearch--;
    }

    void Update()
    {
        if (tweens == null) return;
        float dt = Time.deltaTime;
        for (int i = 0; i <= maxSearch; i++)
        {
            var d = tweens[i];
            if (!d.toggle || d.paused) continue;
            // a tween on a destroyed object just stops
            if (d.type != TweenAction.CALLBACK && !ReferenceEquals(d.trans, null) && d.trans == null) { Remove(d); continue; }
            Step(d, dt);
        }
    }

    static void Step(LTDescr d, float dt)
    {
        int id = d.id;
        d.passed += dt;
        if (d.passed < d.delay) return;
        if (d.type == TweenAction.CALLBACK)
        {
            if (d.passed < d.delay + d.time) return;
            var cb = d.onComplete;
            Remove(d);
            if (cb != null) cb();
            return;
        }
        if (!d.hasInitialized) d.Initialize();
        float elapsed = d.passed - d.delay;
        bool legDone = elapsed >= d.time;
        float ratio = d.time > 0f ? Mathf.Clamp01(elapsed / d.time) : 1f;
        d.Apply(d.direction > 0 ? ratio : 1f - ratio);
        if (!d.toggle || d.id != id || !legDone) return;

        if (d.loopCount == 0)
        {
            var cb = d.onComplete;
            Remove(d);
            if (cb != null) cb();
            return;
        }
        if (d.loopCount > 0) d.loopCount--;
        if (d.loopType == LeanTweenType.pingPong) d.direction = -d.direction;
        d.passed = d.delay + (elapsed - d.time);
        if (d.onCompleteOnRepeat && d.onComplete != null) d.onComplete();
    }

    internal static float Ease(LTDescr d, float t)
    {
        if (d.tweenType == LeanTweenType.animationCurve && d.animationCurve != null) return d.animationCurve.Evaluate(t);
        const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
        const float c4 = (float)(2 * Math.PI / 3), c5 = (float)(2 * Math.PI / 4.5);
        if (t <= 0f) return 0f;
        // punch and shake come back to the start
        if (t >= 1f) return d.tweenType == LeanTweenType.punch || d.tweenType == LeanTweenType.easeShake ? 0f : 1f;
        switch (d.tweenType)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 2) / 2f;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - (float)Math.Pow(1f - t, 3);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
            case LeanTweenType.easeInQuart: return t * t * t * t;
            case LeanTweenType.easeOutQuart: return 1f - (float)Math.Pow(1f - t, 4);
            case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 4) / 2f;
            case LeanTweenType.easeInQuint: return t * t * t * t * t;
            case LeanTweenType.easeOutQuint: return 1f - (float)Math.Pow(1f - t, 5);
            case LeanTweenType.easeInOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 5) / 2f;
            case LeanTweenType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case LeanTweenType.easeInOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
            case LeanTweenType.easeInExpo: return (float)Math.Pow(2, 10 * t - 10);
            case LeanTweenType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
            case LeanTweenType.easeInOutExpo: return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
            case LeanTweenType.easeInCirc: return 1f - (float)Math.Sqrt(1 - t * t);
            case LeanTweenType.easeOutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
            case LeanTweenType.easeInOutCirc: return t < 0.5f ? (1f - (float)Math.Sqrt(1 - 4 * t * t)) / 2f : ((float)Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1f) / 2f;
            case LeanTweenType.easeInBounce: return 1f - Bounce(1f - t);
            case LeanTweenType.easeOutBounce: return Bounce(t);
            case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
            case LeanTweenType.easeInBack: return c3 * t * t * t - c1 * t * t;
            case LeanTweenType.easeOutBack: return 1f + c3 * (float)Math.Pow(t - 1, 3) + c1 * (float)Math.Pow(t - 1, 2);
            case LeanTweenType.easeInOutBack:
                return t < 0.5f
                    ? (float)(Math.Pow(2 * t, 2) * ((c2 + 1) * 2 * t - c2)) / 2f
                    : (float)(Math.Pow(2 * t - 2, 2) * ((c2 + 1) * (t * 2 - 2) + c2) + 2) / 2f;
            case LeanTweenType.easeInElastic: return -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * c4));
            case LeanTweenType.easeOutElastic:
            case LeanTweenType.easeOutElasticLegacy: return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * c4) + 1);
            case LeanTweenType.easeInOutElastic:
                return t < 0.5f
                    ? -(float)(Math.Pow(2, 20 * t - 10) * Math.Sin((20 * t - 11.125) * c5)) / 2f
                    : (float)(Math.Pow(2, -20 * t + 10) * Math.Sin((20 * t - 11.125) * c5)) / 2f + 1f;
            case LeanTweenType.easeSpring:
                return (float)((Math.Sin(t * Math.PI * (0.2f + 2.5f * t * t * t)) * Math.Pow(1f - t, 2.2f) + t) * (1f + (1.2f * (1f - t))));
            case LeanTweenType.punch: return (float)(Math.Sin(t * Math.PI * 4) * (1f - t));
            case LeanTweenType.easeShake: return (float)(Math.Sin(t * Math.PI * 6) * (1f - t));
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
