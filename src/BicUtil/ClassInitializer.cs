using UnityEngine;

namespace BicUtil.ClassInitializer
{
    /// <summary>
    /// Initialize runs once, when the object wakes; subclasses declare no Awake of their own.
    /// </summary>
    public abstract class ClassInitializerObject : MonoBehaviour
    {
        public abstract void Initialize();

        private void Awake()
        {
            Initialize();
        }
    }
}
