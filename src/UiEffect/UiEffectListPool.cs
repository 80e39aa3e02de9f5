using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UiEffect
{
    /// <summary>
    /// Keeps one static pool of List&lt;T&gt; per element type, handed out by Get and returned by
    /// Release; the pool is built with a callback that clears a list.
    /// </summary>
    public static class UiEffectListPool<T>
    {
        private static readonly UiEffectObjectPool<List<T>> s_ListPool = new UiEffectObjectPool<List<T>>(null, l => l.Clear());

        public static List<T> Get()
        {
            return s_ListPool.Get();
        }

        public static void Release(List<T> toRelease)
        {
            s_ListPool.Release(toRelease);
        }
    }
}
