// Stand-in for the Unity engine's player loop, plus Time, Application, Input, Debug and the
// coroutine types. The Engine class is the host side (not Unity API): the start builds a scene,
// calls LoadScene to wake it, then Step runs one frame at 60 frames a second.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>Where Debug and the stand-ins write their lines.</summary>
        public static TextWriter Output = Console.Out;

        public static bool SceneLoaded { get; private set; }
        public static bool QuitRequested { get; internal set; }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static int creationCounter;
        static int suspendWaking;
        static float fixedAccumulator;
        static bool inEndOfFrame;
        static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Wakes every component of the built scene in creation order.</summary>
        public static void LoadScene()
        {
            SceneLoaded = true;
            foreach (var component in components.ToList())
            {
                // Awake and OnEnable run in creation order here, while Unity promises no order
                // between objects.
                if (!component.isDestroyed && component.gameObject.activeInHierarchy) Wake(component);
            }
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// <summary>
        /// One frame: Start, FixedUpdate every 0.02 s of scaled time with a physics step after it,
        /// Update, coroutines, tweens, then the end of the frame.
        /// </summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            // Time.deltaTime is always 1/60 × timeScale in this stub and unscaledDeltaTime always
            // 1/60, whereas Unity measures each frame's real length.
            Time.frameDeltaTime = FrameTime * Time.timeScale;

            foreach (var behaviour in Behaviours())
            {
                if (!behaviour.started && behaviour.awoken && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    SendMessage(behaviour, "Start");
                }
            }

            fixedAccumulator += Time.frameDeltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1E-06f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Time.fixedTimeValue += Time.fixedDeltaTime;
                foreach (var behaviour in Behaviours())
                {
                    if (behaviour.started && behaviour.isActiveAndEnabled) SendMessage(behaviour, "FixedUpdate");
                }
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Time.scaledTime += Time.frameDeltaTime;

            foreach (var behaviour in Behaviours())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled) SendMessage(behaviour, "Update");
            }
            ResumeCoroutines(false);
            LeanTween.Update();
            inEndOfFrame = true;
            ResumeCoroutines(true);
            inEndOfFrame = false;
            Input.EndFrame();
        }

        public static void PressKey(KeyCode key) => Input.Press(key);

        /// <summary>Clears the scene, time, input and tweens, for a new run in the same process.</summary>
        public static void Reset()
        {
            foreach (var gameObject in gameObjects.ToList()) gameObject.isDestroyed = true;
            foreach (var component in components) component.isDestroyed = true;
            gameObjects.Clear();
            components.Clear();
            SceneLoaded = false;
            QuitRequested = false;
            fixedAccumulator = 0;
            Time.ResetAll();
            Input.EndFrame();
            LeanTween.Reset();
            Physics2D.Reset();
        }

        static List<MonoBehaviour> Behaviours() => components.OfType<MonoBehaviour>().Where(b => !b.isDestroyed).ToList();

        internal static void OnComponentAdded(Component component)
        {
            component.creationOrder = creationCounter++;
            components.Add(component);
            if (SceneLoaded && suspendWaking == 0 && component.gameObject.activeInHierarchy) Wake(component);
        }

        internal static void SuspendWaking() => suspendWaking++;
        internal static void ResumeWaking() => suspendWaking--;

        internal static void Wake(Component component)
        {
            if (component.awoken || component.isDestroyed) return;
            component.awoken = true;
            if (!(component is MonoBehaviour behaviour)) return;
            SendMessage(behaviour, "Awake");
            if (behaviour.isActiveAndEnabled) SendMessage(behaviour, "OnEnable");
        }

        /// <summary>Wakes or disables the part of the hierarchy whose activity changed.</summary>
        internal static void OnActivityChanged(GameObject root, bool wasActive)
        {
            bool isActive = root.activeInHierarchy;
            if (wasActive == isActive || !SceneLoaded || suspendWaking > 0) return;
            var affected = new List<GameObject>();
            CollectActive(root, affected);
            var list = affected.SelectMany(g => g.components).OrderBy(c => c.creationOrder).ToList();
            foreach (var component in list)
            {
                if (component.isDestroyed) continue;
                if (isActive)
                {
                    if (!component.awoken) Wake(component);
                    else if (component is MonoBehaviour behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy) SendMessage(behaviour, "OnEnable");
                }
                else if (component is MonoBehaviour behaviour)
                {
                    behaviour.StopAllCoroutines();
                    if (behaviour.awoken && behaviour.enabled) SendMessage(behaviour, "OnDisable");
                }
            }
        }

        static void CollectActive(GameObject gameObject, List<GameObject> into)
        {
            into.Add(gameObject);
            foreach (var child in gameObject.transform.children)
            {
                if (child.gameObject.activeSelf) CollectActive(child.gameObject, into);
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour mono) || !mono.awoken || !mono.gameObject.activeInHierarchy) return;
            SendMessage(mono, mono.enabled ? "OnEnable" : "OnDisable");
        }

        /// <summary>
        /// Destruction happens at once here, with OnDisable and OnDestroy run and the object
        /// removed inside the call, whereas Unity delays Destroy to the end of the frame.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.isDestroyed) return;
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToList()) Destroy(child.gameObject);
                foreach (var component in gameObject.components.ToList()) DestroyComponent(component);
                gameObject.transform.DetachAll();
                gameObject.isDestroyed = true;
                gameObjects.Remove(gameObject);
            }
            else if (obj is Transform transform)
            {
                Destroy(transform.gameObject);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.isDestroyed = true;
            }
        }

        static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour && behaviour.awoken)
            {
                behaviour.StopAllCoroutines();
                if (behaviour.isActiveAndEnabled) SendMessage(behaviour, "OnDisable");
                SendMessage(behaviour, "OnDestroy");
            }
            component.isDestroyed = true;
            components.Remove(component);
        }

        /// <summary>Calls a message method (any visibility, the most derived one) if the behaviour has it.</summary>
        internal static void SendMessage(MonoBehaviour behaviour, string message, object argument = null)
        {
            int count = argument == null ? 0 : 1;
            var key = (behaviour.GetType(), message, count);
            if (!messageCache.TryGetValue(key, out var method))
            {
                for (var type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour) && method == null; type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == count);
                }
                messageCache[key] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(behaviour, count == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        /// <summary>Runs a callback the way the engine runs one: an exception is logged, not thrown.</summary>
        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var state = new CoroutineState { Routine = routine, MethodName = methodName };
            owner.coroutines.Add(state);
            Advance(state);
            return new Coroutine();
        }

        /// <summary>Resumes what waits for the next frame (after Update) or for the end of this frame.</summary>
        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var behaviour in Behaviours())
            {
                foreach (var state in behaviour.coroutines.ToList())
                {
                    if (!state.Done && state.WaitsForEndOfFrame == endOfFrame && state.ReadyFrame <= Time.frameCount) Advance(state);
                }
                behaviour.coroutines.RemoveAll(c => c.Done);
            }
        }

        /// <summary>Runs the routine to its next yield: WaitForEndOfFrame, or anything else for the next frame.</summary>
        static void Advance(CoroutineState state)
        {
            try
            {
                state.Done = !state.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                state.Done = true;
            }
            if (state.Done) return;
            // A yielded Coroutine only waits one frame here, while Unity waits until that
            // coroutine has finished.
            state.WaitsForEndOfFrame = state.Routine.Current is WaitForEndOfFrame;
            state.ReadyFrame = state.WaitsForEndOfFrame && !inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
        }
    }

    internal sealed class CoroutineState
    {
        public IEnumerator Routine;
        public string MethodName;
        public bool WaitsForEndOfFrame;
        public int ReadyFrame;
        public bool Done;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Time
    {
        internal static float scaledTime;
        internal static float fixedTimeValue;
        internal static float frameDeltaTime;
        internal static bool inFixedStep;
        static float scale = 1;

        /// <summary>Scaled seconds since the start; inside FixedUpdate the fixed step's time.</summary>
        public static float time => inFixedStep ? fixedTimeValue : scaledTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDeltaTime;
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => scale;
            set => scale = Math.Max(0, value);
        }

        internal static void ResetAll()
        {
            scaledTime = fixedTimeValue = frameDeltaTime = 0;
            unscaledDeltaTime = 0;
            frameCount = 0;
            scale = 1;
            inFixedStep = false;
        }
    }

    public static class Application
    {
        /// <summary>Set by the host: the folder saved files go to.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "SaveData");
        /// <summary>
        /// Stored but ignored in this stub, where frames always advance 1/60 s; Unity uses it to
        /// pace frames.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// A fixed string in this stub, unlike Unity, which returns the identifier set in the
        /// player settings.
        /// </summary>
        public static string identifier => "com.example.tablegame";

        /// <summary>
        /// Only logs the address, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Only raises the flag that stops Engine.Run, while Unity ends the player (and ignores
            // the call in the Editor).
            Engine.QuitRequested = true;
        }
    }

    /// <summary>
    /// Only two keys exist in this stub; Unity's KeyCode has many more.
    /// </summary>
    public enum KeyCode { None, Escape }

    /// <summary>Only keys: the host presses one for the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        internal static void Press(KeyCode key) => pressed.Add(key);
        internal static void EndFrame() => pressed.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Output.WriteLine(message);
        public static void LogError(object message) => Engine.Output.WriteLine("Error: " + message);

        public static void LogException(Exception exception)
        {
            Engine.Output.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message);
            Engine.Output.WriteLine(exception.StackTrace);
        }
    }

    /// <summary>
    /// Instantiate's copy of an object: the hierarchy with its components and their serialized
    /// fields, where references inside the copied hierarchy point at the copy.
    /// </summary>
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Engine.SuspendWaking();
            GameObject copy;
            try
            {
                copy = CopyHierarchy(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component from) CopyFields(from, pair.Value, map);
                }
                copy.transform.SetParent(parent, false);
            }
            finally
            {
                Engine.ResumeWaking();
            }
            if (Engine.SceneLoaded && copy.activeInHierarchy)
            {
                foreach (var component in map.Values.OfType<Component>().OrderBy(c => c.creationOrder).ToList())
                {
                    if (component.gameObject.activeInHierarchy) Engine.Wake(component);
                }
            }
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.layer = source.layer;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components)
            {
                if (component is Transform || component.isDestroyed) continue;
                map[component] = copy.AddComponent(component.GetType());
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(object) && type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                    if (IsSerializable(field.FieldType)) yield return field;
                }
            }
        }

        internal static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract) return false;
            return type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? string.Empty).StartsWith("System");
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(from.GetType()))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), field.FieldType, map));
            }
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            // A null field stays null in the copy, whereas Unity fills a null field of a
            // serializable class type with a new instance.
            if (value == null) return null;
            if (value is Object obj) return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            if (value is Array array)
            {
                var element = type.GetElementType();
                var copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), element, map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, element, map));
                return copy;
            }
            if (type.IsValueType && type.Namespace == "UnityEngine") return value;
            var instance = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
