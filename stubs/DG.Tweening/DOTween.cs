// Stand-in for DOTween (DG.Tweening): DOMove on a Transform and DOFade on a SpriteRenderer, eased
// OutQuad, advancing with the frames; OnComplete runs when a tween ends. A tween whose target is
// destroyed is killed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal UnityEngine.Object mTarget;
        internal float mDuration;
        internal float mElapsed;
        internal Action<float> mApply;
        internal TweenCallback mOnComplete;
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> sTweens = new List<Tween>();

        internal static Tweener Add(UnityEngine.Object target, float duration, Action<float> apply)
        {
            Tweener tween = new Tweener { mTarget = target, mDuration = duration, mApply = apply };
            sTweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// Tweens move only when Step is called with a time step, while real DOTween advances its
        /// tweens by itself every frame.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in sTweens.ToArray())
            {
                if (!tween.mTarget)
                {
                    sTweens.Remove(tween);
                    continue;
                }
                tween.mElapsed += deltaTime;
                float t = tween.mDuration <= 0 ? 1f : Math.Min(1f, tween.mElapsed / tween.mDuration);
                tween.mApply(1f - (1f - t) * (1f - t));
                if (t >= 1f)
                {
                    sTweens.Remove(tween);
                    tween.mOnComplete?.Invoke();
                }
            }
        }

        internal static void Clear() => sTweens.Clear();
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return DOTween.Add(target, duration, t => target.position = Vector3.Lerp(start, endValue, t));
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float start = target.color.a;
            return DOTween.Add(target, duration, t =>
            {
                Color color = target.color;
                color.a = start + (endValue - start) * t;
                target.color = color;
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.mOnComplete = action;
            return tween;
        }
    }
}
