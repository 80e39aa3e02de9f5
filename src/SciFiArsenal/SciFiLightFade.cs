using UnityEngine;

namespace SciFiArsenal
{
    /// <summary>
    /// Fades the attached light to zero over life seconds, then destroys the object if
    /// killAfterLife is set.
    /// </summary>
    public class SciFiLightFade : MonoBehaviour
    {

        Light li;
        float initIntensity;

        [Header("Seconds to dim the light")]
        public float life = 0.2f;
        public bool killAfterLife = true;

        void Start()
        {
            if (gameObject.GetComponent<Light>())
            {
                li = gameObject.GetComponent<Light>();
                initIntensity = li.intensity;
            }
            else
                print("No light object found on " + gameObject.name);
        }

        void Update()
        {

            if (gameObject.GetComponent<Light>())
            {

                // With life 0.2 and 0.02 s frames, each frame removes a tenth of the start
                // intensity, so it reaches zero after about ten frames.
                li.intensity -= initIntensity * (Time.deltaTime / life);

                if (killAfterLife)
                    if (li.intensity <= 0)
                        Destroy(gameObject);

            }

        }

    }
}
