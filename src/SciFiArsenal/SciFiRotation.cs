/*
 * Spins the object every frame by rotateVector degrees per second about each axis, in local or
 * world space as rotateSpace selects; the default zero vector leaves it still.
 */
using UnityEngine;

namespace SciFiArsenal
{
    public class SciFiRotation : MonoBehaviour
    {

        [Header("Rotate axises by degrees per second")]
        public Vector3 rotateVector = Vector3.zero;

        public spaceEnum rotateSpace;
        public enum spaceEnum { Local, World };

        void Start()
        {

        }

        void Update()
        {

            if (rotateSpace == spaceEnum.Local)
                transform.Rotate(rotateVector * Time.deltaTime);

            if (rotateSpace == spaceEnum.World)
                transform.Rotate(rotateVector * Time.deltaTime, Space.World);

        }

    }
}
