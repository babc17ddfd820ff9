// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour). It is not the engine: it holds what the game's scripts call, and the frame loop
// in Engine.cs sends their messages as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model for the game's scripts: the implicit bool and == treat a
    /// destroyed object as null, a GameObject keeps its components in a list with its Transform
    /// first, and creating, destroying, finding and messaging are handed to Engine.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        string mName;

        public virtual string name { get { return mName; } set { mName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && IsNull(this)); }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// In this stub this gives just the name; Unity's ToString adds the type in parentheses
        /// after it.
        /// </summary>
        public override string ToString() { return name; }

        internal Object CloneRaw() { return (Object)MemberwiseClone(); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, position, rotation);
        }

        public static void Destroy(Object obj) { Engine.Destroy(obj, 0); }

        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Here a child object marks its whole root as persistent; Unity applies
            // DontDestroyOnLoad only to root objects and warns for any other.
            if (go) go.transform.root.gameObject.persistent = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.LiveComponents().Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool assetFlag;
        internal bool persistent;

        /// <summary>
        /// Any string can be set as the tag in this stub; Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        /// <summary>Passing typeof(RectTransform) gives the object a RectTransform, as for UI objects.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.Register(this);
            foreach (Type t in types)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        /// <summary>An asset (prefab) is kept out of the scene: no messages, not found by Find.</summary>
        internal bool IsAsset { get { return transform.root.gameObject.assetFlag; } }

        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get { return activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == activeFlag) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            if (!was && activeInHierarchy) Engine.Activated(this);
            if (was && !activeInHierarchy) Engine.Deactivated(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            c.OnAdded();
            Engine.Awaken(new List<Component> { c });
            return c;
        }

        internal IEnumerable<Component> Live() { return components.Where(c => !c.destroyed); }

        public T GetComponent<T>() { return Live().OfType<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return Live().OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>Over this object and its children that are active, as the engine does.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (activeInHierarchy) Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeFlag || go.destroyed) return;
            found.AddRange(go.Live().OfType<T>());
            foreach (Transform child in go.transform.children.ToList()) Collect(child.gameObject, found);
        }

        public static GameObject Find(string name)
        {
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public void SendMessage(string methodName) { Engine.Send(this, methodName, new object[0]); }

        public void SendMessage(string methodName, object value) { Engine.Send(this, methodName, new[] { value }); }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        public AudioSource audio { get { return gameObject.audio; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public Collider collider { get { return gameObject.collider; } }

        /// <summary>Right after AddComponent: a component that brings another one adds it here.</summary>
        internal virtual void OnAdded() { }
        /// <summary>On a copy made by Instantiate: the copy takes its own collections.</summary>
        internal virtual void OnCloned() { }
        /// <summary>The engine's own per-frame work of a built-in component.</summary>
        internal virtual void Tick() { }
        /// <summary>When the component becomes enabled on an active object.</summary>
        internal virtual void OnBecameEnabled() { }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                // Setting false only stores the flag in this setter, whereas Unity sends OnDisable
                // to the behaviour.
                if (value && gameObject.activeInHierarchy) OnBecameEnabled();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string level;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
