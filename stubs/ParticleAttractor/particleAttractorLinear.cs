// Stand-in for the particle-attractor asset's component (particleAttractorLinear).
using UnityEngine;

public class particleAttractorLinear : MonoBehaviour
{
    public Transform target;
}
