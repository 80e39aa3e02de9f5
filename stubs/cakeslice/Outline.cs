// Stand-in for the outline-effect asset's components (cakeslice.Outline, cakeslice.OutlineEffect).
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour
    {
    }

    public class OutlineEffect : MonoBehaviour
    {
        public Color lineColor0 = new Color(1f, 0f, 0f, 1f);
    }
}
