/*
 * Positions the orthographic camera once at startup so the bottom of its view sits at y 0.
 */
using UnityEngine;

public class UI_Camera : MonoBehaviour
{
    void Start()
    {
        transform.position = new Vector2(320f, 480f);
        // Orthographic size is half the view height, so 480 shows y 0 to 960.
        GetComponent<Camera>().orthographicSize = transform.position.y;
    }
}
