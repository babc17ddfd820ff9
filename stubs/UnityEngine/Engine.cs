// Stand-in for the Unity engine's player loop, scenes, time, input and saved preferences. The host
// program (the example) registers scene builders, steps frames, raises the physics events and says
// what is in a camera's view; the engine side sends the scripts their messages as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives scripts without the Unity runtime: the host registers scene builders, steps
    /// fixed-length frames and reports collisions, triggers and views, and Engine calls Awake,
    /// Start, Update and the other messages on each script by reflection.
    /// </summary>
    public static class Engine
    {
        /// <summary>The length of one frame in seconds of real time.</summary>
        public static float FrameLength = 1f / 30f;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static string pendingLevel;
        static int building;

        public static void RegisterScene(string name, Action builder)
        {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = builder;
        }

        /// <summary>Back to a fresh start: no objects, time at 0, preferences read again from their file.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) DestroyNow(go);
            objects.Clear(); components.Clear(); startQueue.Clear(); invokes.Clear();
            coroutines.Clear(); loads.Clear(); destroys.Clear();
            pendingLevel = null; building = 0;
            Errors.Clear(); Time.Reset(); Input.Clear(); PlayerPrefs.Reload();
            AudioListener.volume = 1;
            Application.loadedLevelName = null;
        }

        public static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed && !g.IsAsset).ToList();
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            return components.Where(c => !c.destroyed && !c.gameObject.IsAsset).ToList();
        }

        /// <summary>Makes the object an asset kept out of the scene, as a prefab is.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.assetFlag = true;
            return go;
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Added(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour) FillSerializedFields(c);
        }

        // ---------------------------------------------------------------- frames

        /// <summary>Runs one frame: Starts, Updates, invokes, coroutines, loads, destroys, the render, a level load.</summary>
        public static void Step()
        {
            Time.Advance(FrameLength);
            RunStarts();
            foreach (Component c in components.ToList())
            {
                if (c.destroyed || c.gameObject.IsAsset || !c.gameObject.activeInHierarchy) continue;
                if (c is MonoBehaviour mb)
                {
                    // Update is the only per-frame message sent, unlike Unity, which also calls
                    // FixedUpdate and LateUpdate.
                    if (mb.started && mb.enabled) Message(mb, "Update");
                }
                else if (!(c is Behaviour b) || b.enabled) c.Tick();
            }
            foreach (var inv in invokes.ToList())
            {
                if (inv.due > Time.time) continue;
                invokes.Remove(inv);
                if (inv.target) Message(inv.target, inv.method);
            }
            foreach (Coroutine co in coroutines.ToList()) Resume(co);
            foreach (AsyncOperation op in loads.ToList())
            {
                if (op.progress >= 0.9f)
                {
                    op.progress = 1; op.isDone = true; loads.Remove(op);
                    pendingLevel = op.level;
                }
                else op.progress = Math.Min(0.9f, op.progress + 0.3f);
            }
            foreach (var d in destroys.ToList())
            {
                if (d.due > Time.time) continue;
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            foreach (Renderer r in LiveComponents().OfType<Renderer>()) Render(r);
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadScene(level);
            }
            Input.EndFrame();
        }

        /// <summary>
        /// The frame's render: a renderer in a camera's view (Renderer.inView), enabled and active is
        /// visible from its first render on; OnBecameVisible and OnBecameInvisible tell of a change.
        /// </summary>
        static void Render(Renderer r)
        {
            bool seen = r.inView && r.enabled && r.gameObject.activeInHierarchy;
            if (seen == r.isVisible) return;
            r.isVisible = seen;
            if (r.gameObject.activeInHierarchy) Send(r.gameObject, seen ? "OnBecameVisible" : "OnBecameInvisible", new object[0]);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameLength);
            for (int i = 0; i < frames; i++) Step();
        }

        static void RunStarts()
        {
            bool ran = true;
            while (ran)
            {
                ran = false;
                foreach (MonoBehaviour mb in startQueue.ToList())
                {
                    if (mb.destroyed) { startQueue.Remove(mb); continue; }
                    if (!mb.enabled || !mb.gameObject.activeInHierarchy || mb.gameObject.IsAsset) continue;
                    startQueue.Remove(mb);
                    mb.started = true;
                    ran = true;
                    object r = Message(mb, "Start");
                    if (r is IEnumerator e) StartCoroutine(mb, e);
                }
            }
        }

        /// <summary>
        /// Awake on the scripts whose object is active in the scene, their Start queued; the built-in
        /// components are enabled (play on awake).
        /// </summary>
        internal static void Awaken(List<Component> list)
        {
            if (building > 0) return;
            foreach (Component c in list)
            {
                if (c.destroyed || c.gameObject.IsAsset || !c.gameObject.activeInHierarchy) continue;
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken) continue;
                    mb.awoken = true;
                    startQueue.Add(mb);
                    Message(mb, "Awake");
                    if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) mb.OnBecameEnabled();
                }
                else if (!(c is Behaviour b) || b.enabled) c.OnBecameEnabled();
            }
        }

        internal static void Activated(GameObject go)
        {
            var list = new List<Component>();
            Collect(go, list);
            var awake = list.OfType<MonoBehaviour>().Where(mb => mb.awoken).ToList();
            Awaken(list);
            foreach (MonoBehaviour mb in awake)
                if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) mb.OnBecameEnabled();
        }

        /// <summary>
        /// No OnDisable is sent on deactivation, unlike Unity; only the coroutines owned by the
        /// subtree's components are dropped.
        /// </summary>
        internal static void Deactivated(GameObject go)
        {
            var list = new List<Component>();
            Collect(go, list);
            coroutines.RemoveAll(co => list.Contains(co.owner));
        }

        static void Collect(GameObject go, List<Component> list)
        {
            list.AddRange(go.components.Where(c => !c.destroyed));
            foreach (Transform child in go.transform.children.ToList()) Collect(child.gameObject, list);
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                var all = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).ToList();
                m = all.FirstOrDefault(x => x.GetParameters().Length == args)
                    ?? (args == 1 ? all.FirstOrDefault(x => x.GetParameters().Length == 0) : null);
            }
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a method by name on one script, whatever its access; nothing when it has none.</summary>
        public static object Call(Component target, string name, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), name, args.Length);
            if (m == null) return null;
            object[] pass = m.GetParameters().Length == 0 ? new object[0] : args.Select((a, i) => Convert(a, m.GetParameters()[i].ParameterType)).ToArray();
            try
            {
                return m.Invoke(target, pass);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Every exception a script threw inside a message; the engine logs it and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        static object Message(Component target, string name, params object[] args)
        {
            try { return Call(target, name, args); }
            catch (Exception e)
            {
                Errors.Add(e);
                Console.Error.WriteLine(e.GetType().Name + " in " + target.GetType().Name + "." + name + ": " + e.Message);
                Console.Error.WriteLine(e.StackTrace);
                return null;
            }
        }

        /// <summary>Whether the script has the method taking that many arguments; for one, one or none.</summary>
        public static bool HasMethod(Component target, string name, int args = 1)
        {
            return Find(target.GetType(), name, args) != null;
        }

        static object Convert(object value, Type to)
        {
            if (value == null || to.IsInstanceOfType(value)) return value;
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(to)) return System.Convert.ChangeType(value, to, System.Globalization.CultureInfo.InvariantCulture);
            return value;
        }

        /// <summary>SendMessage: every script on the object that has the method, silently none.</summary>
        internal static void Send(GameObject go, string name, object[] args)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed) Message(mb, name, args);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add((target, method, Time.time + time));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Resume(Coroutine co)
        {
            object wait = co.wait;
            if (wait is float until && Time.time < until) return;
            if (wait is AsyncOperation op && !op.isDone) return;
            if (wait is Coroutine inner && !inner.done) return;
            Advance(co);
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Errors.Add(e);
                    Console.Error.WriteLine(e.GetType().Name + " in a coroutine of " + co.owner.GetType().Name + ": " + e.Message);
                    break;
                }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y is WaitForSeconds w ? Time.time + w.seconds : y;
                return;
            }
            Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        // ---------------------------------------------------------------- scenes

        /// <summary>Loads a registered scene now: the old scene's objects go, the builder makes the new ones.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action builder))
            {
                // An unknown scene only prints through Debug.Log, while Unity reports it as an
                // error.
                Debug.Log("Level '" + name + "' couldn't be loaded: no scene of that name is registered");
                return;
            }
            foreach (GameObject go in objects.Where(g => !g.destroyed && g.transform.parent == null && !g.persistent).ToList())
                DestroyNow(go);
            destroys.RemoveAll(d => !d.obj);
            int first = components.Count;
            building++;
            try { builder(); }
            finally { building--; }
            bool firstScene = Application.loadedLevelName == null;
            Application.loadedLevelName = name;
            Awaken(components.Skip(first).ToList());
            if (firstScene) return;
            foreach (MonoBehaviour mb in LiveComponents().OfType<MonoBehaviour>().Where(m => m.gameObject.activeInHierarchy))
                Message(mb, "OnLevelWasLoaded", sceneOrder.IndexOf(name));
        }

        internal static void LoadLater(string name) { pendingLevel = name; }

        internal static AsyncOperation LoadAsync(string name)
        {
            var op = new AsyncOperation { level = name };
            loads.Add(op);
            return op;
        }

        // ---------------------------------------------------------------- copies and destruction

        internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new NotSupportedException("Instantiate takes a GameObject or a Component");
            var map = new Dictionary<Object, Object>();
            int first = components.Count;
            GameObject copy = CloneTree(source, map, null);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Object o in map.Values)
                if (o is Component c && !(c is Transform)) Remap(c, map);
            Awaken(components.Skip(first).ToList());
            return original is Component oc ? map[oc] : copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, Transform parent)
        {
            var copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeFlag = source.activeFlag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyLocal(source.transform);
            if (parent != null) copy.transform.Attach(parent);
            foreach (Component c in source.components.Where(x => !x.destroyed && !(x is Transform)))
            {
                var clone = (Component)c.CloneRaw();
                clone.gameObject = copy;
                if (clone is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
                clone.OnCloned();
                copy.components.Add(clone);
                components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children.ToList()) CloneTree(child.gameObject, map, copy.transform);
            return copy;
        }

        static readonly Assembly engineAssembly = typeof(Engine).Assembly;

        /// <summary>
        /// Points the copy's references into the copied hierarchy at their copies; the scripts' lists,
        /// arrays and serializable classes become the copy's own, as the engine's serializer makes them.
        /// </summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool script = t.Assembly != engineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o) { if (map.TryGetValue(o, out Object n)) f.SetValue(c, n); }
                    else if (!script || v == null) continue;
                    else if (v is Array a)
                    {
                        var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) copy.SetValue(MapValue(a.GetValue(i), map), i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && v.GetType().IsGenericType)
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object item in list) copy.Add(MapValue(item, map));
                        f.SetValue(c, copy);
                    }
                    else if (v.GetType().IsClass && v.GetType().IsDefined(typeof(SerializableAttribute), false) && !(v is string) && !(v is Delegate))
                        f.SetValue(c, typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null));
                }
            }
        }

        static object MapValue(object v, Dictionary<Object, Object> map)
        {
            return v is Object o && map.TryGetValue(o, out Object n) ? n : v;
        }

        /// <summary>The engine's serializer leaves a script's lists, arrays and serializable classes non-null.</summary>
        static void FillSerializedFields(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != engineAssembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only public fields are filled, so a private field marked SerializeField
                    // stays null here, unlike Unity, which serializes it as well.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || !f.IsPublic || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(c, Activator.CreateInstance(ft));
                }
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) destroys.Add((obj, Time.time + t));
        }

        /// <summary>
        /// No OnDisable or OnDestroy is sent to the destroyed scripts, unlike Unity.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components) Forget(c);
                go.destroyed = true;
                objects.Remove(go);
                go.transform.Attach(null);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Forget(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            components.Remove(c);
            startQueue.Remove(c as MonoBehaviour);
            invokes.RemoveAll(i => i.target == (object)c);
            coroutines.RemoveAll(co => co.owner == (object)c);
        }

        // ---------------------------------------------------------------- host events

        /// <summary>Whether the physics reaches the object: an enabled collider on an active object.</summary>
        static bool Touchable(GameObject go)
        {
            // Only a collider is needed: there is no Rigidbody check, nor a trigger collider check
            // for Trigger, unlike Unity, where contact messages need a Rigidbody on one side and
            // trigger messages a trigger collider.
            Collider c = go.GetComponent<Collider>();
            return c && c.enabled && go.activeInHierarchy;
        }

        /// <summary>
        /// A collision between two objects: OnCollisionEnter and OnCollisionStay to both, each told of
        /// the other. None, and false, where either one is out of the physics' reach.
        /// </summary>
        public static bool Collide(GameObject a, GameObject b)
        {
            if (!Touchable(a) || !Touchable(b)) return false;
            foreach (string message in new[] { "OnCollisionEnter", "OnCollisionStay" })
            {
                Send(a, message, new object[] { new Collision(b) });
                Send(b, message, new object[] { new Collision(a) });
            }
            return true;
        }

        /// <summary>A trigger contact: OnTriggerEnter to both, each given the other's collider; as Collide, none out of reach.</summary>
        public static bool Trigger(GameObject a, GameObject b)
        {
            if (!Touchable(a) || !Touchable(b)) return false;
            Send(a, "OnTriggerEnter", new object[] { b.GetComponent<Collider>() });
            Send(b, "OnTriggerEnter", new object[] { a.GetComponent<Collider>() });
            return true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;

        internal static void Advance(float step)
        {
            deltaTime = step * timeScale;
            time += deltaTime;
            // realtimeSinceStartup counts stepped frame lengths rather than the wall clock Unity
            // reads.
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            deltaTime = 0; time = 0; realtimeSinceStartup = 0; timeScale = 1; fixedDeltaTime = 0.02f;
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }
        public static int targetFrameRate = -1;

        public static void LoadLevel(string name) { Engine.LoadLater(name); }

        public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadAsync(name); }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static bool mouseDown;

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
        /// <summary>
        /// Only button 0 is tracked; any other button always reads false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        /// <summary>Host: the key goes down in the next frame.</summary>
        public static void Press(KeyCode key) { down.Add(key); }
        /// <summary>Host: the key is held (or let go).</summary>
        public static void Hold(KeyCode key, bool isHeld) { if (isHeld) held.Add(key); else held.Remove(key); }
        /// <summary>Host: mouse button 0 goes down in the next frame.</summary>
        public static void Click() { mouseDown = true; }

        internal static void EndFrame() { down.Clear(); mouseDown = false; }
        internal static void Clear() { held.Clear(); EndFrame(); }
    }

    /// <summary>Saved progress, kept in a file: PLAYERPREFS_PATH, else under the user's home.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;

        static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("PLAYERPREFS_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dinosaur-runner", "playerprefs.txt");
            }
        }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, int>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.LastIndexOf('=');
                        if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v)) values[line.Substring(0, eq)] = v;
                    }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        public static int GetInt(string key) { return Values.TryGetValue(key, out int v) ? v : 0; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void SetInt(string key, int value)
        {
            // Every SetInt rewrites the whole file at once, whereas Unity holds changes in memory
            // until PlayerPrefs.Save or quit.
            Values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>Host: every saved key and value, in key order.</summary>
        public static IEnumerable<KeyValuePair<string, int>> All() { return Values.OrderBy(p => p.Key, StringComparer.Ordinal).ToList(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }
}
