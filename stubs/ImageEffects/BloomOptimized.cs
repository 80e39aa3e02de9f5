// Stand-in for the standard assets' bloom image effect (UnityStandardAssets.ImageEffects.BloomOptimized).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
    }
}
