// Stand-in for the touch-camera asset's input (BitBenderGames.HTouchInputController): a tap picks what it hits.
using UnityEngine;
using UnityEngine.Events;

namespace BitBenderGames
{
    public class HTouchInputController : MonoBehaviour
    {
        public bool TouchLock;
        public UnityEvent<Transform> OnPickItem = new UnityEvent<Transform>();

        public void Tap(Vector2 screenPoint)
        {
            if (TouchLock)
                return;
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(screenPoint), out hit))
                OnPickItem.Invoke(hit.transform);
        }
    }
}
