using UnityEngine;

namespace cakeslice
{
    public class Rotate : MonoBehaviour
    {

        float timer;
        const float time = 1f;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // Turns 20 degrees per second about the world up axis.
            transform.Rotate(Vector3.up, Time.deltaTime * 20);
            timer -= Time.deltaTime;
            // timer counts down and restarts at `time` each time it falls below zero.
            if (timer < 0) {
                timer = time;
            }
        }
    }
}
