// Plain stand-in for DOTween (DG.Tweening): not the library. Tweens run linearly in game time and
// are advanced by the host loop after the frame's scripts.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal bool started;
        internal TweenCallback onComplete;
        // A tween whose target is destroyed is dropped quietly.
        internal UnityEngine.Object target;

        // Reads the start values; called on the tween's first step.
        internal abstract void Begin();

        // t runs 0..1; at 1 exactly the end value is set.
        internal abstract void Apply(float t);

        // True when the tween is over.
        internal bool Step(float deltaTime)
        {
            if (!ReferenceEquals(target, null) && !target)
                return true;
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed += deltaTime;
            if (elapsed < duration - 1e-5f)
            {
                Apply(elapsed / duration);
                return false;
            }
            Apply(1);
            return true;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class FloatTweener : Tweener
    {
        private readonly DOGetter<float> getter;
        private readonly DOSetter<float> setter;
        private readonly float endValue;
        private float startValue;

        internal FloatTweener(DOGetter<float> getter, DOSetter<float> setter, float endValue)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
        }

        internal override void Begin()
        {
            startValue = getter();
        }

        internal override void Apply(float t)
        {
            // Interpolates linearly in t in this stub, while DOTween's default ease is OutQuad
            // unless another ease is set.
            setter(t >= 1 ? endValue : startValue + (endValue - startValue) * t);
        }
    }

    internal sealed class MoveXTweener : Tweener
    {
        private readonly Transform transform;
        private readonly float endValue;
        private float startValue;

        internal MoveXTweener(Transform transform, float endValue)
        {
            this.transform = transform;
            this.endValue = endValue;
        }

        internal override void Begin()
        {
            startValue = transform.position.x;
        }

        internal override void Apply(float t)
        {
            Vector3 position = transform.position;
            // Linear as well, where DOTween would ease with OutQuad by default; y and z are read
            // afresh on each step and kept.
            position.x = t >= 1 ? endValue : startValue + (endValue - startValue) * t;
            transform.position = position;
        }
    }

    internal sealed class ShakeTweener : Tweener
    {
        private readonly Transform transform;
        private readonly float strength;
        private readonly int vibrato;
        private Vector3 origin;
        private Vector3 offset;
        private int segment;

        internal ShakeTweener(Transform transform, float strength, int vibrato)
        {
            this.transform = transform;
            this.strength = strength;
            this.vibrato = vibrato;
        }

        internal override void Begin()
        {
            origin = transform.position;
            segment = -1;
        }

        // A new random offset about vibrato times a second, shrinking linearly to nothing.
        internal override void Apply(float t)
        {
            if (t >= 1)
            {
                transform.position = origin;
                return;
            }
            int current = vibrato > 0 ? (int)(elapsed * vibrato) : 0;
            if (current != segment)
            {
                segment = current;
                offset = new Vector3(UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength));
            }
            transform.position = origin + offset * (1 - t);
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new FloatTweener(getter, setter, endValue), duration, null);
        }

        internal static T Add<T>(T tween, float duration, UnityEngine.Object target) where T : Tween
        {
            tween.duration = duration;
            tween.target = target;
            tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// Advances every tween; a finished one runs its OnComplete once and is dropped.
        /// </summary>
        internal static void StepAll(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                bool done;
                try
                {
                    done = tween.Step(deltaTime);
                }
                catch (Exception e)
                {
                    Host.LogException(e);
                    tweens.Remove(tween);
                    continue;
                }
                if (!done)
                    continue;
                tweens.Remove(tween);
                if (tween.onComplete == null || (!ReferenceEquals(tween.target, null) && !tween.target))
                    continue;
                try
                {
                    tween.onComplete();
                }
                catch (Exception e)
                {
                    Host.LogException(e);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new MoveXTweener(target, endValue), duration, target);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato)
        {
            return DOTween.Add(new ShakeTweener(target, strength, vibrato), duration, target);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
