/*
 * Pulses the alpha of OutlineEffect's lineColor0 between 0 and 1 in an endless coroutine that
 * steps every 0.05 seconds.
 */
using UnityEngine;
using System.Collections;

namespace cakeslice
{
    public class OutlineAnimation : MonoBehaviour
    {
        private bool pingPong;
        private OutlineEffect outlineEffect;
        private float time = 0.05f;

        // Use this for initialization
        void Start()
        {
            outlineEffect = GetComponent<OutlineEffect>();
            StartCoroutine("UpdateOutline");
        }

        IEnumerator UpdateOutline()
        {
            while (true)
            {
                Color c = outlineEffect.lineColor0;
                // pingPong starts false, so alpha first falls; at 0.05 per step a full sweep from
                // 1 to 0 takes 20 steps, about one second.
                if (pingPong)
                {
                    c.a += time;
                    if (c.a >= 1)
                        pingPong = false;
                }
                else {
                    c.a -= time;
                    if (c.a <= 0)
                        pingPong = true;
                }

                c.a = Mathf.Clamp01(c.a);
                outlineEffect.lineColor0 = c;
                yield return new WaitForSeconds(time);
            }
        }
    }
}
