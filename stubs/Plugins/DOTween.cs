// A small working replacement for the DOTween plug-in (DG.Tweening), which no registry here
// serves: fades and colour tweens that run on the engine stand-in's frames in scaled time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        OutCubic
    }

    public class Tween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        readonly UnityEngine.Object _target;
        readonly float _duration;
        readonly Func<Action<float>> _begin;
        Action<float> _apply;
        Action _onComplete;
        Ease _ease = Ease.OutCubic;
        float _delay, _elapsed;

        // begin runs when the tween starts after its delay: it takes the start value and gives
        // back what sets the value at a given eased progress.
        internal Tween(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            _target = target;
            _duration = duration;
            _begin = begin;
            active.Add(this);
        }

        public Tween SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            _delay = delay;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            _onComplete = action;
            return this;
        }

        internal static void StepAll(float deltaTime)
        {
            // A tween killed during this step is skipped.
            foreach (var tween in active.ToList().Where(t => active.Contains(t) && !t.Step(deltaTime)))
            {
                active.Remove(tween);
            }
        }

        // False once the tween is over; a tween whose target is destroyed ends without completing.
        bool Step(float deltaTime)
        {
            if (_target is not null && _target == null)
            {
                return false;
            }
            _elapsed += deltaTime;
            if (_elapsed < _delay)
            {
                return true;
            }
            _apply ??= _begin();
            var t = _duration <= 0f ? 1f : Math.Min(1f, (_elapsed - _delay) / _duration);
            _apply(Eased(t));
            if (t < 1f)
            {
                return true;
            }
            // Out of the list before its callback, which may kill or start tweens on the target.
            active.Remove(this);
            try
            {
                _onComplete?.Invoke();
            }
            catch (Exception e)
            {
                Engine.Report("tween OnComplete", e);
            }
            return false;
        }

        // Ends the target's tweens; with complete, each first reaches its end value and completes.
        internal static int Kill(UnityEngine.Object target, bool complete)
        {
            var tweens = active.Where(t => t._target == target).ToList();
            foreach (var tween in tweens.Where(active.Contains))
            {
                if (!complete || !tween.Step(float.PositiveInfinity))
                {
                    active.Remove(tween);
                }
            }
            return tweens.Count;
        }

        float Eased(float t) => _ease switch
        {
            Ease.InSine => 1f - MathF.Cos(t * MathF.PI / 2f),
            Ease.OutSine => MathF.Sin(t * MathF.PI / 2f),
            Ease.OutCubic => 1f - MathF.Pow(1f - t, 3f),
            _ => t
        };

        internal static Tween Fade(UnityEngine.Object target, Func<Color> get, Action<Color> set, float endAlpha, float duration) =>
            new Tween(target, duration, () =>
            {
                var from = get().a;
                return t =>
                {
                    var c = get();
                    c.a = from + (endAlpha - from) * t;
                    set(c);
                };
            });
    }

    public static class DOTween
    {
        public static Tween To(Func<Color> getter, Action<Color> setter, Color endValue, float duration) =>
            new Tween(null, duration, () =>
            {
                var from = getter();
                return t => setter(Color.Lerp(from, endValue, t));
            });
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFade(this Graphic target, float endValue, float duration) =>
            Tween.Fade(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Tween.Fade(target, () => target.color, c => target.color = c, endValue, duration);

        public static int DOKill(this Component target, bool complete = false) => Tween.Kill(target, complete);
    }
}
