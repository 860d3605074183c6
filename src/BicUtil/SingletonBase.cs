using UnityEngine;

namespace BicUtil.SingletonBase
{
    /// <summary>
    /// Instance is the one in the scene, or one made on demand on a new GameObject when there is
    /// none; a destroyed one is not reused.
    /// </summary>
    public class MonoBehaviourHardBase<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }
    }

    /// <summary>
    /// Instance is the last one that woke; null until one wakes. A subclass with its own Awake
    /// must call base.Awake().
    /// </summary>
    public class MonoBehaviourSoftBase<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; private set; }

        protected void Awake()
        {
            Instance = this as T;
        }
    }
}
