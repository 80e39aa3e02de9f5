// Stand-in for the touch-camera asset's camera (HCamera; global namespace, as DragPick reaches it without a using).
using UnityEngine;

public class HCamera : MonoBehaviour
{
    public static HCamera Instance;

    void Awake()
    {
        Instance = this;
    }

    // A scene object is being dragged, so the camera must not pan with this touch; this camera never pans.
    public void OnDragSceneObject()
    {
    }
}
