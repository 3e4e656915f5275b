// Part of the stand-in of DOTween (DG.Tweening): the tween calls the game makes on a Transform.
// A tween moves its value in a straight line over its duration, on the engine stand-in's
// frames (StandInHost.FrameUpdate, scaled time). DOKill stops a transform's tweens where they
// are, or with complete = true lands them at their end values; a tween whose transform is
// destroyed just ends.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        internal Transform target;
        internal float duration;
        internal float elapsed;
        internal Action<float> apply; // progress 0..1

        private static readonly List<Tween> running = new List<Tween>();
        private static bool hooked;

        internal static Tweener Start(Transform target, float duration, Action<float> apply)
        {
            if (!hooked)
            {
                StandInHost.FrameUpdate += UpdateAll;
                hooked = true;
            }
            var tween = new Tweener { target = target, duration = duration, apply = apply };
            running.Add(tween);
            return tween;
        }

        private static void UpdateAll()
        {
            foreach (Tween tween in running.ToArray())
            {
                if (tween.target == null)
                {
                    running.Remove(tween);
                    continue;
                }
                tween.elapsed += Time.deltaTime;
                // Progress here is elapsed time over duration, straight and without easing, so
                // in-between values move linearly; real DOTween tweens default to an OutQuad ease,
                // so positions and scales part way through differ from the library's, though end
                // values match.
                float t = tween.duration <= 0f ? 1f : Math.Min(1f, tween.elapsed / tween.duration);
                tween.apply(t);
                if (t >= 1f)
                    running.Remove(tween);
            }
        }

        internal static int Kill(Transform target, bool complete)
        {
            int killed = 0;
            foreach (Tween tween in running.ToArray())
            {
                if (!ReferenceEquals(tween.target, target))
                    continue;
                running.Remove(tween);
                if (complete && tween.target != null)
                    tween.apply(1f);
                killed++;
            }
            return killed;
        }
    }

    public sealed class Tweener : Tween
    {
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Transform target, bool complete = false)
        {
            return Tween.Kill(target, complete);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localPosition;
            return Tween.Start(target, duration, t => target.localPosition = Vector3.LerpUnclamped(start, endValue, t));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return Tween.Start(target, duration, t => target.localScale = Vector3.LerpUnclamped(start, endValue, t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion start = target.localRotation;
            return Tween.Start(target, duration, t => target.localRotation = Quaternion.Slerp(start, endValue, t));
        }
    }
}
