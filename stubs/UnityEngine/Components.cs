// Stand-in for the engine's assets and built-in components (UnityEngine: Camera, Physics, renderers, audio, Animator, ...).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Renderer : Behaviour
    {
        public Material material;
        public Material sharedMaterial => material;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1;
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip clip;
        public bool loop;
        // What it played last (Play or PlayOneShot); there is no sound device here.
        public AudioClip lastPlayed;

        public void Play() => lastPlayed = clip;
        public void PlayOneShot(AudioClip oneShot) => lastPlayed = oneShot;
    }

    public class Animation : Behaviour
    {
        // There are no clips here: playing is recorded.
        public bool isPlaying;

        public bool Play() => isPlaying = true;
    }

    // Parameters plus host-set animation events: a trigger sends its method when its clip has played the event's
    // seconds, a bool sends it every that many seconds while true; the clip plays at the float "speed" (1 when unset).
    public class Animator : MonoBehaviour
    {
        [Serializable]
        internal class AnimEvent
        {
            public string parameter, method;
            public float seconds;
            [NonSerialized] internal float left = -1;
        }

        internal List<AnimEvent> events = new List<AnimEvent>();
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
        public string state = "";

        public void AddEvent(string parameter, float seconds, string method) => events.Add(new AnimEvent { parameter = parameter, seconds = seconds, method = method });

        public void SetTrigger(string name)
        {
            foreach (AnimEvent e in events)
                if (e.parameter == name)
                    e.left = e.seconds;
        }
        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            foreach (AnimEvent e in events)
                if (e.parameter == name && value != was)
                    e.left = value ? e.seconds : -1;
        }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        // Jumping to a state drops the clip events still pending; those of a bool that is on go on.
        public void Play(string stateName)
        {
            state = stateName;
            foreach (AnimEvent e in events)
                if (!GetBool(e.parameter))
                    e.left = -1;
        }

        void Update()
        {
            float speed = floats.TryGetValue("speed", out float s) ? s : 1;
            foreach (AnimEvent e in events.ToArray())
                if (e.left >= 0 && (e.left -= Time.deltaTime * speed) <= 1e-5f)
                {
                    e.left = GetBool(e.parameter) ? e.left + e.seconds : -1;
                    gameObject.SendMessage(e.method);
                }
        }

        // As the engine does, a deactivated Animator forgets its parameters and pending events.
        void OnDisable()
        {
            bools.Clear();
            floats.Clear();
            foreach (AnimEvent e in events)
                e.left = -1;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.all)
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled)
                        return c;
                return null;
            }
        }

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        float Aspect => (float)Screen.width / Screen.height;

        // Perspective: the ray from the camera through that pixel of the screen.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = pos.x / Screen.width * 2 - 1, ny = pos.y / Screen.height * 2 - 1;
            Vector3 dir = transform.rotation * new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1);
            return new Ray(transform.position, dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float sx = (p.x / (p.z * TanHalf * Aspect) + 1) / 2 * Screen.width;
            float sy = (p.y / (p.z * TanHalf) + 1) / 2 * Screen.height;
            return new Vector3(sx, sy, p.z);
        }
    }

    public class Collider : Behaviour { }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        // Hits the nearest enabled BoxCollider of an active object, as an axis-aligned box (position and lossy scale).
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity)
        {
            hit = default;
            float best = maxDistance;
            foreach (GameObject go in GameObject.all)
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components)
                {
                    if (!(c is BoxCollider box) || !box.enabled || box.destroyed)
                        continue;
                    Vector3 mid = box.transform.TransformPoint(box.center), s = box.transform.lossyScale;
                    Vector3 half = new Vector3(Math.Abs(box.size.x * s.x), Math.Abs(box.size.y * s.y), Math.Abs(box.size.z * s.z)) / 2;
                    if (Enter(ray, mid - half, mid + half, out float t) && t <= best)
                    {
                        best = t;
                        hit = new RaycastHit { collider = box, distance = t, point = ray.GetPoint(t) };
                    }
                }
            }
            return hit.collider != null;
        }

        // Slab test; a ray that starts inside the box does not hit it.
        static bool Enter(Ray ray, Vector3 min, Vector3 max, out float tEnter)
        {
            float t0 = 0, t1 = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                inside &= o[i] > lo[i] && o[i] < hi[i];
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        tEnter = 0;
                        return false;
                    }
                    continue;
                }
                float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
                t0 = Math.Max(t0, Math.Min(a, b));
                t1 = Math.Min(t1, Math.Max(a, b));
            }
            tEnter = t0;
            return !inside && t0 <= t1;
        }
    }

    public static class Gizmos
    {
        // Gizmos are drawn in the editor only; a player draws nothing.
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class AndroidJavaObject
    {
        public readonly string className;

        public AndroidJavaObject(string className) { this.className = className; }

        // There is no Java runtime here: an object field holds a stand-in object of that name.
        public T GetStatic<T>(string fieldName) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
