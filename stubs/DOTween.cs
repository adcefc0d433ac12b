// Small working replacement for DOTween (DG.Tweening): scale and shake tweens on a Transform that
// advance with the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public class Tween
    {
        internal Transform target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Action<float> apply;

        /// <summary>
        /// Applies the tween at its new time; false once it has finished.
        /// </summary>
        internal bool Step(float deltaTime)
        {
            elapsed += deltaTime;
            float cycles = elapsed / duration;
            bool done = loops >= 0 && cycles >= loops;
            if (done)
                cycles = loops;
            int cycle = (int)cycles;
            float progress = cycles - cycle;
            if (done && cycle > 0)
            {
                cycle--;
                progress = 1;
            }
            apply(loopType == LoopType.Yoyo && cycle % 2 == 1 ? 1 - progress : progress);
            return !done;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float deltaTime) => tweens.RemoveAll(tween => !tween.Step(deltaTime));

        /// <summary>
        /// Stops every running tween where it stands.
        /// </summary>
        public static void KillAll() => tweens.Clear();

        internal static void Kill(object target) => tweens.RemoveAll(tween => tween.target == target);

        internal static void Rewind(object target)
        {
            foreach (Tween tween in tweens.FindAll(tween => tween.target == target))
            {
                tween.elapsed = 0;
                tween.apply(0);
            }
        }

        public static bool IsTweening(object target) => tweens.Exists(tween => tween.target == target);
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Stops the target's running tweens where they stand.
        /// </summary>
        public static void DOKill(this Component target) => DOTween.Kill(target);

        /// <summary>
        /// Puts the target's running tweens back at their start.
        /// </summary>
        public static void DORewind(this Component target) => DOTween.Rewind(target);

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return DOTween.Add(new Tween { target = target, duration = duration, apply = p => target.localScale = start + (endValue - start) * p });
        }

        /// <summary>
        /// Shakes vibrato times around where it started, fading out, and ends there.
        /// </summary>
        public static Tween DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping)
        {
            Vector3 start = target.localPosition;
            float angle = (Random.Shared.NextSingle() * 2 - 1) * randomness * MathF.PI / 180f;
            Vector3 direction = new Vector3(MathF.Cos(angle), MathF.Sin(angle));
            return DOTween.Add(new Tween
            {
                target = target,
                duration = duration,
                apply = p =>
                {
                    Vector3 offset = direction * (strength * (1 - p) * MathF.Sin(p * vibrato * 2 * MathF.PI));
                    target.localPosition = start + (snapping ? new Vector3(MathF.Round(offset.x), MathF.Round(offset.y)) : offset);
                }
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// A loop count of -1 loops for ever.
        /// </summary>
        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween.loops = loops;
            tween.loopType = loopType;
            return tween;
        }
    }
}
