using UnityEngine;
using UnityEngine.Events;

namespace BicUtil.TouchNotifier
{
    /// <summary>
    /// Raises the touches it is given, in the board's coordinates.
    /// </summary>
    public class TouchNotifier : MonoBehaviour
    {
        public UnityEvent<Vector2> OnTouchDown = new UnityEvent<Vector2>();
        public UnityEvent<Vector2> OnTouchMove = new UnityEvent<Vector2>();
        public UnityEvent<Vector2> OnTouchUp = new UnityEvent<Vector2>();
    }
}
