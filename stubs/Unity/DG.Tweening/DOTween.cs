// Stand-in for DOTween: tweens that move a value from where it is when they start to their end
// value over their duration with the named eases, OnComplete, Kill, SetLink (killed with its
// object), and sequences built with Append and AppendInterval. Tweens advance with the frames;
// a tween whose target is gone is killed quietly, as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions { }

    public struct VectorOptions { }

    public struct FloatOptions { }
}

namespace DG.Tweening.Core
{
    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<T1> _getter;
        private readonly Action<T1> _setter;
        private readonly Func<T1, T2, float, T1> _lerp;
        private readonly T2 _endValue;
        private T1 _startValue;

        internal TweenerCore(Func<T1> getter, Action<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _lerp = lerp;
            this.duration = duration;
        }

        internal override void Begin() => _startValue = _getter();

        internal override void Apply(float progress) => _setter(_lerp(_startValue, _endValue, progress));
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        InBack,
        OutBack
    }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal GameObject link;
        internal TweenCallback onComplete;
        internal bool killed, started;

        internal virtual void Begin() { }
        internal abstract void Apply(float progress);

        // Moves the tween to a time from its start; true once it has reached its end.
        internal bool Goto(float time)
        {
            if (!started)
            {
                started = true;
                Begin();
            }

            elapsed = Math.Min(time, duration);
            Apply(duration <= 0 ? 1 : Evaluate(ease, elapsed / duration));
            return elapsed >= duration;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack:
                    t -= 1;
                    return t * t * ((s + 1) * t + s) + 1;
                default: return t * (2 - t);
            }
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();

        internal Sequence() => ease = Ease.Linear;

        /// <summary>
        /// Nested tweens are advanced only through Goto. In this stub, a tween appended to a
        /// sequence never runs its own OnComplete, unlike DOTween, which still calls the callbacks
        /// of nested tweens.
        /// </summary>
        internal override void Apply(float progress)
        {
            foreach (var (start, tween) in items)
                if (elapsed >= start && !tween.killed)
                    tween.Goto(elapsed - start);
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> Active = new List<Tween>();

        static DOTween()
        {
            Engine.AddFrameHook(Update);
            Host.ResetHooks += Active.Clear;
        }

        // Tweens need no set-up here.
        public static void Init() { }

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T tween) where T : Tween
        {
            Active.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween) => Active.Remove(tween);

        private static void Update()
        {
            foreach (var tween in Active.ToList())
            {
                if (tween.killed || tween.link is { } go && go == null)
                {
                    tween.killed = true;
                    Active.Remove(tween);
                    continue;
                }

                try
                {
                    if (!tween.Goto(tween.elapsed + Time.deltaTime)) continue;
                    Active.Remove(tween);
                    tween.killed = true;
                    tween.onComplete?.Invoke();
                }
                catch (MissingReferenceException)
                {
                    tween.killed = true;
                    Active.Remove(tween);
                }
            }
        }

        internal static TweenerCore<T1, T2, TOptions> To<T1, T2, TOptions>(Func<T1> getter, Action<T1> setter, T2 end,
            float duration, Func<T1, T2, float, T1> lerp) where TOptions : struct =>
            Add(new TweenerCore<T1, T2, TOptions>(getter, setter, end, duration, lerp));

        internal static TweenerCore<Color, Color, ColorOptions> ToColor(Func<Color> getter, Action<Color> setter, Color end,
            float duration) =>
            To<Color, Color, ColorOptions>(getter, setter, end, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));

        internal static TweenerCore<Vector3, Vector3, VectorOptions> ToVector(Func<Vector3> getter, Action<Vector3> setter,
            Vector3 end, float duration) =>
            To<Vector3, Vector3, VectorOptions>(getter, setter, end, duration, (a, b, t) => a + (b - a) * t);

        internal static TweenerCore<float, float, FloatOptions> ToFloat(Func<float> getter, Action<float> setter, float end,
            float duration) =>
            To<float, float, FloatOptions>(getter, setter, end, duration, (a, b, t) => a + (b - a) * t);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            t.link = gameObject;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            DOTween.Remove(t);
            s.items.Add((s.duration, t));
            s.duration += t.duration;
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.duration += interval;
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.killed) return;
            if (complete) t.Goto(t.duration);
            t.killed = true;
            DOTween.Remove(t);
            if (complete) t.onComplete?.Invoke();
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.ToVector(() => target.position, v => target.position = v, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.ToVector(() => target.localScale, v => target.localScale = v, endValue, duration);
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.ToColor(() => target.color, c => target.color = c, endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            var end = target.color;
            end.a = endValue;
            return DOTween.ToColor(() => target.color, c => target.color = new Color(target.color.r, target.color.g, target.color.b, c.a),
                end, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.ToFloat(() => target.alpha, a => target.alpha = a, endValue, duration);
    }

    public static class DOTweenModuleAudio
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration) =>
            DOTween.ToFloat(() => target.volume, v => target.volume = v, endValue, duration);
    }
}
