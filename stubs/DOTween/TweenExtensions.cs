// Stand-in for DOTween's chained settings and controls (DG.Tweening.TweenSettingsExtensions, TweenExtensions).
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t.ease = ease;
            }
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null)
            {
                t.updateType = UpdateType.Normal;
                t.isIndependentUpdate = isIndependentUpdate;
            }
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween
        {
            if (t != null)
            {
                t.updateType = updateType;
                t.isIndependentUpdate = false;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null)
            {
                t.delay = delay;
            }
            return t;
        }

        // loops: the number of times the tween plays, -1 for ever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null)
            {
                t.loops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            return SetRelative(t, true);
        }

        // The end value is added to the start value; on a From tween the start is offset from the current value.
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (t != null)
            {
                t.SetRelativeFlag(isRelative);
            }
            return t;
        }

        // The object the tween belongs to, as DOKill and TweensByTarget see it (shortcuts set it themselves).
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null)
            {
                t.target = target;
            }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onStart = action;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onKill = action;
            }
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            if (t != null)
            {
                t.SetFrom();
            }
            return t;
        }
    }

    public static class TweenExtensions
    {
        // complete: first send the tween to its end (firing OnComplete); infinite loops are killed where they are.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
            {
                return;
            }
            if (complete)
            {
                t.CompleteInternal();
            }
            t.KillInternal();
        }

        public static void Complete(this Tween t)
        {
            if (t != null)
            {
                t.CompleteInternal();
            }
        }

        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenCompletionWait(t);
        }

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            return t == null ? 0f : t.Percentage(includeLoops);
        }
    }

    // What WaitForCompletion returns: a wait (run by coroutines as a nested enumerator) until the tween completes or is killed.
    internal sealed class TweenCompletionWait : YieldInstruction, IEnumerator
    {
        private readonly Tween tween;

        internal TweenCompletionWait(Tween tween)
        {
            this.tween = tween;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return tween != null && tween.active && !tween.isComplete;
        }

        public void Reset()
        {
        }
    }
}
