// Stand-in for the tween library (DG.Tweening): the tween types and the engine that runs them each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear
    }

    public abstract class Tween
    {
        internal object id;
        internal float duration, elapsed;
        internal int loops = 1, doneLoops;
        internal Ease ease;
        internal bool started, active = true;
        internal TweenCallback onComplete, onStepComplete;

        internal virtual void Begin()
        {
        }

        // Puts the tween at this time within one loop.
        internal abstract void Render(float time);

        // Puts everything back to the start values before a loop restarts.
        internal virtual void Rewind()
        {
        }

        internal float Eased(float time)
        {
            float r = duration > 0 ? Math.Clamp(time / duration, 0f, 1f) : 1f;
            return ease == Ease.Linear ? r : 1 - (1 - r) * (1 - r);
        }

        void Start()
        {
            if (!started)
            {
                started = true;
                Begin();
            }
        }

        // Ends one loop; true when that was the last.
        bool EndLoop()
        {
            doneLoops++;
            bool last = loops >= 0 && doneLoops >= loops;
            if (last)
                active = false;
            onStepComplete?.Invoke();
            if (last)
                onComplete?.Invoke();
            return last;
        }

        internal void Advance(float dt)
        {
            Start();
            elapsed += dt;
            while (active)
            {
                if (elapsed < duration)
                {
                    Render(elapsed);
                    return;
                }
                Render(duration);
                if (EndLoop())
                    return;
                elapsed -= duration;
                Rewind();
                if (duration <= 0)
                    return;
            }
        }

        internal void Complete()
        {
            if (!active || loops < 0)
                return;
            Start();
            doneLoops = loops - 1;
            Render(duration);
            EndLoop();
        }
    }

    public abstract class Tweener : Tween
    {
        internal UnityEngine.Object target;
        internal Func<Action<float>> maker;
        Action<float> step;

        internal override void Begin()
        {
            step = maker();
        }

        internal override void Render(float time)
        {
            if ((object)target != null && target == null)
                throw new TargetGoneException();
            step(Eased(time));
        }
    }

    class TargetGoneException : Exception
    {
    }

    public sealed class Sequence : Tween
    {
        class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Item> items = new List<Item>();
        float lastAt;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Add(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Add(lastAt, t);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            items.Add(new Item { at = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        Sequence Add(float at, Tween t)
        {
            DOTween.Remove(t);
            lastAt = at;
            items.Add(new Item { at = at, tween = t });
            // Only one loop of the added tween counts toward the layout and rendering here,
            // whereas DOTween lays out a nested tween over its full duration, finite loops
            // included.
            duration = Math.Max(duration, at + t.duration);
            return this;
        }

        internal override void Render(float time)
        {
            float now = duration * Eased(time);
            foreach (Item it in items.ToArray())
            {
                if (now < it.at)
                    continue;
                if (it.callback != null)
                {
                    if (!it.done)
                    {
                        it.done = true;
                        it.callback();
                    }
                    continue;
                }
                Tween t = it.tween;
                if (!t.started)
                {
                    t.started = true;
                    t.Begin();
                }
                float local = Math.Min(now - it.at, t.duration);
                t.Render(local);
                if (local >= t.duration && !it.done)
                {
                    it.done = true;
                    t.onStepComplete?.Invoke();
                    t.onComplete?.Invoke();
                }
            }
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].done = false;
                if (items[i].tween != null && items[i].tween.started)
                    items[i].tween.Render(0);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            PlayerLoop.OnUpdate += Update;
            PlayerLoop.OnReset += () => tweens.Clear();
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        // Runs a step of a tween; if it throws (its target is gone, or a callback fails), the tween stops.
        internal static void Guard(Tween t, Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                t.active = false;
                if (!(e is TargetGoneException))
                    Console.Error.WriteLine("Tween stopped: " + e.Message);
            }
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active)
                    Guard(t, () => t.Advance(dt));
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static TweenerCore<T1, T2, TO> Make<T1, T2, TO>(UnityEngine.Object target, float duration, Func<Action<float>> maker) where TO : struct
        {
            return Add(new TweenerCore<T1, T2, TO> { target = target, duration = duration, maker = maker });
        }

        // A float going from the getter's value when the tween starts to the end value.
        internal static Func<Action<float>> FloatTo(Func<float> get, Action<float> set, float endValue)
        {
            return () =>
            {
                float start = get();
                return e => set(start + (endValue - start) * e);
            };
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make<float, float, FloatOptions>(null, duration, FloatTo(() => getter(), x => setter(x), endValue));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                // Only the id is matched here, so a shortcut tween on a transform is found only
                // after SetId; DOTween matches either the id or the target.
                if (t.active && Equals(t.id, targetOrId))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            Tween[] all = tweens.ToArray();
            foreach (Tween t in all)
                t.Kill(complete);
            return all.Length;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            // As in Kill, only the id is compared and the second argument is ignored; DOTween also
            // counts a tween whose target matches.
            return tweens.Exists(t => t.active && Equals(t.id, targetOrId));
        }
    }
}
