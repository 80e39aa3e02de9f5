// Stand-in for the UI-effect asset's object pool (UiEffect.UiEffectObjectPool).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UiEffect
{
    public class UiEffectObjectPool<T> where T : new()
    {
        readonly Stack<T> free = new Stack<T>();
        readonly UnityAction<T> onGet, onRelease;

        public UiEffectObjectPool(UnityAction<T> actionOnGet, UnityAction<T> actionOnRelease)
        {
            onGet = actionOnGet;
            onRelease = actionOnRelease;
        }

        public T Get()
        {
            T element = free.Count > 0 ? free.Pop() : new T();
            onGet?.Invoke(element);
            return element;
        }

        public void Release(T element)
        {
            onRelease?.Invoke(element);
            free.Push(element);
        }
    }
}
