// Stand-in for the engine's frame loop and runtime services (UnityEngine: Time, coroutines, Input, Debug, Application, PlayerPrefs, Resources).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    // The host's handle on the engine: one Tick is one frame of 1/30 s real time.
    public static class PlayerLoop
    {
        public static event Action OnUpdate;
        public static event Action OnReset;
        public static bool Quit;

        internal static bool loading;
        internal static int frame;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> doomed = new List<Object>();

        // Objects made until EndScene get no Awake/OnEnable; EndScene gives them all Awake, then all OnEnable.
        public static void BeginScene() => loading = true;
        public static void EndScene()
        {
            loading = false;
            List<GameObject> roots = GameObject.all.Where(g => g.transform.parent == null && g.InScene).ToList();
            foreach (MonoBehaviour m in roots.SelectMany(Tree).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                if (!m.awoken && !m.destroyed && m.gameObject.activeInHierarchy)
                {
                    m.awoken = true;
                    m.Call("Awake");
                }
            foreach (GameObject g in roots)
                g.Refresh();
        }

        static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));

        public static void Tick()
        {
            frame++;
            // Each Tick advances time by a fixed 1/30 s times timeScale, not the measured frame
            // time Unity uses. At timeScale 0.5 a Tick adds about 0.0167 s, and at 0 time stands
            // still.
            Time.deltaTime = Time.timeScale / 30f;
            Time.time += Time.deltaTime;
            Input.NextFrame();
            behaviours.RemoveAll(b => b.destroyed);
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.live && !b.started && !b.destroyed)
                {
                    b.started = true;
                    if (b.Call("Start") is IEnumerator e)
                        b.StartCoroutine(e);
                }
            // Update is the only per-frame message sent; LateUpdate and FixedUpdate, which Unity
            // also calls, are never called here.
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.live && b.started && !b.destroyed)
                    b.Call("Update");
            foreach (var inv in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToArray())
            {
                invokes.Remove(inv);
                if (!inv.owner.destroyed)
                    inv.owner.Call(inv.method);
            }
            foreach (Coroutine c in routines.ToArray())
                if (!c.done && c.Ready())
                    c.Step();
            OnUpdate?.Invoke();
            Input.EndFrame();
            while (doomed.Count > 0)
            {
                Object o = doomed[0];
                doomed.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj && !doomed.Contains(obj))
                doomed.Add(obj);
        }

        /// <summary>
        /// Destroying runs OnDisable where a behaviour was live but never OnDestroy, which Unity
        /// calls on each destroyed behaviour that had been awoken.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject g)
            {
                bool wasActive = g.activeInHierarchy;
                g.transform.Detach();
                // Detached from its parent, the object is a root in the scene; OnDisable runs for what was active.
                if (wasActive)
                    g.SetActive(false);
                foreach (GameObject d in Tree(g).ToList())
                    Kill(d);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour m && m.live)
                {
                    m.live = false;
                    m.Call("OnDisable");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                Forget(c);
            }
            else if (!(obj is Component))
                obj.destroyed = true;
        }

        static void Kill(GameObject g)
        {
            foreach (Component c in g.components)
            {
                c.destroyed = true;
                Forget(c);
            }
            g.destroyed = true;
            GameObject.all.Remove(g);
        }

        static void Forget(Component c)
        {
            foreach (Coroutine r in routines.Where(r => r.owner == c).ToArray())
                r.Stop();
            invokes.RemoveAll(i => i.owner == c);
        }

        // Destroys every object and clears timers, coroutines, invokes, time, keys and the PlayerPrefs cache.
        public static void Reset()
        {
            foreach (GameObject g in GameObject.all.ToArray())
                Kill(g);
            behaviours.Clear();
            routines.Clear();
            invokes.Clear();
            doomed.Clear();
            loading = false;
            Quit = false;
            frame = 0;
            Time.time = Time.deltaTime = 0;
            Time.timeScale = 1;
            Input.Clear();
            PlayerPrefs.Unload();
            OnReset?.Invoke();
        }
    }

    public static class Time
    {
        public static float time, deltaTime;
        public static float timeScale = 1;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal bool done;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int waitFrame;
        float waitUntil;

        internal bool Ready()
        {
            if (wait is WWW w)
                return w.isDone;
            if (wait is Coroutine c)
                return c.done;
            if (wait is WaitForSeconds)
                return Time.time >= waitUntil;
            return PlayerLoop.frame > waitFrame;
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                    return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        Stop();
                    continue;
                }
                if (top.Current is IEnumerator inner)
                {
                    stack.Push(inner);
                    continue;
                }
                wait = top.Current;
                waitFrame = PlayerLoop.frame;
                if (wait is WaitForSeconds s)
                    waitUntil = Time.time + s.seconds;
                return;
            }
        }

        internal void Stop()
        {
            done = true;
            PlayerLoop.routines.Remove(this);
        }
    }

    public enum KeyCode
    {
        Escape = 27, K = 107
    }

    public static class Input
    {
        static HashSet<KeyCode> next = new HashSet<KeyCode>(), now = new HashSet<KeyCode>();

        // Host: the key is down (GetKeyDown true) during the next frame only.
        public static void PressKey(KeyCode key) => next.Add(key);
        public static bool GetKeyDown(KeyCode key) => now.Contains(key);

        internal static void NextFrame()
        {
            (now, next) = (next, now);
            next.Clear();
        }
        internal static void EndFrame() => now.Clear();
        internal static void Clear()
        {
            now.Clear();
            next.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception e) => Console.Error.WriteLine(e);
    }

    public static class Application
    {
        public static string dataPath = AppContext.BaseDirectory;
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "save");
        /// <summary>
        /// Tick doesn't read this and steps 1/30 s per frame whatever it holds, while Unity paces
        /// frames by it.
        /// </summary>
        public static int targetFrameRate = -1;
        public static void Quit() => PlayerLoop.Quit = true;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 640;
        public static int height { get; private set; } = 960;
        /// <summary>
        /// The new size takes effect at once and full is ignored; Unity applies a resolution change
        /// only after the current frame ends and switches full screen as asked.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class SystemInfo
    {
        // One id per save folder: made once and kept in the save folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device_id");
                if (File.Exists(file))
                    return File.ReadAllText(file).Trim();
                Directory.CreateDirectory(Application.persistentDataPath);
                string id = Guid.NewGuid().ToString("N");
                File.WriteAllText(file, id);
                return id;
            }
        }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.json; every Set writes the file.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        internal static void Unload() => values = null;

        static void Set(string key, char type, string value)
        {
            Values[key] = type + value;
            Write();
        }
        static string Get(string key, char type) => Values.TryGetValue(key, out string v) && v[0] == type ? v.Substring(1) : null;

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, 'f') is string s ? float.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    // Loads from <app folder>/Resources: a TextAsset from <path>.xml, an AudioClip from <path>.wav.
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load<Object>(path);
        public static T Load<T>(string path) where T : Object
        {
            string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            // Only a .xml file is found as a TextAsset; Unity also loads .txt, .json, .bytes and
            // other text extensions.
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && File.Exists(baseName + ".xml"))
                return (T)Cached(baseName + ".xml", () => new TextAsset(File.ReadAllText(baseName + ".xml")));
            if (typeof(T).IsAssignableFrom(typeof(AudioClip)) && File.Exists(baseName + ".wav"))
                return (T)Cached(baseName + ".wav", () => new AudioClip());
            return null;
        }

        static Object Cached(string file, Func<Object> make)
        {
            if (!cache.TryGetValue(file, out Object o))
            {
                cache[file] = o = make();
                o.name = Path.GetFileNameWithoutExtension(file);
            }
            return o;
        }
    }
}
