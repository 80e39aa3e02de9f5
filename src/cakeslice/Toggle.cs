using UnityEngine;

namespace cakeslice
{
    public class Toggle : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            // K switches the Outline component on this object on and off. The component must be
            // present.
            if (Input.GetKeyDown(KeyCode.K))
                GetComponent<Outline>().enabled = !GetComponent<Outline>().enabled;
        }
    }
}
