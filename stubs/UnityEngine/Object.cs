// Stand-in for the engine's object model (UnityEngine: Object, GameObject, Component, Behaviour, MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName = "";

        public virtual string name { get => objName; set => objName = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (!a && !b) || ReferenceEquals(a, b) && (bool)a;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => PlayerLoop.Destroy(obj);
        // There is one scene and it is never unloaded, so every object already outlives scene loads.
        public static void DontDestroyOnLoad(Object target) { }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c) && !c.destroyed)
                            return c;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T Instantiate<T>(T original) where T : Object => Clone.Make(original, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Clone.Make(original, go =>
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            });
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        bool active = true;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            // Only the first listed type can make this a RectTransform. A RectTransform listed
            // later is dropped by the filter below, so the object keeps a plain Transform, while
            // Unity gives a RectTransform wherever it appears in the list.
            Transform t = typeof(RectTransform).IsAssignableFrom(types.FirstOrDefault()) ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            all.Add(this);
            foreach (Type type in types.Where(x => !typeof(Transform).IsAssignableFrom(x)))
                AddComponent(type);
        }

        // A host-made prefab: kept outside the scene, never given lifecycle calls; Instantiate gives in-scene clones.
        public static GameObject CreatePrefab(string name) => new GameObject(name) { prefab = true };

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !transform.root.gameObject.prefab;

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Refresh();
        }

        // Runs Awake/OnEnable/OnDisable for this object and its children after their active state may have changed.
        internal void Refresh()
        {
            if (PlayerLoop.loading || destroyed)
                return;
            foreach (Component c in components.ToArray())
                (c as MonoBehaviour)?.Refresh();
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.Refresh();
        }

        /// <summary>
        /// Any string is compared as it stands, since no tag list exists here; Unity reports an
        /// error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) && !(transform is RectTransform) ? transform.ReplaceWithRect() : null;
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            (c as MonoBehaviour)?.Refresh();
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m)
                PlayerLoop.behaviours.Add(m);
        }

        /// <summary>
        /// A message that no component answers is ignored silently here, while Unity's SendMessage
        /// by default logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName)
        {
            if (!activeInHierarchy)
                return;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour m && !m.destroyed)
                    m.Call(methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                on = value;
                (this as MonoBehaviour)?.Refresh();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo mi))
                return mi;
            for (Type t = type; t != null && mi == null; t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
            return methods[(type, name)] = mi;
        }

        // Calls a method without parameters found by name (public or private), as the engine does for messages; logs what it throws.
        internal object Call(string name)
        {
            MethodInfo mi = Find(GetType(), name);
            if (mi == null)
                return null;
            try
            {
                return mi.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal void Refresh()
        {
            if (PlayerLoop.loading || destroyed)
                return;
            if (gameObject.activeInHierarchy && !awoken)
            {
                awoken = true;
                Call("Awake");
            }
            bool want = enabled && gameObject.activeInHierarchy;
            if (want && !live)
            {
                live = true;
                Call("OnEnable");
            }
            else if (!want && live)
            {
                live = false;
                Call("OnDisable");
            }
            if (!gameObject.activeInHierarchy)
                foreach (Coroutine r in PlayerLoop.routines.Where(r => r.owner == this).ToArray())
                    r.Stop();
        }

        public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add((this, methodName, Time.time + time));

        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Call(methodName), methodName);
        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = this, name = methodName };
            c.stack.Push(routine);
            PlayerLoop.routines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in PlayerLoop.routines.Where(r => r.owner == this && r.name == methodName).ToArray())
                c.Stop();
        }

        public static void print(object message) => Debug.Log(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    // Instantiate's copy: new components made by constructor, serialized fields copied, inner references remapped.
    static class Clone
    {
        static readonly HashSet<Type> bases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        internal static T Make<T>(T original, Action<GameObject> place) where T : Object
        {
            GameObject src = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasLoading = PlayerLoop.loading;
            PlayerLoop.loading = true;
            GameObject root;
            try
            {
                root = MakeTree(src, null, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform))
                        CopyFields(c, pair.Value, map);
                root.name = src.name + "(Clone)";
                place?.Invoke(root);
            }
            finally
            {
                PlayerLoop.loading = wasLoading;
            }
            root.Refresh();
            return (T)map[original];
        }

        static GameObject MakeTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.tag = src.tag;
            if (!src.activeSelf)
                go.SetActive(false);
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            if (parent != null)
                t.Attach(parent);
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (st is RectTransform sr)
                ((RectTransform)t).sizeDelta = sr.sizeDelta;
            foreach (Component c in src.components.Skip(1).Where(c => !c.destroyed))
            {
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                if (c is Behaviour b)
                    ((Behaviour)nc).enabled = b.enabled;
                map[c] = nc;
            }
            foreach (Transform child in st.children)
                MakeTree(child.gameObject, t, map);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && !bases.Contains(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(engine || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        continue;
                    if (TryCopy(f.GetValue(from), f.FieldType, map, depth, out object v))
                        f.SetValue(to, v);
                }
            }
        }

        // Copies one serialized value; false when the engine would not serialize that type.
        static bool TryCopy(object v, Type type, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = v;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
                return true;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (v is Object o && map.TryGetValue(o, out Object mapped))
                    copy = mapped;
                return true;
            }
            if (depth > 7)
                return false;
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                if (v == null)
                    return true;
                Array a = (Array)v, b = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    if (!TryCopy(a.GetValue(i), type.GetElementType(), map, depth + 1, out object e))
                        return false;
                    b.SetValue(e, i);
                }
                copy = b;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (v == null)
                    return true;
                IList l = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                {
                    if (!TryCopy(item, type.GetGenericArguments()[0], map, depth + 1, out object e))
                        return false;
                    l.Add(e);
                }
                copy = l;
                return true;
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                if (v != null)
                    copy = ((UnityEventBase)v).CloneWith(map);
                return true;
            }
            // Any struct keeps its whole value, because copy already holds the boxed v before its
            // serialized fields are copied over; Unity copies only custom structs marked
            // Serializable and leaves others at their default.
            if (type.IsValueType)
            {
                if (v != null)
                    CopyFields(v, copy, map, depth + 1);
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(type))
                return false;
            // A null field stays null, and a derived object keeps its own type because it is made
            // from v.GetType(). In both cases Unity's field serialization gives a new instance of
            // the declared field type.
            if (v != null)
            {
                copy = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, copy, map, depth + 1);
            }
            return true;
        }

        internal static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
        {
            return d.Target is Object o && map.TryGetValue(o, out Object n) ? Delegate.CreateDelegate(d.GetType(), n, d.Method) : d;
        }
    }
}
