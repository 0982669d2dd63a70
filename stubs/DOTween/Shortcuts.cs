// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions, DOTweenModuleUI, DOTweenModuleAudio, ShortcutExtensionsTMPText).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Kills the tweens whose target is this component; returns how many.
        public static int DOKill(this Component target, bool complete = false)
        {
            List<Tween> found = TweenManager.ByTarget(target);
            foreach (Tween t in found)
            {
                t.Kill(complete);
            }
            return found.Count;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return ScaleTween(target, target, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return ScaleTween(target, target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // The snapping argument is ignored in this stub, as it is by the other move and value
            // shortcuts in this file. In DOTween, passing true rounds the tweened values to whole
            // numbers.
            return TweenManager.Create<Vector3, Vector3, VectorOptions>(target, () => Values.Of(target.localPosition),
                v => target.localPosition = Values.ToVector3(v), Values.Of(endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Create<Vector3, Vector3, VectorOptions>(target, () => new[] { target.localPosition.x }, v =>
            {
                Vector3 p = target.localPosition;
                p.x = v[0];
                target.localPosition = p;
            }, new[] { endValue }, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Create<Vector3, Vector3, VectorOptions>(target, () => new[] { target.localPosition.y }, v =>
            {
                Vector3 p = target.localPosition;
                p.y = v[0];
                target.localPosition = p;
            }, new[] { endValue }, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Create<Vector3, Vector3, VectorOptions>(target, () => new[] { target.position.x }, v =>
            {
                Vector3 p = target.position;
                p.x = v[0];
                target.position = p;
            }, new[] { endValue }, duration);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The mode argument is ignored here and in DOLocalRotate below, so every rotation
            // takes the shortest angle, as DOTween does for RotateMode.Fast. DOTween's other modes
            // (FastBeyond360 and the axis-add modes) rotate differently there, but here they act
            // the same as Fast.
            var t = TweenManager.Create<Quaternion, Vector3, QuaternionOptions>(target, () => Values.Of(target.rotation.eulerAngles),
                v => target.rotation = Quaternion.Euler(Values.ToVector3(v)), Values.Of(endValue), duration);
            t.shortAngles = true;
            return t;
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = TweenManager.Create<Quaternion, Vector3, QuaternionOptions>(target, () => Values.Of(target.localRotation.eulerAngles),
                v => target.localRotation = Quaternion.Euler(Values.ToVector3(v)), Values.Of(endValue), duration);
            t.shortAngles = true;
            return t;
        }

        // The scale swings around its start vibrato times, shrinking to nothing by the end.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var t = TweenManager.Create<Vector3, Vector3, VectorOptions>(target, () => Values.Of(target.localScale),
                v => target.localScale = Values.ToVector3(v), Values.Of(punch), duration);
            t.offset = e =>
            {
                float swing = (float)Math.Sin(e * Math.PI * vibrato);
                if (swing < 0f)
                {
                    swing *= elasticity;
                }
                return Values.Of(punch * (swing * (1f - e)));
            };
            return t;
        }

        // The local rotation shakes back and forth vibrato times and returns to its start (randomness is not used).
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            var t = TweenManager.Create<Vector3, Vector3, VectorOptions>(target, () => Values.Of(target.localRotation.eulerAngles),
                v => target.localRotation = Quaternion.Euler(Values.ToVector3(v)), Values.Of(strength), duration);
            t.offset = e =>
            {
                float swing = (float)Math.Sin(e * 2.0 * Math.PI * vibrato) * (fadeOut ? 1f - e : 1f);
                return Values.Of(strength * swing);
            };
            return t;
        }

        internal static TweenerCore<Vector3, Vector3, VectorOptions> ScaleTween(object tweenTarget, Transform transform, Vector3 endValue, float duration)
        {
            return TweenManager.Create<Vector3, Vector3, VectorOptions>(tweenTarget, () => Values.Of(transform.localScale),
                v => transform.localScale = Values.ToVector3(v), Values.Of(endValue), duration);
        }

        internal static TweenerCore<Color, Color, ColorOptions> ColorTween(object tweenTarget, Func<Color> get, Action<Color> set, Color endValue, float duration)
        {
            return TweenManager.Create<Color, Color, ColorOptions>(tweenTarget, () => Values.Of(get()), v => set(Values.ToColor(v)), Values.Of(endValue), duration);
        }

        // Alpha only: the other channels stay as they are while the tween runs.
        internal static TweenerCore<Color, Color, ColorOptions> FadeTween(object tweenTarget, Func<Color> get, Action<Color> set, float endValue, float duration)
        {
            return TweenManager.Create<Color, Color, ColorOptions>(tweenTarget, () => new[] { get().a }, v =>
            {
                Color c = get();
                c.a = v[0];
                set(c);
            }, new[] { endValue }, duration);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.FadeTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return ShortcutExtensions.ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenManager.Create<float, float, FloatOptions>(target, () => new[] { target.alpha }, v => target.alpha = v[0], new[] { endValue }, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Create<float, float, FloatOptions>(target, () => new[] { target.value }, v => target.value = v[0], new[] { endValue }, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Create<Vector2, Vector2, VectorOptions>(target, () => new[] { target.anchoredPosition.y }, v =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = v[0];
                target.anchoredPosition = p;
            }, new[] { endValue }, duration);
        }
    }

    public static class DOTweenModuleAudio
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
        {
            return TweenManager.Create<float, float, FloatOptions>(target, () => new[] { target.volume }, v => target.volume = v[0], new[] { endValue }, duration);
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this TMP_Text target, Color endValue, float duration)
        {
            return ShortcutExtensions.ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text target, float endValue, float duration)
        {
            return ShortcutExtensions.FadeTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this TMP_Text target, float endValue, float duration)
        {
            return ShortcutExtensions.ScaleTween(target, target.transform, new Vector3(endValue, endValue, endValue), duration);
        }
    }

    // Conversions between tweened values and the float components the tweens move.
    internal static class Values
    {
        internal static float[] Of(Vector3 v)
        {
            return new[] { v.x, v.y, v.z };
        }

        internal static float[] Of(Color c)
        {
            return new[] { c.r, c.g, c.b, c.a };
        }

        internal static Vector3 ToVector3(float[] v)
        {
            return new Vector3(v[0], v[1], v[2]);
        }

        internal static Color ToColor(float[] v)
        {
            return new Color(v[0], v[1], v[2], v[3]);
        }
    }
}
