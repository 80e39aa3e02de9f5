// Stand-in for the tween library's settings and transform shortcuts (DG.Tweening extension methods).
using System;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            // This can be changed at any time here, even mid-run; in DOTween, setting loops has no
            // effect once the tween has started.
            t.loops = loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }

        // Stops the tween; with complete, a tween that ends is first run to its end (an endless loop just stops).
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
                return;
            if (complete)
                DOTween.Guard(t, t.Complete);
            t.active = false;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Vector(Transform t, float duration, Func<Action<float>> maker)
        {
            return DOTween.Make<Vector3, Vector3, VectorOptions>(t, duration, maker);
        }

        static Tweener Axis(Transform t, float endValue, float duration, Func<float> get, Action<float> set)
        {
            return Vector(t, duration, DOTween.FloatTo(get, set, endValue));
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return Vector(t, duration, () =>
            {
                Vector3 start = t.localScale;
                return e => t.localScale = start + (endValue - start) * e;
            });
        }

        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            return Axis(t, endValue, duration, () => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z));
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
        {
            return Axis(t, endValue, duration, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z));
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return Axis(t, endValue, duration, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z));
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return Axis(t, endValue, duration, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z));
        }

        // Moves to the end point while making numJumps vertical hops of jumpPower height on the way.
        public static Tweener DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            // This gives one tweener whose hops follow a rectified sine, whereas DOTween's
            // DOLocalJump returns a Sequence of eased up and down moves.
            return Vector(t, duration, () =>
            {
                Vector3 start = t.localPosition;
                return e => t.localPosition = start + (endValue - start) * e + new Vector3(0, jumpPower * MathF.Abs(MathF.Sin(MathF.PI * numJumps * e)), 0);
            });
        }
    }
}
