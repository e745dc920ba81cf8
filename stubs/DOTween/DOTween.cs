// Stand-in for DOTween (DG.Tweening): a small tween engine ticked by UnityEngine.EngineLoop after
// each frame's Update. A Tweener moves a value through a getter/setter (start taken when it starts,
// after its delay) with the standard eases, loops (Restart, Yoyo, Incremental; -1 is endless) and
// callbacks; a Sequence places tweens, intervals and callbacks on one timeline. A tween whose target
// object is destroyed is killed; EngineLoop.Reset clears them all.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// Both option structs are empty here, while DOTween's carry settings such as snapping.
    /// </summary>
    public struct FloatOptions { }
    public struct VectorOptions { }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public partial class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T1 startValue, endValue;
        internal bool startSet;
        internal Func<T1, T1, float, T1> lerp;
        internal Func<T1, T1, T1> fixEnd;

        internal override void Startup()
        {
            if (!startSet) startValue = getter();
            if (fixEnd != null) endValue = fixEnd(startValue, endValue);
            if (speedBased)
            {
                object s = startValue, e = endValue;
                // Only float and Vector3 distances are measured. For any other type the distance
                // equals the speed value, so the tween lasts one second, where DOTween measures
                // each type it supports.
                float distance = s is float a ? Math.Abs((float)e - a) : s is Vector3 v ? Vector3.Distance(v, (Vector3)e) : duration;
                duration = duration > 0 ? distance / duration : 0;
            }
        }

        // Incremental loops go on from where the last one ended: start + (end - start) * (t + loop).
        internal override void Apply(float t, int loop)
            => setter(lerp(startValue, endValue, loopType == LoopType.Incremental ? t + loop : t));

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1)
        {
            startValue = (T1)newStartValue;
            startSet = true;
            if (newDuration > 0) duration = newDuration;
            return this;
        }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
    }

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract partial class Tween
    {
        public TweenCallback onUpdate, onStepComplete, onComplete, onKill;
        internal object target;
        internal float delay, elapsedDelay, duration, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease easeType = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool autoKill = true, isIndependentUpdate, speedBased;
        internal bool active = true, playing = true, started, complete;
        internal Sequence sequenceParent;

        internal abstract void Startup();
        internal abstract void Apply(float t, int loop);

        internal void Tick(float deltaTime)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay) return;
                deltaTime = elapsedDelay - delay;
            }
            Goto(position + deltaTime);
        }

        // Moves to a time on the whole tween (all loops, delay excluded) and fires the callbacks.
        internal void Goto(float to)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            bool done = loops >= 0 && to >= duration * loops;
            position = done ? duration * loops : to;
            int loop = done ? loops - 1 : duration > 0 ? (int)(position / duration) : 0;
            float f = done || duration <= 0 ? 1 : position / duration - loop;
            Apply(Evaluate(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - f : f), loop);
            onUpdate?.Invoke();
            for (int now = done ? loops : loop; completedLoops < now && active; completedLoops++) onStepComplete?.Invoke();
            if (!done || complete || !active) return;
            complete = true;
            playing = false;
            onComplete?.Invoke();
            if (autoKill && sequenceParent == null) DoKill();
        }

        internal void DoKill()
        {
            if (!active) return;
            active = playing = false;
            DOTween.tweens.Remove(this);
            (this as Sequence)?.KillChildren();
            onKill?.Invoke();
        }

        float Evaluate(float t)
        {
            if (easeCurve != null) return easeCurve.Evaluate(t);
            int e = easeType == Ease.Unset ? (int)Ease.OutQuad : (int)easeType;
            // Flash, InFlash, OutFlash and InOutFlash fall outside the handled range and run
            // linear here, unlike DOTween, which makes them flash.
            if (e < (int)Ease.InSine || e > (int)Ease.InOutBounce) return t;
            int family = (e - 2) / 3, kind = (e - 2) % 3;
            float s = kind == 2 ? 1.70158f * 1.525f : 1.70158f;
            return kind == 0 ? In(family, t, s) : kind == 1 ? 1 - In(family, 1 - t, s)
                : t < 0.5f ? In(family, 2 * t, s) / 2 : 1 - In(family, 2 - 2 * t, s) / 2;
        }

        // The "in" curve of each family (Sine, Quad, Cubic, Quart, Quint, Expo, Circ, Elastic, Back,
        // Bounce); out is 1 - in(1 - t), in-out joins the two halves.
        static float In(int family, float t, float s)
        {
            switch (family)
            {
                case 0: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case 5: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
                case 6: return 1 - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
                case 7: return t <= 0 ? 0 : t >= 1 ? 1 : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * 2 * Math.PI / 3));
                case 8: return t * t * ((s + 1) * t - s);
                case 9:
                    float u = 1 - t;
                    float o = u < 1 / 2.75f ? 7.5625f * u * u
                        : u < 2 / 2.75f ? 7.5625f * (u -= 1.5f / 2.75f) * u + 0.75f
                        : u < 2.5f / 2.75f ? 7.5625f * (u -= 2.25f / 2.75f) * u + 0.9375f
                        : 7.5625f * (u -= 2.625f / 2.75f) * u + 0.984375f;
                    return 1 - o;
                default: return (float)Math.Pow(t, family + 1);
            }
        }
    }

    public abstract partial class Tweener : Tween
    {
        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1);
    }

    public sealed partial class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        float lastInsert, previous = -1;
        int lastLoop;

        internal Sequence() { easeType = Ease.Linear; }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(lastInsert, t);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { items.Add((duration, null, callback)); return this; }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null) return this;
            DOTween.tweens.Remove(t);
            t.sequenceParent = this;
            lastInsert = atPosition;
            atPosition += t.delay;
            t.delay = 0;
            t.speedBased = false;
            if (t.loops < 0) t.loops = 1;
            items.Add((atPosition, t, null));
            duration = Math.Max(duration, atPosition + t.duration * t.loops);
            return this;
        }

        internal override void Startup() { }

        internal override void Apply(float t, int loop)
        {
            float now = t * duration;
            if (loop != lastLoop && loopType != LoopType.Yoyo) previous = -1;
            lastLoop = loop;
            foreach (var (at, tween, callback) in items.ToArray())
            {
                if (!active) return;
                if (callback != null)
                {
                    if (previous < at && at <= now) callback();
                    continue;
                }
                float full = tween.duration * tween.loops;
                if (!tween.active || now < at && !tween.started || tween.complete && now - at >= full) continue;
                if (now - at < tween.position) { tween.complete = false; tween.completedLoops = 0; }
                tween.Goto(Math.Max(0, now - at));
            }
            previous = now;
        }

        internal void KillChildren()
        {
            foreach (var item in items) item.tween?.DoKill();
        }
    }

    public static partial class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineLoop.OnFrame += Update;
            EngineLoop.OnReset += tweens.Clear;
        }

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.playing) continue;
                if (t.target is UnityEngine.Object o && o == null) t.DoKill();
                else t.Tick(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        internal static TweenerCore<T, T, O> Make<T, O>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) where O : struct
        {
            var t = new TweenerCore<T, T, O> { target = target, getter = getter, setter = setter, endValue = endValue, duration = duration, lerp = lerp };
            tweens.Add(t);
            return t;
        }

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Make<float, FloatOptions>(null, getter, setter, endValue, duration, Lerp);

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => Make<float, FloatOptions>(null, null, setter, endValue, duration, Lerp).ChangeStartValue(startValue);

        public static Sequence Sequence()
        {
            var s = new Sequence();
            tweens.Add(s);
            return s;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            // Matches targets only, by reference, whereas DOTween's Kill also matches tween ids.
            foreach (Tween t in tweens.ToArray())
                if (t.active && t.target == targetOrId) { t.Kill(complete); count++; }
            return count;
        }
    }

    public static partial class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
            => DOTween.Sequence().AppendInterval(delay).OnStepComplete(callback).SetUpdate(ignoreTimeScale);

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
            => DOTween.To(x => onVirtualUpdate(x), from, to, duration);
    }
}
