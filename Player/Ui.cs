// Stand-in for the engine's editor-made UI objects: small makers of UI parts for the scene built in code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small makers for the scene's objects. UI objects are RectTransforms placed in screen pixels
/// (the UI camera frames 640x960 with one world unit a pixel).
/// </summary>
public static class Ui
{
    /// <summary>
    /// Fill matches these types exactly, so a field declared as a subclass of one of them is
    /// skipped.
    /// </summary>
    static readonly HashSet<Type> plainTypes = new HashSet<Type>
    {
        typeof(Text), typeof(Image), typeof(Button), typeof(InputField), typeof(Toggle), typeof(Slider),
        typeof(CanvasGroup), typeof(GameObject), typeof(Transform), typeof(RectTransform)
    };

    public static GameObject Go(string name, Transform parent, Vector3 localPos)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.localPosition = localPos;
        return go;
    }

    /// <summary>
    /// A UI object at screen pixel (x, y) whatever its parent.
    /// </summary>
    public static RectTransform Rect(string name, Transform parent, float x, float y, float w = 100, float h = 40)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        RectTransform rt = (RectTransform)go.transform;
        rt.sizeDelta = new Vector2(w, h);
        if (parent != null)
            rt.SetParent(parent, false);
        // The world position is set after parenting, so (x,y) is an absolute pixel. For example, a
        // child at x 80 under a parent at x 320 ends with local x -240.
        rt.position = new Vector3(x, y, 0);
        return rt;
    }

    public static GameObject Panel(string name, Transform parent, bool active, float x = 320, float y = 480, float w = 640, float h = 960)
    {
        // The defaults give a full-screen 640x960 panel at the screen's centre.
        GameObject go = Rect(name, parent, x, y, w, h).gameObject;
        go.AddComponent<Image>();
        go.SetActive(active);
        return go;
    }

    public static Text Label(string name, Transform parent, float x, float y, string text = "")
    {
        Text t = Rect(name, parent, x, y, 200, 40).gameObject.AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Button Btn(string name, Transform parent, float x, float y, UnityAction onClick)
    {
        RectTransform rt = Rect(name, parent, x, y, 120, 60);
        rt.gameObject.AddComponent<Image>();
        Button b = rt.gameObject.AddComponent<Button>();
        if (onClick != null)
            b.onClick.AddListener(onClick);
        return b;
    }

    public static InputField Input(string name, Transform parent, float x, float y, UnityAction<string> onEndEdit)
    {
        RectTransform rt = Rect(name, parent, x, y, 240, 50);
        rt.gameObject.AddComponent<Image>();
        InputField f = rt.gameObject.AddComponent<InputField>();
        // The field's text label is made at the same pixel as the field.
        f.textComponent = Label("Text", rt, x, y);
        if (onEndEdit != null)
            f.onEndEdit.AddListener(onEndEdit);
        return f;
    }

    public static Toggle Tgl(string name, Transform parent, float x, float y, bool on, UnityAction<bool> onChange)
    {
        RectTransform rt = Rect(name, parent, x, y, 60, 60);
        rt.gameObject.AddComponent<Image>();
        Toggle t = rt.gameObject.AddComponent<Toggle>();
        // isOn is set before the listener is added, so the initial value never calls onChange.
        t.isOn = on;
        if (onChange != null)
            t.onValueChanged.AddListener(onChange);
        return t;
    }

    public static Material Mat(string name, float r, float g, float b, float a = 1)
    {
        return new Material { name = name, color = new Color(r, g, b, a) };
    }

    /// <summary>
    /// Gives each still-empty public (or [SerializeField]) field of a plain UI type a child object
    /// named after the field; arrays only when their length is given.
    /// </summary>
    public static void Fill(Component c, params (string field, int length)[] arrays)
    {
        // The walk goes up the base types and stops before MonoBehaviour. DeclaredOnly makes each
        // field seen exactly once.
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)))
                    continue;
                if (plainTypes.Contains(f.FieldType))
                {
                    // The cast and Unity's Object truth test treat both null and destroyed objects
                    // as empty.
                    if (!(f.GetValue(c) as UnityEngine.Object))
                        f.SetValue(c, Part(f.FieldType, f.Name, c.transform));
                }
                else if (f.FieldType.IsArray && plainTypes.Contains(f.FieldType.GetElementType()) && f.GetValue(c) == null)
                {
                    foreach ((string field, int length) a in arrays)
                    {
                        if (a.field != f.Name)
                            continue;
                        // For example, ("IMG_Star", 4) makes IMG_Star_0 to IMG_Star_3. If the same
                        // name appears twice, the last entry's array wins, but both sets of
                        // children are still made.
                        Array arr = Array.CreateInstance(f.FieldType.GetElementType(), a.length);
                        for (int i = 0; i < a.length; i++)
                            arr.SetValue(Part(f.FieldType.GetElementType(), f.Name + "_" + i, c.transform), i);
                        f.SetValue(c, arr);
                    }
                }
            }
        }
    }

    static object Part(Type type, string name, Transform parent)
    {
        // Every part sits at the parent's pixel. An InputField goes through Input to get its text
        // label. Other parts are a bare 100x40 rect, and a Button part gets no Image.
        Vector3 p = parent.position;
        if (type == typeof(InputField))
            return Input(name, parent, p.x, p.y, null);
        RectTransform rt = Rect(name, parent, p.x, p.y);
        if (type == typeof(GameObject))
            return rt.gameObject;
        if (type == typeof(Transform) || type == typeof(RectTransform))
            return rt;
        return rt.gameObject.AddComponent(type);
    }
}
