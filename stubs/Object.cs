// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject, Transform, RectTransform and the inspector attributes).
// Not Unity itself: the lifecycle and the loop that call these live in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public class Object
    {
        string objectName = string.Empty;
        internal bool isDestroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.isDestroyed;
            bool bNull = (object)b == null || b.isDestroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent);
        public static void Destroy(Object obj) => Engine.Destroy(obj);

        /// <summary>The first live component of type T on an active object, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var component in Engine.components)
            {
                if (component is T found && !component.isDestroyed && component.gameObject.activeInHierarchy) return found;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool isActive = true;

        public int layer;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        /// <summary>Every object gets a RectTransform, so UI and scene objects are alike.</summary>
        public GameObject(string name)
        {
            this.name = name;
            Engine.gameObjects.Add(this);
            // Unity gives a new GameObject a plain Transform, and only UI objects carry a
            // RectTransform.
            transform = (Transform)AddComponent(typeof(RectTransform));
        }

        public bool activeSelf => isActive;

        public bool activeInHierarchy => isActive && !isDestroyed && (transform?.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == isActive) return;
            bool was = activeInHierarchy;
            isActive = value;
            Engine.OnActivityChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Engine.OnComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found && !component.isDestroyed) return found;
            }
            return default;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.isDestroyed).OfType<T>().ToArray();
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;
        internal int creationOrder;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool componentEnabled = true;

        public bool enabled
        {
            get => componentEnabled;
            set
            {
                if (componentEnabled == value) return;
                componentEnabled = value;
                Engine.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => componentEnabled && !isDestroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<CoroutineState> coroutines = new List<CoroutineState>();

        /// <summary>Finds the IEnumerator method by name on this behaviour and starts it.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = null;
            for (var type = GetType(); type != null && method == null; type = type.BaseType)
            {
                method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + name);
                return null;
            }
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public void StopCoroutine(string methodName)
        {
            foreach (var state in coroutines.Where(c => c.MethodName == methodName)) state.Done = true;
            coroutines.RemoveAll(c => c.Done);
        }

        public void StopAllCoroutines()
        {
            foreach (var state in coroutines) state.Done = true;
            coroutines.Clear();
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here, whereas Unity's CreateInstance also calls Awake and
        /// OnEnable on the new asset.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    /// <summary>
    /// Position, scale and rotation of an object. A world position is the parent's world position
    /// plus the local one; scale and rotation are not passed down.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 localPositionValue;
        [SerializeField] Vector3 localScaleValue = Vector3.one;
        [SerializeField] Quaternion localRotationValue;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }

        public Vector3 position
        {
            // Unity applies the parent's rotation and scale to the local position; here the world
            // position is a plain sum, so a parent at (10,0,0) with scale 2 and a child at (1,0,0)
            // give (11,0,0), where Unity gives (12,0,0).
            get => parentTransform is null ? localPositionValue : parentTransform.position + localPositionValue;
            set => localPositionValue = parentTransform is null ? value : value - parentTransform.position;
        }

        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }
        /// <summary>
        /// This returns the local rotation, while Unity's rotation is the world rotation combined
        /// through every parent.
        /// </summary>
        public Quaternion rotation { get => localRotationValue; set => localRotationValue = value; }
        public Vector3 localEulerAngles { get => localRotationValue.eulerAngles; set => localRotationValue.eulerAngles = value; }

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>Keeps the world position unless told otherwise.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, parentTransform)) return;
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
            Engine.OnActivityChanged(gameObject, wasActive);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Unity's Find also takes a path such as "a/b" through nested children; here only a direct
        /// child whose name matches exactly is found.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal void DetachAll()
        {
            parentTransform?.children.Remove(this);
            parentTransform = null;
        }
    }

    /// <summary>A transform with a size; its rect is centred on the pivot.</summary>
    public class RectTransform : Transform
    {
        [SerializeField] Vector2 sizeDeltaValue;
        [SerializeField] Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get => sizeDeltaValue; set => sizeDeltaValue = value; }
        public Vector2 pivot { get => pivotValue; set => pivotValue = value; }
        /// <summary>
        /// The size is sizeDelta alone, while Unity adds the span between the anchors, which this
        /// stub lacks; sizeDelta (100,50) with pivot (0.5,0.5) gives x -50, y -25, width 100,
        /// height 50.
        /// </summary>
        public Rect rect => new Rect(-pivotValue.x * sizeDeltaValue.x, -pivotValue.y * sizeDeltaValue.y, sizeDeltaValue.x, sizeDeltaValue.y);
    }
}
