// Stand-in for the engine's input and event system: typed commands become the clicks, edits and touches a player gives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Turns typed commands into the input that the scene's buttons, fields and touches would give,
/// running one frame after each; prints each new toast.
/// </summary>
public class Runner
{
    /// <summary>
    /// Frames per game second: wait turns seconds into frames with it, and Frame sleeps 1000 / 30 =
    /// 33 ms, by integer division, while a request is under way.
    /// </summary>
    public const int Fps = 30;

    readonly TextWriter output;
    readonly Scene scene;
    /// <summary>
    /// Toasts already printed, trimmed to those still in Layer.ToastList, so a toast object that
    /// leaves and later comes back is printed again.
    /// </summary>
    readonly HashSet<CVS_Toast> toastsSeen = new HashSet<CVS_Toast>();

    /// <summary>
    /// Set by quit (or when the game quits).
    /// </summary>
    public bool Done;

    /// <summary>
    /// Print each command before its output (the Player does so for a script).
    /// </summary>
    public bool Echo;

    public Runner(TextWriter output, Scene scene = null)
    {
        this.output = output;
        // Without a scene given, works on whatever Scene.Current is at construction.
        this.scene = scene ?? Scene.Current;
    }

    /// <summary>
    /// Runs one command line.
    /// </summary>
    public void Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # do nothing at all, not even a frame.
        if (line.Length == 0 || line.StartsWith("#"))
            return;
        if (Echo)
            output.WriteLine("> " + line);
        // Splits at the first run of whitespace into the command word, matched case-insensitively,
        // and the rest of the line as its argument.
        string[] parts = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        string cmd = parts[0].ToLowerInvariant(), rest = parts.Length > 1 ? parts[1].Trim() : "";
        // Every command but wait and quit is followed by one frame; wait replaces the count, and
        // quit returns before any frame.
        int frames = 1;
        try
        {
            switch (cmd)
            {
                case "call": Call(rest); break;
                case "click": Click(rest); break;
                case "type": TypeText(rest); break;
                case "toggle": SetToggle(rest); break;
                case "slide": Slide(rest); break;
                case "tap": Tap(rest); break;
                case "press": Press(rest); break;
                case "drag": Drag(rest); break;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
                // Seconds rounded to whole frames: wait 2.5 gives 75 frames, wait 0.01 gives none,
                // and a negative time runs none.
                case "wait": frames = (int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) * Fps); break;
                case "show": Show(rest); break;
                case "quit": Done = true; return;
                default: throw new ArgumentException("unknown command '" + cmd + "' (call, click, type, toggle, slide, tap, press, drag, key, wait, show, quit)");
            }
        }
        catch (Exception e)
        {
            // Call invokes by reflection, which wraps the game's exception; unwrapping shows the
            // game's own message. A failed command still gets its frames.
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            output.WriteLine("error: " + e.Message + Where(e));
        }
        // Prints toasts the command raised itself before any frame passes.
        WatchToasts();
        for (int i = 0; i < frames; i++)
            Frame();
        // Also stops once the game has quit during these frames.
        if (PlayerLoop.Quit)
            Done = true;
    }

    static string Where(Exception e)
    {
        // Argument and format errors come from bad input and get no location; other errors name
        // the first stack line holding " in " or " at ".
        if (e is ArgumentException || e is FormatException)
            return "";
        string frame = e.StackTrace?.Split('\n').FirstOrDefault(l => l.Contains(" in ") || l.Contains(" at "));
        return frame == null ? "" : " (" + frame.Trim() + ")";
    }

    /// <summary>
    /// One frame. Frames run as fast as they can, except while a server request is under way:
    /// then each takes its 1/30 s of real time, so that the reply can come in.
    /// </summary>
    public void Frame()
    {
        // Only Net._ing decides whether a frame waits; all others run back to back.
        if (scene.Net._ing)
            System.Threading.Thread.Sleep(1000 / Fps);
        PlayerLoop.Tick();
        WatchToasts();
    }

    void WatchToasts()
    {
        // HashSet.Add is true only for a toast not yet printed; IntersectWith then forgets toasts
        // gone from the list.
        List<CVS_Toast> now = scene.Layer.ToastList.ToList();
        foreach (CVS_Toast t in now)
            if (toastsSeen.Add(t))
                output.WriteLine("toast: " + t.TXT_Msg.text);
        toastsSeen.IntersectWith(now);
    }

    // ---- objects by path ----

    /// <summary>
    /// A path of names from a root ("CVS_MapSelect/ScrollOpti/0"); a name not found among the
    /// children is looked for deeper down.
    /// </summary>
    public GameObject Find(string path, Transform from = null)
    {
        // The first name is a scene root, or failing that any object under one, unless a starting
        // transform is given; each later name is a direct child first, else the shallowest
        // descendant. On a miss the error lists what exists at that level.
        string[] names = path.Trim('/').Split('/');
        Transform cur = from;
        for (int i = 0; i < names.Length; i++)
        {
            Transform next = cur == null ? FindRoot(names[0]) : Child(cur, names[i]) ?? Descendant(cur, names[i]);
            if (next == null)
            {
                string at = cur == null ? "the scene" : "'" + PathOf(cur) + "'";
                IEnumerable<string> have = cur == null ? scene.Roots.Select(r => r.name) : Children(cur).Select(c => c.name);
                throw new ArgumentException(string.Format("no object '{0}' in {1}; there are: {2}", names[i], at, string.Join(", ", have)));
            }
            cur = next;
        }
        return cur.gameObject;
    }

    Transform FindRoot(string name)
    {
        // Destroyed roots are skipped by the truth test, and an exact root name wins over any
        // deeper match.
        GameObject root = scene.Roots.FirstOrDefault(r => r && r.name == name);
        if (root != null)
            return root.transform;
        // Pooled and made objects live at the top too; reach them through a component of theirs.
        foreach (GameObject r in scene.Roots)
        {
            // Roots are searched in order, each breadth-first, so the first root holding the name
            // wins even if another holds it nearer the top.
            Transform t = r ? Descendant(r.transform, name) : null;
            if (t != null)
                return t;
        }
        return null;
    }

    /// <summary>
    /// Copied into a list, so callers get the children as they were when asked.
    /// </summary>
    static IEnumerable<Transform> Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild).ToList();

    static Transform Child(Transform t, string name) => Children(t).FirstOrDefault(c => c.name == name);

    /// <summary>
    /// Breadth-first, so the shallowest match wins, and among equals the one earlier in child
    /// order.
    /// </summary>
    static Transform Descendant(Transform t, string name)
    {
        Queue<Transform> q = new Queue<Transform>(Children(t));
        while (q.Count > 0)
        {
            Transform c = q.Dequeue();
            if (c.name == name)
                return c;
            foreach (Transform cc in Children(c))
                q.Enqueue(cc);
        }
        return null;
    }

    /// <summary>
    /// Names from the root down joined by slashes, so the result can be handed back to Find.
    /// </summary>
    public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    T Need<T>(string path) where T : Component
    {
        GameObject go = Find(path);
        T c = go.GetComponent<T>();
        // The object exists but lacks the component; the error names both.
        if (c == null)
            throw new ArgumentException(string.Format("'{0}' has no {1}", path, typeof(T).Name));
        return c;
    }

    /// <summary>
    /// What a touch would reach: shown, and not under a group that lets touches through.
    /// </summary>
    static void Reachable(Component c, string path)
    {
        // Checks run in order: hidden, then off the screen, then under a group that lets touches
        // through; the first to fail is reported.
        if (!c.gameObject.activeInHierarchy)
            throw new ArgumentException("'" + path + "' is not shown");
        // A list's cell a player scrolls into view; the rest must be on the screen.
        bool inList = false;
        Transform through = null;
        // Walks from the object up to its root; through keeps the nearest group with
        // blocksRaycasts off.
        for (Transform t = c.transform; t != null; t = t.parent)
        {
            inList |= t.GetComponent<ScrollOptimization>() != null;
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (through == null && g != null && !g.blocksRaycasts)
                through = t;
        }
        Vector3 p = c.transform.position;
        // Only a UI object outside any list, under a root canvas whose worldCamera is not
        // Camera.main, is held to 0–640 by 0–960 with one pixel of slack on each side, e.g. x =
        // 650 fails.
        if (!inList && c.transform is RectTransform && c.transform.root.GetComponent<Canvas>() is Canvas cv && cv.worldCamera != Camera.main && (p.x < -1 || p.x > 641 || p.y < -1 || p.y > 961))
            throw new ArgumentException("'" + path + "' is off the screen now, at " + Fmt(p));
        if (through != null)
            throw new ArgumentException("'" + path + "' does not take touches now (" + through.name + " lets them through)");
    }

    // ---- commands ----

    void Click(string path)
    {
        Button b = Need<Button>(path);
        Reachable(b, path);
        // The click goes straight to onClick; no pointer events are sent.
        b.onClick.Invoke();
    }

    static (string, string) Split2(string rest, string usage)
    {
        // The first word and the trimmed rest; with only one word the usage is thrown.
        string[] p = rest.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length < 2)
            throw new ArgumentException("usage: " + usage);
        return (p[0], p[1].Trim());
    }

    void TypeText(string rest)
    {
        // Only the path is required: "type PATH" alone empties the field. Inner spaces of the text
        // are kept, while leading ones are lost in the split.
        string[] p = rest.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0)
            throw new ArgumentException("usage: type PATH TEXT");
        string text = p.Length > 1 ? p[1] : "";
        InputField f = Need<InputField>(p[0]);
        Reachable(f, p[0]);
        // The text is set before onEndEdit fires, so handlers reading the field get the new value,
        // as after a finished edit.
        f.text = text;
        f.onEndEdit.Invoke(text);
    }

    void SetToggle(string rest)
    {
        (string path, string v) = Split2(rest, "toggle PATH on|off");
        Toggle t = Need<Toggle>(path);
        Reachable(t, path);
        t.isOn = ParseBool(v);
    }

    void Slide(string rest)
    {
        (string path, string v) = Split2(rest, "slide PATH VALUE");
        Slider s = Need<Slider>(path);
        Reachable(s, path);
        // Invariant culture, so the decimal separator is always a dot.
        s.value = float.Parse(v, CultureInfo.InvariantCulture);
    }

    static bool ParseBool(string v)
    {
        // Case-insensitive; anything outside the four pairs is an error rather than false.
        switch (v.ToLowerInvariant())
        {
            case "on": case "true": case "1": case "yes": return true;
            case "off": case "false": case "0": case "no": return false;
        }
        throw new ArgumentException("expected on or off, not '" + v + "'");
    }

    /// <summary>
    /// Where a scene object shows on the screen: the top of its box for a tile, else its position;
    /// a UI object's position is already in screen pixels.
    /// </summary>
    Vector2 ScreenPoint(GameObject go)
    {
        if (go.transform is RectTransform)
            return new Vector2(go.transform.position.x, go.transform.position.y);
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null)
            return scene.MainCamera.WorldToScreenPoint(go.transform.position);
        // The visible part of its top: the middle, or else towards the back where a raised tile in
        // front does not hide it.
        Vector2 first = new Vector2(0, 0);
        // Seven candidates on the box's top face, as fractions of its width (xs) and depth (zs)
        // from the centre: the centre first, then points nearer the back edge, 0.48 of the depth
        // being almost at it.
        float[] xs = { 0, 0, -0.35f, 0.35f, 0, -0.45f, 0.45f }, zs = { 0, 0.35f, 0.4f, 0.4f, 0.48f, 0.48f, 0.48f };
        for (int i = 0; i < xs.Length; i++)
        {
            Vector3 top = go.transform.TransformPoint(box.center + new Vector3(box.size.x * xs[i], box.size.y / 2, box.size.z * zs[i]));
            Vector2 p = scene.MainCamera.WorldToScreenPoint(top);
            if (i == 0)
                first = p;
            // A candidate counts only if the camera's ray through it hits this object first, not a
            // tile in front.
            if (Physics.Raycast(scene.MainCamera.ScreenPointToRay(p), out RaycastHit hit) && hit.transform == go.transform)
                return p;
        }
        // No candidate was visible, so the centre of the top is used anyway.
        return first;
    }

    void Tap(string path)
    {
        GameObject go = Find(path);
        Vector2 p = ScreenPoint(go);
        // These checks only print a note; the tap itself is always sent to TouchInput, locked or
        // not.
        if (scene.TouchInput.TouchLock)
            output.WriteLine("tap: touch is locked");
        else if (!Physics.Raycast(Camera.main.ScreenPointToRay(p), out RaycastHit hit))
            output.WriteLine("tap: the touch at " + Fmt(p) + " reaches nothing" + (go.activeInHierarchy ? "" : " (" + path + " is not shown)"));
        else if (hit.transform != go.transform)
            output.WriteLine("tap: the touch at " + Fmt(p) + " reaches " + PathOf(hit.transform) + ", not " + path);
        scene.TouchInput.Tap(p);
    }

    /// <summary>
    /// A bottom icon by name (Egg, Skill_1, Skill_2, Skill_3) or by path.
    /// </summary>
    RectTransform Pick(string name)
    {
        DragPick dp = scene.DragPick;
        // Looked up among the pickable icons by name, then the skill cells, and only then as a
        // path through Find.
        RectTransform rt = dp._pickList.FirstOrDefault(r => r.name == name)
            ?? dp._Cell_Skill.Where(c => c.name == name).Select(c => (RectTransform)c.transform).FirstOrDefault();
        if (rt == null)
            rt = Find(name).transform as RectTransform;
        if (rt == null)
            throw new ArgumentException("'" + name + "' is not a UI object");
        // Checked after the lookup, so a bad name is reported before a hidden game screen.
        if (!dp.gameObject.activeInHierarchy)
            throw new ArgumentException("the game screen (CVS_UI) is not shown");
        Reachable(rt, name);
        return rt;
    }

    /// <summary>
    /// Carries only a position, with no button, delta or press data.
    /// </summary>
    static PointerEventData At(Vector2 p) => new PointerEventData { position = p };

    void Press(string name)
    {
        Vector2 p = Pick(name).position;
        // A press is a down then a click at the icon's position, with no drag and no frame
        // between.
        scene.DragPick.OnPointerDown(At(p));
        scene.DragPick.OnPointerClick(At(p));
    }

    void Drag(string rest)
    {
        (string name, string path) = Split2(rest, "drag PICK PATH");
        Vector2 from = Pick(name).position;
        Vector2 to = ScreenPoint(Find(path));
        DragPick dp = scene.DragPick;
        dp.OnPointerDown(At(from));
        dp.OnBeginDrag(At(from));
        const int steps = 10;
        // Twelve moves, one frame each: i / 10 of the way for i up to 10, then two more at the
        // target, e.g. i = 5 is halfway; the frames let the game see the motion before the drag
        // ends.
        for (int i = 1; i <= steps + 2; i++)
        {
            dp.OnDrag(At(from + (to - from) * (Math.Min(i, steps) / (float)steps)));
            Frame();
        }
        dp.OnEndDrag(At(to));
    }

    // ---- call and show ----

    /// <summary>
    /// The scene's component of that type, shown ones first.
    /// </summary>
    Component FindComponent(string typeName)
    {
        Type type = GameType(typeName);
        // Every root's tree in pre-order, hidden objects included; a shown component is preferred,
        // then any, then FindObjectOfType.
        List<Component> all = scene.Roots.Where(r => r).SelectMany(r => All(r.transform)).Select(t => t.GetComponent(type)).Where(c => c != null).ToList();
        Component c = all.FirstOrDefault(x => x.gameObject.activeInHierarchy) ?? all.FirstOrDefault() ?? (Component)UnityEngine.Object.FindObjectOfType(type);
        if (c == null)
            throw new ArgumentException("no " + typeName + " in the scene");
        return c;
    }

    /// <summary>
    /// Pre-order: the object itself, then each child's subtree in child order.
    /// </summary>
    static IEnumerable<Transform> All(Transform t) => new[] { t }.Concat(Children(t).SelectMany(All));

    /// <summary>
    /// Filled on first use and kept from then on.
    /// </summary>
    static List<Type> componentTypes;

    /// <summary>
    /// Every concrete component type of the game and the stand-ins.
    /// </summary>
    static List<Type> ComponentTypes()
    {
        // Distinct drops an assembly listed twice; abstract and open generic types are left out.
        return componentTypes ??= new[] { typeof(CVS_UI).Assembly, typeof(GameObject).Assembly, typeof(HCamera).Assembly }.Distinct()
            .SelectMany(a => a.GetTypes()).Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition).ToList();
    }

    static Type GameType(string name)
    {
        // Matches the short or the full name; where two types share a short name, the first found
        // wins.
        Type t = ComponentTypes().FirstOrDefault(x => x.Name == name || x.FullName == name);
        if (t == null)
            throw new ArgumentException("no component type '" + name + "'");
        return t;
    }

    void Call(string rest)
    {
        // Arguments are split on whitespace, so no single argument can contain a space.
        string[] words = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // The last dot splits type from method, so a namespaced type can be named by its full
        // name.
        int dot = words.Length > 0 ? words[0].LastIndexOf('.') : -1;
        if (dot < 0)
            throw new ArgumentException("usage: call Type.Method [args]");
        Component c = FindComponent(words[0].Substring(0, dot));
        string method = words[0].Substring(dot + 1);
        string[] args = words.Skip(1).ToArray();
        // Public instance methods of that name whose parameter count fits the arguments, optional
        // ones counted; the one with fewest parameters wins, e.g. with Bar(int) and Bar(int, bool
        // = false), "Bar 3" picks Bar(int).
        MethodInfo mi = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(m => m.Name == method && args.Length <= m.GetParameters().Length && args.Length >= m.GetParameters().Count(p => !p.IsOptional))
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
        if (mi == null)
            throw new ArgumentException(string.Format("{0} has no public {1} taking {2} argument(s)", c.GetType().Name, method, args.Length));
        ParameterInfo[] ps = mi.GetParameters();
        object[] values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType, c.transform) : ps[i].DefaultValue;
        object result = mi.Invoke(c, values);
        // Void methods print nothing; any other result is printed through Fmt after "=> ".
        if (mi.ReturnType != typeof(void))
            output.WriteLine("=> " + Fmt(result));
    }

    object Convert(string s, Type type, Transform near)
    {
        // Strings pass as they are, bools through ParseBool, enums by name case-insensitively and
        // primitives in invariant culture; any other type that is not an engine object is refused.
        if (type == typeof(string))
            return s;
        if (type == typeof(bool))
            return ParseBool(s);
        if (type.IsEnum)
            return Enum.Parse(type, s, true);
        if (type.IsPrimitive)
            return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            // An object by name or path: under the called component first, then anywhere.
            GameObject go;
            // Tried under the called component first, then from the scene roots; only an argument
            // error from the first try falls through to the second.
            try
            {
                go = Find(s, near);
            }
            catch (ArgumentException)
            {
                go = Find(s);
            }
            if (type == typeof(GameObject))
                return go;
            // For a component type, the object found must carry that component.
            Component c = go.GetComponent(type);
            if (c == null)
                throw new ArgumentException(string.Format("'{0}' has no {1}", s, type.Name));
            return c;
        }
        throw new ArgumentException("cannot pass '" + s + "' as " + type.Name);
    }

    void Show(string what)
    {
        // "Time" is the one special word; anything else is a path or a component type name.
        if (what == "Time")
        {
            output.WriteLine(string.Format("Time: time = {0}, timeScale = {1}", Fmt(Time.time), Fmt(Time.timeScale)));
            return;
        }
        List<Component> comps = new List<Component>();
        GameObject go;
        // A path if it has a slash, names a root or names no known component type, so a root named
        // like a type is still read as a path.
        bool isPath = what.Contains('/') || scene.Roots.Any(r => r && r.name == what) || !ComponentTypes().Any(t => t.Name == what);
        if (isPath)
        {
            go = Find(what);
            // Each known type is asked for in turn; Distinct removes a component found through
            // several types, and the Transform is left out.
            comps.AddRange(ComponentTypes().Select(go.GetComponent).Where(x => x != null && !(x is Transform)).Distinct());
        }
        else
        {
            // By type: just the component FindComponent prefers, on whichever object holds it.
            comps.Add(FindComponent(what));
            go = comps[0].gameObject;
        }
        Vector3 at = go.transform.position;
        // The scale is printed only when it is not (1, 1, 1).
        output.WriteLine(PathOf(go.transform) + (go.activeInHierarchy ? " (shown)" : " (hidden)") + " at " + Fmt(at) + (go.transform.localScale == Vector3.one ? "" : " scale " + Fmt(go.transform.localScale)));
        if (isPath)
        {
            // Only a path lists children, at most 40 by name with the total after; a child's own
            // hidden flag is shown, not its parents'.
            List<string> children = Children(go.transform).Select(c => c.name + (c.gameObject.activeSelf ? "" : " (hidden)")).ToList();
            if (children.Count > 0)
                output.WriteLine("  children: " + string.Join(", ", children.Take(40)) + (children.Count > 40 ? ", ... (" + children.Count + ")" : ""));
        }
        foreach (Component c in comps)
        {
            // The engine's own parts in a line; the game's (and outside code's) field by field.
            if (c.GetType().Namespace != null && c.GetType().Namespace.StartsWith("UnityEngine") && !(c is Animator))
            {
                output.WriteLine("  " + c.GetType().Name + (c is Behaviour eb && !eb.enabled ? " (disabled): " : ": ") + string.Join(", ", Fields(c)));
                continue;
            }
            output.WriteLine("  " + c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled):" : ":"));
            foreach (string l in Fields(c))
                output.WriteLine("    " + l);
        }
    }

    static IEnumerable<string> Fields(object o)
    {
        // Text, InputField, Toggle and Slider are reduced to the one value they show.
        if (o is Text t)
        {
            yield return "text = " + Fmt(t.text);
            yield break;
        }
        if (o is InputField f)
        {
            yield return "text = " + Fmt(f.text);
            yield break;
        }
        if (o is Toggle tg)
        {
            yield return "isOn = " + tg.isOn;
            yield break;
        }
        if (o is Slider sl)
        {
            yield return "value = " + Fmt(sl.value);
            yield break;
        }
        // From the object's own type up to, but not including, MonoBehaviour, Behaviour or
        // Component: the public fields and properties declared at each level, the most derived
        // first.
        for (Type type = o.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
        {
            foreach (FieldInfo fi in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                yield return fi.Name + " = " + Fmt(fi.GetValue(o));
            foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                if (pi.GetIndexParameters().Length == 0 && pi.CanRead && pi.DeclaringType.Namespace != "UnityEngine")
                    yield return pi.Name + " = " + Fmt(pi.GetValue(o));
        }
    }

    /// <summary>
    /// Texts as their text, objects as shown or hidden, numbers, list counts.
    /// </summary>
    public static string Fmt(object v, int depth = 0)
    {
        // Cases are tried in order: the destroyed-object case comes before the UI ones so a
        // destroyed object prints null, and specific engine types come before Behaviour, Component
        // and Object.
        switch (v)
        {
            case null: return "null";
            case string s: return "\"" + s + "\"";
            // At most three decimals with trailing zeros dropped: 1.23456 prints 1.235, and 2
            // prints 2.
            case float x: return x.ToString("0.###", CultureInfo.InvariantCulture);
            case double d: return d.ToString("0.###", CultureInfo.InvariantCulture);
            case Vector2 v2: return "(" + Fmt(v2.x) + ", " + Fmt(v2.y) + ")";
            case Vector3 v3: return "(" + Fmt(v3.x) + ", " + Fmt(v3.y) + ", " + Fmt(v3.z) + ")";
            case UnityEngine.Object o when !o: return "null";
            case Text t: return "\"" + t.text + "\"";
            case InputField f: return "\"" + f.text + "\"";
            case Toggle tg: return tg.isOn ? "on" : "off";
            case Slider sl: return Fmt(sl.value);
            case Image im: return "image fill " + Fmt(im.fillAmount) + (im.color.a < 1 ? " alpha " + Fmt(im.color.a) : "") + (im.gameObject.activeInHierarchy ? " shown" : " hidden");
            case CanvasGroup cg: return "alpha " + Fmt(cg.alpha);
            case AudioSource au: return "volume " + Fmt(au.volume) + ", clip " + Fmt(au.clip) + ", last played " + Fmt(au.lastPlayed);
            case GameObject g: return g.name + (g.activeInHierarchy ? " shown" : " hidden");
            case Behaviour b: return b.name + (b.gameObject.activeInHierarchy ? (b.enabled ? " shown" : " disabled") : " hidden");
            case Component c: return c.name + (c.gameObject.activeInHierarchy ? " shown" : " hidden");
            case UnityEngine.Object o: return o.name;
            case ICollection col: return col.Count + " item(s)" + Items(col);
        }
        Type type = v.GetType();
        // A class from the game's own assembly is expanded once into its public fields and
        // properties; values inside print at depth 1 and are not expanded again.
        if (type.Assembly == typeof(CVS_UI).Assembly && type.IsClass && depth < 1)
            return "{" + string.Join(", ", type.GetFields().Select(f => f.Name + "=" + Fmt(f.GetValue(v), depth + 1))
                .Concat(type.GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name + "=" + Fmt(p.GetValue(v), depth + 1)))) + "}";
        // Other structs are shown by their public fields; primitives, enums and anything else fall
        // back to ToString.
        if (type.IsValueType && !type.IsPrimitive && !type.IsEnum)
            return "{" + string.Join(", ", type.GetFields().Select(f => f.Name + "=" + Fmt(f.GetValue(v)))) + "}";
        return v.ToString();
    }

    static string Items(ICollection col)
    {
        // Only a collection of 1 to 8 items is listed, and only if every item is null, a value, a
        // string or an engine object, e.g. two GameObjects A and B give "2 item(s): A, B".
        if (col.Count == 0 || col.Count > 8)
            return "";
        StringBuilder sb = new StringBuilder(": ");
        foreach (object o in col)
        {
            if (!(o == null || o is ValueType || o is string || o is UnityEngine.Object))
                return "";
            // A live engine object prints by name; a destroyed one goes through Fmt and prints
            // null.
            sb.Append(o is UnityEngine.Object uo && uo ? uo.name : Fmt(o)).Append(", ");
        }
        // Drops the trailing ", ".
        return sb.ToString(0, sb.Length - 2);
    }
}
