/*
 * Each time it is enabled, returns itself to the pool under "Blood_Particle" four seconds later.
 */
using UnityEngine;

public class Blood_Particle : MonoBehaviour
{
    void OnEnable() {
        Invoke("DestroyParticle", 4f);
    }

    void DestroyParticle() {
        Singleton<MN_ObjectPool>.Instance.PushToPool("Blood_Particle", gameObject, null);
    }
}
