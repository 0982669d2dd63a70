// Stand-in for DOTween's tweens (DG.Tweening.Tween, Tweener, DOTween, DG.Tweening.Core.TweenerCore): tweens advance on Engine.Tick / Engine.FixedTick.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    // A tween moves a few float components (a float, a vector's axes, a colour's channels) from start to end values;
    // read/write convert them to and from the tweened property.
    public abstract class Tween
    {
        private const float Overshoot = 1.70158f;
        // Tolerance for sums of frame times (10 x 0.02f falls just short of 0.2f).
        private const float Epsilon = 1e-5f;

        internal object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool isRelative;
        internal bool isFrom;
        internal bool isIndependentUpdate;
        internal UpdateType updateType = UpdateType.Normal;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal bool active = true;
        internal bool isComplete;
        private bool delayComplete;
        private bool started;
        private float elapsedDelay;
        private float elapsed;

        internal Func<float[]> read;
        internal Action<float[]> write;
        internal float[] endParam;
        // Punch and shake: the value is start + offset(eased position) and ends back at start.
        internal Func<float, float[]> offset;
        // Rotations in RotateMode.Fast: each angle turns the short way (at most 180 degrees).
        internal bool shortAngles;
        private float[] startValues;
        private float[] endValues;
        private float[] fromOrigin;

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        private bool TargetDestroyed
        {
            get { return target is UnityEngine.Object o && o == null; }
        }

        // From(): the current value becomes the end, the given value the start, and the target jumps there now.
        internal void SetFrom()
        {
            if (started || offset != null)
            {
                return;
            }
            isFrom = true;
            fromOrigin = read();
            ApplyFrom();
        }

        internal void SetRelativeFlag(bool relative)
        {
            if (started)
            {
                return;
            }
            isRelative = relative;
            if (isFrom)
            {
                ApplyFrom();
            }
        }

        private void ApplyFrom()
        {
            endValues = (float[])fromOrigin.Clone();
            startValues = isRelative ? Add(fromOrigin, endParam, 1f) : (float[])endParam.Clone();
            Write(startValues);
        }

        private void Startup()
        {
            started = true;
            delayComplete = true;
            if (isFrom)
            {
                return;
            }
            startValues = read();
            if (offset != null)
            {
                endValues = (float[])startValues.Clone();
                return;
            }
            endValues = isRelative ? Add(startValues, endParam, 1f) : (float[])endParam.Clone();
            if (shortAngles)
            {
                for (int i = 0; i < endValues.Length; i++)
                {
                    float d = (endValues[i] - startValues[i]) % 360f;
                    if (d > 180f)
                    {
                        d -= 360f;
                    }
                    else if (d < -180f)
                    {
                        d += 360f;
                    }
                    endValues[i] = startValues[i] + d;
                }
            }
        }

        internal void Update(float dt)
        {
            if (!active)
            {
                return;
            }
            if (TargetDestroyed)
            {
                KillInternal();
                return;
            }
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Epsilon)
                {
                    return;
                }
                dt = Math.Max(0f, elapsedDelay - delay);
                delayComplete = true;
            }
            if (!started)
            {
                Startup();
                Call(onStart);
                if (!active)
                {
                    return;
                }
            }
            elapsed += dt;
            Render();
            if (isComplete && active)
            {
                Call(onComplete);
                KillInternal();
            }
        }

        internal void CompleteInternal()
        {
            if (!active || isComplete || loops < 0)
            {
                return;
            }
            if (TargetDestroyed)
            {
                KillInternal();
                return;
            }
            if (!started)
            {
                Startup();
            }
            elapsed = FullDuration;
            Render();
            if (active)
            {
                Call(onComplete);
                KillInternal();
            }
        }

        internal void KillInternal()
        {
            if (!active)
            {
                return;
            }
            active = false;
            TweenManager.Remove(this);
            Call(onKill);
        }

        internal float Percentage(bool includeLoops)
        {
            if (duration <= 0f)
            {
                return isComplete ? 1f : 0f;
            }
            // With infinite loops the progress is measured within the current loop.
            if (includeLoops && loops > 0)
            {
                return Math.Min(1f, elapsed / FullDuration);
            }
            if (isComplete)
            {
                return 1f;
            }
            float position = elapsed % duration;
            return position / duration;
        }

        private void Render()
        {
            int loop;
            float fraction;
            if (elapsed >= FullDuration - Epsilon)
            {
                elapsed = FullDuration;
                isComplete = true;
                loop = loops - 1;
                fraction = 1f;
            }
            else if (duration <= 0f)
            {
                loop = 0;
                fraction = 1f;
            }
            else
            {
                loop = (int)(elapsed / duration);
                fraction = (elapsed - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                fraction = 1f - fraction;
            }
            float e = Evaluate(ease, fraction);
            float[] value;
            if (offset != null)
            {
                value = Add(startValues, offset(e), 1f);
            }
            else
            {
                float[] change = Add(endValues, startValues, -1f);
                float steps = loopType == LoopType.Incremental ? loop + e : e;
                value = Add(startValues, change, steps);
            }
            Write(value);
        }

        // DOTween's safe mode: a failing setter kills the tween instead of breaking the loop.
        private void Write(float[] value)
        {
            try
            {
                write(value);
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween's target failed and the tween was killed: " + e);
                KillInternal();
            }
        }

        private void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }

        private static float[] Add(float[] a, float[] b, float scale)
        {
            float[] r = new float[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                r[i] = a[i] + b[i] * scale;
            }
            return r;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InBack:
                    return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
                case Ease.InOutBack:
                {
                    float s = Overshoot * 1.525f;
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * (t * t * ((s + 1f) * t - s));
                    }
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                }
                default:
                    // OutQuad, DOTween's default ease.
                    return -t * (t - 2f);
            }
        }
    }

    /// <summary>
    /// Tweener has no members in this stub, unlike DOTween's, which adds ChangeStartValue,
    /// ChangeEndValue and ChangeValues.
    /// </summary>
    public abstract class Tweener : Tween
    {
    }

    public static class DOTween
    {
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Create<float, float, FloatOptions>(null, () => new[] { getter() }, v => setter(v[0]), new[] { endValue }, duration);
        }

        // The active tweens of the target, or null when it has none.
        public static List<Tween> TweensByTarget(object target, bool playingOnly = false)
        {
            // The playingOnly argument is ignored in this stub, so paused tweens are returned too,
            // unlike DOTween, which returns only playing tweens when it is true.
            List<Tween> found = TweenManager.ByTarget(target);
            return found.Count == 0 ? null : found;
        }
    }

    // Keeps the active tweens and advances them with the engine's loop.
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.Tick += OnTick;
            Engine.FixedTick += OnFixedTick;
        }

        internal static TweenerCore<T1, T2, TPlugOptions> Create<T1, T2, TPlugOptions>(object target, Func<float[]> read, Action<float[]> write, float[] endValue, float duration)
            where TPlugOptions : struct
        {
            var t = new TweenerCore<T1, T2, TPlugOptions>();
            t.target = target;
            t.read = read;
            t.write = write;
            t.endParam = endValue;
            t.duration = Math.Max(0f, duration);
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        internal static List<Tween> ByTarget(object target)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween t in tweens)
            {
                if (t.active && t.target != null && ReferenceEquals(t.target, target))
                {
                    found.Add(t);
                }
            }
            return found;
        }

        private static void OnTick(float scaledDelta, float unscaledDelta)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.updateType == UpdateType.Normal)
                {
                    t.Update(t.isIndependentUpdate ? unscaledDelta : scaledDelta);
                }
            }
        }

        private static void OnFixedTick(float fixedDelta)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.updateType == UpdateType.Fixed)
                {
                    t.Update(fixedDelta);
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>
    /// TweenerCore has no members in this stub, unlike DOTween's, which exposes getter, setter,
    /// startValue, endValue, changeValue and plugOptions.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore()
        {
        }
    }
}
