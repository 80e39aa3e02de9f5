// Stand-in for the engine's UI, events and event-system types (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    /// <summary>
    /// Listeners added with AddListener are copied into the clone by CloneWith; in Unity such
    /// runtime listeners are not serialized, so a copy made by Instantiate does not have them.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        protected void Add(Delegate d) => calls.Add(d);
        protected void Fire(params object[] args)
        {
            foreach (Delegate d in calls.ToArray())
                d.DynamicInvoke(args);
        }

        // Instantiate's copy: the same listeners, those aimed at objects of the cloned hierarchy aimed at their clones.
        internal UnityEventBase CloneWith(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.calls = calls.Select(d => Clone.Remap(d, map)).ToList();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() => Fire();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) => Fire(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1) => Fire(arg0, arg1);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Behaviour
    {
        public Text textComponent;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        string value = "";

        // The shown text follows the field's text.
        public string text
        {
            get => value;
            set
            {
                this.value = value ?? "";
                if (textComponent)
                    textComponent.text = this.value;
            }
        }
    }

    public class Toggle : Behaviour
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool on;

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Behaviour
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float v;

        public float value
        {
            get => v;
            set
            {
                // This stub always clamps to 0..1 because it has no minValue or maxValue; Unity
                // clamps to those two bounds, which only default to 0 and 1.
                float n = Mathf.Clamp01(value);
                if (n == v)
                    return;
                v = n;
                onValueChanged.Invoke(n);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
