using UnityEngine;

public class Boss : MonoBehaviour 
{

    private Animation _ani;

    // Use this for initialization
    void Start () 
    {
        _ani = GetComponent<Animation>();
        // Plays the default clip of the Animation component, which must be on this object.
        _ani.Play();
	}
}
