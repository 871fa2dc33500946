// Stand-in for the Unity engine, which is not on these machines: objects, components, the frame,
// input, time and scenes, only as far as the scripts, the example and the tests call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Only a GameObject can be destroyed here, and a component passed in fails the cast;
        /// Unity's Destroy also removes a single component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
        public static T[] FindObjectsOfType<T>() where T : Component =>
            Engine.all.OfType<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.all.Add(transform);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unity also sends OnEnable and OnDisable when the active state changes; this stub sends
        /// neither, only a first Awake.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            Engine.Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            // Unity's serializer leaves no UnityEvent field null.
            foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (field.FieldType == typeof(Events.UnityEvent) && field.GetValue(component) == null)
                    field.SetValue(component, new Events.UnityEvent());
            components.Add(component);
            Engine.all.Add(component);
            Engine.Wake();
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public T GetComponentInParent<T>() where T : Component =>
            GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

        /// <summary>
        /// Calls the named method, private or not, on every component that has it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method name that no component has is ignored here, whereas Unity's SendMessage by
            // default logs an error that the message has no receiver.
            foreach (var component in components.ToArray()) component.Send(methodName, value);
        }

        public static GameObject Find(string name) => Live().FirstOrDefault(g => g.name == name);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Live().FirstOrDefault(g => g.tag == tag);
        static IEnumerable<GameObject> Live() => FindObjectsOfType<Transform>().Select(t => t.gameObject);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awake, started;
        public Transform transform => gameObject.transform;
        public override string name => gameObject.name;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() where T : Component => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;

        internal void Send(string methodName, object value = null)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            // As in Unity, an exception in a message is logged and the frame goes on.
            try { method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) Engine.routines.Add((this, routine));
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// Setting parent keeps localPosition, so the world position moves; Unity's parent setter
        /// keeps the world position instead. position here also ignores the parents' rotation and
        /// scale.
        /// </summary>
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion rotation;

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }
    }

    /// <summary>
    /// The host's side of the stand-in: it loads the first scene and runs one frame a call.
    /// </summary>
    public static class Engine
    {
        public const float frameLength = 0.02f;
        /// <summary>
        /// Called each frame after the coroutines, where the animations' events would come.
        /// </summary>
        public static Action animate;
        internal static readonly List<Component> all = new List<Component>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();

        internal static void Wake()
        {
            for (int i = 0; i < all.Count; i++)
            {
                var component = all[i];
                if (!component.awake && component.gameObject.activeInHierarchy)
                {
                    component.awake = true;
                    component.Send("Awake");
                }
            }
        }

        /// <summary>
        /// Destroys every object, kept or not, resets time and input, and loads the scene.
        /// </summary>
        public static void Load(string scene)
        {
            foreach (var transform in all.OfType<Transform>()) transform.gameObject.kept = false;
            routines.Clear();
            doomed.Clear();
            Physics2D.contacts.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            Input.Next();
            Input.Next();
            SceneManager.LoadScene(scene);
            LoadPending();
        }

        public static void Frame(params KeyCode[] held)
        {
            Input.Next(held);
            Time.deltaTime = frameLength * Time.timeScale;
            Time.time += Time.deltaTime;
            var steps = routines.ToList();
            foreach (var component in all.ToArray())
                if (component.awake && !component.started && component.gameObject.activeInHierarchy)
                {
                    component.started = true;
                    component.Send("Start");
                }
            if (Time.timeScale > 0)
            {
                Each("FixedUpdate");
                Physics2D.Simulate(Time.deltaTime);
            }
            // No LateUpdate is sent, unlike Unity.
            Each("Update");
            // A routine moves one step each frame whatever it yields, and it only pauses while its
            // object is inactive. Unity honours yield instructions such as WaitForSeconds and
            // stops an object's coroutines when it is deactivated.
            foreach (var step in steps)
                if (step.owner == null || step.owner.gameObject.activeInHierarchy && !step.routine.MoveNext())
                    routines.Remove(step);
            animate?.Invoke();
            Kill(doomed.Contains);
            doomed.Clear();
            if (SceneManager.pending != null) LoadPending();
        }

        static void Each(string methodName)
        {
            // Update and FixedUpdate also reach components whose enabled is false, which Unity
            // skips.
            foreach (var component in all.ToArray())
                if (component.started && component.gameObject.activeInHierarchy)
                    component.Send(methodName);
        }

        static void LoadPending()
        {
            string scene = SceneManager.pending;
            SceneManager.pending = null;
            Kill(g => !Up(g).Last().kept);
            SceneManager.active = scene;
            Console.WriteLine("scene loaded: " + scene);
            SceneManager.build(scene);
        }

        static void Kill(Func<GameObject, bool> doom)
        {
            var dead = all.OfType<Transform>().Select(t => t.gameObject).Where(g => Up(g).Any(doom)).ToList();
            foreach (var component in all.Where(c => dead.Contains(c.gameObject)).ToList())
            {
                if (component.awake) component.Send("OnDestroy");
                component.destroyed = true;
            }
            foreach (var gameObject in dead) gameObject.destroyed = true;
            all.RemoveAll(c => c.destroyed);
        }

        static IEnumerable<GameObject> Up(GameObject gameObject)
        {
            for (var t = gameObject.transform; t is not null; t = t.parent) yield return t.gameObject;
        }
    }

    public static class Time
    {
        public static float time, deltaTime, timeScale = 1;
    }

    public enum KeyCode { A, D, E, I, Space, LeftArrow, RightArrow, Mouse0 }

    /// <summary>
    /// Answers from the keys that the host holds in this frame and held in the last.
    /// </summary>
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), last = held;

        internal static void Next(params KeyCode[] keys)
        {
            last = held;
            held = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKey(string name) => GetKey(Enum.Parse<KeyCode>(name, true));
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && last.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        /// <summary>
        /// Only the Horizontal axis exists: -1, 0 or 1 from A/D or the arrows.
        /// </summary>
        public static float GetAxis(string axisName) =>
            (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1 : 0);
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine("warning: " + message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            Console.WriteLine("quit");
            quitting?.Invoke();
        }
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class SpaceAttribute : Attribute { }
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>
        /// The host's builder of a scene by name, as Unity loads a scene of the build.
        /// </summary>
        public static Action<string> build;
        internal static string pending, active;

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static Scene GetActiveScene() => new Scene { name = active };
    }
}
