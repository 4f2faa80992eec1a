// Stand-in for the Unity engine (objects, components, behaviours and the frame loop): plain code
// written for this project so the game's scripts run without Unity. Engine.Frame is the one call
// the host makes to run a frame; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class HideInInspector : Attribute { }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        string objectName;
        internal bool destroyed;
        public virtual string name { get => objectName; set => objectName = value; }

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object other) => other is Object o ? this == o : false;
        public override int GetHashCode() => base.GetHashCode();
        internal Object Copy() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject g) return Engine.Clone(g, null) as T;
            if (original is Component c) return (T)(object)Engine.Clone(c.gameObject, null).components[c.gameObject.components.IndexOf(c)];
            return (T)original.Copy();
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Instantiate(original);
            Transform t = clone is GameObject g ? g.transform : ((Component)(Object)clone).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add((obj, Engine.now + t));

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.components.Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            Engine.components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component, new() => Attach(new T());
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;
        public bool CompareTag(string t) => tag == t;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject g in child.gameObject.Tree(includeInactive)) yield return g;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found) return found;
            return default;
        }

        /// <summary>
        /// Matches the whole name only; Unity also accepts a slash-separated path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool answered = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                answered |= Engine.Call(b, methodName, value);
            if (!answered && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool answered = false;
            foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>())
                answered |= Engine.Call(b, methodName, parameter);
            if (!answered && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        internal bool live => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        public static void print(object message) => Debug.Log(message);
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(this, routine);
        // Stops only coroutines started by this name with StartCoroutine(string), which nothing does.
        public void StopCoroutine(string methodName) { }
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Repeat { owner = this, method = methodName, next = Engine.now + time, rate = repeatRate });
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double wakeAt;
        internal int lastFrame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;
        Transform p;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 position
        {
            get => p == null ? lp : p.localToWorldMatrix.MultiplyPoint3x4(lp);
            set => lp = p == null ? value : p.localToWorldMatrix.inverse.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => p == null ? lr : p.rotation * lr;
            set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value;
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = p == null ? Vector3.one : p.lossyScale;
                return new Vector3(s.x * ls.x, s.y * ls.y, s.z * ls.z);
            }
        }

        public Matrix4x4 localToWorldMatrix => (p == null ? Matrix4x4.identity : p.localToWorldMatrix) * Matrix4x4.TRS(lp, lr, ls);

        public Transform parent
        {
            get => p;
            set
            {
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                p?.children.Remove(this);
                p = value;
                p?.children.Add(this);
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Nothing closes here: OnApplicationQuit and then quitting run at once, and stopping is
        /// left to the host; in a Unity player the application itself shuts down, and in the editor
        /// the call is ignored.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in Engine.components.OfType<MonoBehaviour>().ToList())
                Engine.Call(b, "OnApplicationQuit");
            quitting?.Invoke();
        }
    }

    /// <summary>The host's side of the engine: runs one frame in Unity's order.</summary>
    public static class Engine
    {
        internal class Repeat { public MonoBehaviour owner; public string method; public double next; public float rate; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        internal static readonly List<Repeat> invokes = new List<Repeat>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static double now;
        internal static int frame;
        internal static bool inFrame;

        public static void Frame(float deltaTime)
        {
            inFrame = true;
            frame++;
            now += deltaTime;
            Time.deltaTime = deltaTime;
            Time.time = (float)now;
            Input.Advance();
            Wake();
            // Trigger pairs are checked once a frame, before Update, and FixedUpdate is never
            // called; Unity runs physics and its trigger messages on a fixed timestep, zero or
            // more times a frame, and only for pairs where one side has a Rigidbody or
            // CharacterController.
            Triggers();
            ForEachLive("Update");
            foreach (Coroutine c in routines.ToList())
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) routines.Remove(c);
                else if (c.lastFrame < frame && now >= c.wakeAt - 1e-6 && !Step(c)) routines.Remove(c);
            foreach (Repeat r in invokes.ToList())
            {
                if (r.owner.destroyed) { invokes.Remove(r); continue; }
                for (; now >= r.next - 1e-6; r.next += r.rate) Call(r.owner, r.method);
            }
            foreach (Component c in components.ToList())
                if (c is Animator a && a.live) a.Tick();
                else if (c is Playables.PlayableDirector d && d.live) d.Tick(deltaTime);
            ForEachLive("LateUpdate");
            Render();
            foreach (var d in destroys.ToList())
                if (d.at <= now + 1e-6) { destroys.Remove(d); if (d.obj) DestroyNow(d.obj); }
            inFrame = false;
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>
        /// Awake and OnEnable of a new, instantiated, re-enabled or re-activated behaviour wait for
        /// the next frame's pass here, and OnDisable likewise; Unity calls them at once inside
        /// AddComponent, Instantiate, SetActive or the enabled setter.
        /// </summary>
        static void Wake()
        {
            bool again = true;
            while (again)
            {
                again = false;
                for (int i = 0; i < components.Count; i++)
                {
                    if (!(components[i] is MonoBehaviour b) || !b.gameObject.activeInHierarchy) continue;
                    if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
                    if (b.live && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable"); }
                }
                foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.onEnabled && !b.live) { b.onEnabled = false; Call(b, "OnDisable"); }
                    if (b.awoken && b.live && !b.started) { b.started = again = true; Call(b, "Start"); }
                }
            }
        }

        static void ForEachLive(string method)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                if (b.started && b.live && !b.destroyed) Call(b, method);
        }

        static void Triggers()
        {
            List<Collider> all = components.OfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) &&
                        Vector3.Distance(all[i].transform.position, all[j].transform.position) <= all[i].Radius + all[j].Radius)
                        now.Add((all[i], all[j]));
            foreach (var (a, b) in now)
                Touch(a, b, touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
            // A pair that stops touching because one side was deactivated or disabled still gets
            // OnTriggerExit here; Unity sends no exit message in that case.
            foreach (var (a, b) in touching)
                if (!now.Contains((a, b)) && !a.destroyed && !b.destroyed) Touch(a, b, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Touch(Collider a, Collider b, string message)
        {
            foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(m, message, b);
            foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(m, message, a);
        }

        static void Render()
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            List<MonoBehaviour> chain = cam.gameObject.components.OfType<MonoBehaviour>()
                .Where(b => b.enabled && Find(b.GetType(), "OnRenderImage").Any(m => m.GetParameters().Length == 2)).ToList();
            RenderTexture src = RenderTexture.GetTemporary(Screen.width, Screen.height);
            for (int i = 0; i < chain.Count; i++)
            {
                RenderTexture dest = i == chain.Count - 1 ? null : RenderTexture.GetTemporary(Screen.width, Screen.height);
                Call(chain[i], "OnRenderImage", src, dest);
                RenderTexture.ReleaseTemporary(src);
                src = dest;
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            if (Step(c)) routines.Add(c);
            return c;
        }

        static bool Step(Coroutine c)
        {
            c.lastFrame = frame;
            try
            {
                if (!c.routine.MoveNext()) return false;
            }
            catch (Exception e) { Report(e); return false; }
            // Any other yielded value, a Coroutine included, resumes next frame; Unity waits for a
            // yielded Coroutine to finish first.
            c.wakeAt = c.routine.Current is WaitForSeconds w ? now + w.seconds : 0;
            return true;
        }

        static MethodInfo[] Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
            return methods[(type, name)] = list.ToArray();
        }

        /// <summary>Calls a message method by name, with the arguments or, if it takes none, without.</summary>
        internal static bool Call(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = Find(b.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == args.Length)
                ?? Find(b.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine) Start(b, routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            catch (ArgumentException e) { Report(e); }
            return true;
        }

        static void Report(Exception e) =>
            Console.WriteLine(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var g = new GameObject(parent == null ? source.name + "(Clone)" : source.name) { tag = source.tag, active = source.active };
            g.transform.localPosition = parent == null ? source.transform.position : source.transform.localPosition;
            g.transform.localRotation = parent == null ? source.transform.rotation : source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            if (parent != null) g.transform.parent = parent;
            foreach (Component c in source.components.Skip(1))
            {
                // MemberwiseClone is shallow: fields pointing at objects inside the source
                // hierarchy still point at the originals, whereas Unity's Instantiate redirects
                // them to the matching copies.
                var copy = (Component)c.Copy();
                if (copy is MonoBehaviour b) b.awoken = b.onEnabled = b.started = false;
                g.Attach(copy);
            }
            foreach (Transform child in source.transform.children.ToList()) Clone(child.gameObject, g.transform);
            return g;
        }

        /// <summary>OnDisable and OnDestroy for all of them first, then they are gone.</summary>
        internal static void DestroyNow(params Object[] roots)
        {
            var gone = new List<Component>();
            var tree = new List<GameObject>();
            foreach (Object obj in roots)
                if (obj is GameObject g) Collect(g, tree, gone);
                else if (obj is Component c) gone.Add(c);
            foreach (MonoBehaviour b in gone.OfType<MonoBehaviour>().Where(b => b.awoken))
            {
                if (b.onEnabled) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            foreach (Component c in gone)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
            }
            foreach (GameObject o in tree)
            {
                o.destroyed = true;
                objects.Remove(o);
            }
            foreach (Object obj in roots)
            {
                if (obj is GameObject root) root.transform.parent?.children.Remove(root.transform);
                obj.destroyed = true;
            }
        }

        static void Collect(GameObject g, List<GameObject> tree, List<Component> gone)
        {
            tree.Add(g);
            gone.AddRange(g.components);
            foreach (Transform child in g.transform.children) Collect(child.gameObject, tree, gone);
        }

        /// <summary>Destroys every object, as a scene load does.</summary>
        internal static void Clear()
        {
            DestroyNow(objects.Where(o => o.transform.parent == null).ToArray());
            destroys.Clear();
            invokes.Clear();
            routines.Clear();
            touching.Clear();
        }
    }
}
