// Stand-in for the engine's Transform, RectTransform and RectTransformUtility (UnityEngine).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t.parentT)
                p = t.localPosition + t.localRotation * Vector3.Scale(t.localScale, p);
            return p;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null)
                p = parentT.InverseTransformPoint(p);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // The same parent changes nothing, not even the child's place among its siblings.
            if (p == parentT)
                return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = null;
            if (p != null)
                Attach(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            gameObject.Refresh();
        }
        internal void Attach(Transform p)
        {
            parentT = p;
            p.children.Add(this);
        }
        internal void Detach()
        {
            parentT?.children.Remove(this);
            parentT = null;
        }

        /// <summary>
        /// A root object is left where it is; Unity reorders roots within the scene.
        /// </summary>
        public void SetAsLastSibling()
        {
            if (parentT == null)
                return;
            parentT.children.Remove(this);
            parentT.children.Add(this);
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
                localRotation = localRotation * q;
            else
                rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        // AddComponent<RectTransform>: the object's Transform is replaced by a RectTransform in its place.
        internal RectTransform ReplaceWithRect()
        {
            RectTransform r = new RectTransform { gameObject = gameObject, localPosition = localPosition, localRotation = localRotation, localScale = localScale };
            r.parentT = parentT;
            if (parentT != null)
                parentT.children[parentT.children.IndexOf(this)] = r;
            foreach (Transform c in children)
            {
                c.parentT = r;
                r.children.Add(c);
            }
            children.Clear();
            gameObject.components[0] = r;
            destroyed = true;
            return r;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
    }

    public static class RectTransformUtility
    {
        // The UI is laid out in screen pixels: the rect is the object's position plus or minus half its (scaled) size.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            // Pivot and rotation are ignored, so the box is axis-aligned and centred on position;
            // Unity tests the rect's own corners, placed from its pivot and rotated with it.
            Vector3 p = rect.position, s = rect.lossyScale;
            float hw = System.Math.Abs(rect.sizeDelta.x * s.x) / 2, hh = System.Math.Abs(rect.sizeDelta.y * s.y) / 2;
            return screenPoint.x >= p.x - hw && screenPoint.x <= p.x + hw && screenPoint.y >= p.y - hh && screenPoint.y <= p.y + hh;
        }
    }
}
