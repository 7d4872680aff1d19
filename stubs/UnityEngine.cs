// Stand-in for the Unity engine: only the members the game's scripts call, over an in-memory scene,
// plus Engine.Frame and SceneManager.sceneLoaded for the host that plays Unity's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Queue<KeyValuePair<string, SceneManagement.LoadSceneMode>> loads = new Queue<KeyValuePair<string, SceneManagement.LoadSceneMode>>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Component> pending = new List<Component>();
        static bool building;

        // One frame of the given length: scene loads, Start and Update, then timers and coroutines.
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            while (loads.Count > 0) Load(loads.Dequeue());
            var live = Live(objects).OfType<Behaviour>().ToList();
            foreach (var b in live.Where(b => !b.started))
                if (Runs(b)) { b.started = true; Send(b, "Start"); }
            foreach (var b in live)
                if (Runs(b)) Send(b, "Update");
            foreach (var t in timers.ToList())
            {
                if (t.target.destroyed) timers.Remove(t);
                else if ((t.left -= Time.deltaTime) <= 0)
                {
                    if (t.rate < 0) timers.Remove(t); else t.left += t.rate;
                    Send(t.target, t.method);
                }
            }
            foreach (var r in routines.ToList())
            {
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if ((r.wait -= Time.deltaTime) <= 0) Step(r);
            }
        }

        static bool Runs(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        static void Load(KeyValuePair<string, SceneManagement.LoadSceneMode> load)
        {
            Console.WriteLine("Loading scene {0} ({1})", load.Key, load.Value);
            if (load.Value == SceneManagement.LoadSceneMode.Single)
            {
                foreach (var o in objects.Where(o => o.transform.parent == null && !o.kept).ToList()) Object.Destroy(o);
                Application.loadedLevelName = load.Key;
            }
            building = true;
            SceneManagement.SceneManager.Loaded(load.Key, load.Value);
            building = false;
            var woken = pending.ToList();
            pending.Clear();
            woken.ForEach(Wake);
        }

        // Awake once, then OnEnable: at once, or after the scene-loaded handlers while a scene is built.
        internal static void Wake(Component c)
        {
            // Unity wakes a loaded scene's objects before raising sceneLoaded; here, components
            // added while the handlers build the scene wait in pending and wake after all handlers
            // return, in the order they were added.
            if (building) { if (!pending.Contains(c)) pending.Add(c); return; }
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled) Send(c, "OnEnable");
        }

        internal static IEnumerable<GameObject> Tree(GameObject o)
        {
            return new[] { o }.Concat(o.transform.children.SelectMany(c => Tree(c.gameObject)));
        }

        // The components of those objects that are active in the hierarchy.
        internal static IEnumerable<Component> Live(IEnumerable<GameObject> gameObjects)
        {
            return gameObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.components);
        }

        internal static void Send(Component c, string method, object value = null)
        {
            var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
        }

        internal static void Step(Routine r)
        {
            if (!r.routine.MoveNext()) { routines.Remove(r); return; }
            // Any yielded value other than WaitForSeconds, including Unity's other yield
            // instructions such as WaitForEndOfFrame, waits just one frame here.
            r.wait = r.routine.Current is WaitForSeconds w ? w.seconds : 0;
        }
    }

    class Timer { public MonoBehaviour target; public string method; public float left, rate; }

    class Routine { public MonoBehaviour owner; public IEnumerator routine; public float wait; }

    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Unity defers destruction to the end of the frame and calls OnDestroy; here the object
        /// goes at once, and a component gets only OnDisable.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject o)
            {
                foreach (var child in o.transform.children.ToList()) Destroy(child.gameObject);
                foreach (var c in o.components.ToList()) Destroy(c);
                o.transform.parent = null;
                Engine.objects.Remove(o);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.enabled && c.awoken && c.gameObject.activeInHierarchy) Engine.Send(c, "OnDisable");
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        // Copies the hierarchy, each component member-wise, places the copy at the root and wakes it.
        public static GameObject Instantiate(GameObject original)
        {
            var copy = Copy(original);
            copy.name = original.name + "(Clone)";
            foreach (var c in Engine.Tree(copy).SelectMany(o => o.components).ToList()) Engine.Wake(c);
            return copy;
        }

        /// <summary>
        /// Unity remaps references between objects of a copied hierarchy to the copies; here each
        /// component is a shallow member-wise copy, so such fields still point into the original.
        /// </summary>
        static GameObject Copy(GameObject original)
        {
            var copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            var from = original.transform;
            copy.transform.localPosition = from.localPosition;
            copy.transform.eulerAngles = from.eulerAngles;
            copy.transform.localRotation = from.localRotation;
            copy.transform.localScale = from.localScale;
            foreach (var c in original.components)
            {
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                clone.awoken = clone.started = false;
                copy.components.Add(clone);
            }
            foreach (var child in from.children) Copy(child.gameObject).transform.parent = copy.transform;
            return copy;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Live(Engine.objects).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (value == active) return;
            if (!value)
                foreach (var b in Engine.Live(Engine.Tree(this)).OfType<Behaviour>().ToList())
                    if (b.enabled && b.awoken) Engine.Send(b, "OnDisable");
            active = value;
            if (value)
                foreach (var c in Engine.Live(Engine.Tree(this)).ToList()) Engine.Wake(c);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>()
        {
            // Unity's default skips inactive objects; this search includes them.
            return Engine.Tree(this).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            // Unity also accepts paths with slashes; here only an exact name matches, and the
            // first match in creation order is returned.
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public void SendMessage(string methodName, object value)
        {
            // Unity's default logs an error when no component has the method; here that case is
            // silently ignored.
            foreach (var c in components.ToList()) Engine.Send(c, methodName, value);
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (value == on) return;
                on = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Engine.timers.Add(new Timer { target = this, method = methodName, left = time, rate = -1 });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.timers.Add(new Timer { target = this, method = methodName, left = time, rate = repeatRate });
        }

        // Runs to the first yield at once, then on in the frames after.
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Routine { owner = this, routine = routine };
            Engine.routines.Add(r);
            Engine.Step(r);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        /// <summary>
        /// In Unity, eulerAngles and localRotation describe the same rotation; here they are
        /// separate fields that never affect each other.
        /// </summary>
        public Vector3 localPosition, eulerAngles, localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            // Unity applies the parent's rotation and scale; here the world position is just the
            // sum of local positions up the chain.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            // Unity's parent setter keeps the world position; this one keeps localPosition, so the
            // world position moves with the new parent.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
    }

    public class Camera : Behaviour { }
    public class Collider : Component { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, isPlaying;
        /// <summary>
        /// No sound plays; isPlaying stays true, whereas in Unity it is read-only and turns false
        /// when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp(t, 0, 1); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Clamp(float value, float min, float max) { return Math.Min(Math.Max(value, min), max); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0, 1); }
        public static float InverseLerp(float a, float b, float value) { return a == b ? 0 : Clamp((value - a) / (b - a), 0, 1); }

        public static float LerpAngle(float a, float b, float t)
        {
            return a + (((b - a) % 360 + 540) % 360 - 180) * Clamp(t, 0, 1);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        public static Vector3 acceleration;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory and are lost on exit, whereas Unity saves them to disk.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static int GetInt(string key) { return HasKey(key) ? ints[key] : 0; }
        public static bool HasKey(string key) { return ints.ContainsKey(key); }
        public static void DeleteAll() { ints.Clear(); }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static void LoadLevelAsync(string name) { SceneManagement.SceneManager.LoadScene(name); }
    }

    // The sign-in service's leaderboard: prints the score and board, and reports success.
    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine("Leaderboard {0}: score {1}", board, score);
            // The report always succeeds here; Unity passes the active social platform's result.
            callback(true);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        // Raised as each scene loads, so the host can build its objects.
        public static event Action<string, LoadSceneMode> sceneLoaded;

        internal static void Loaded(string name, LoadSceneMode mode) { sceneLoaded?.Invoke(name, mode); }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.loads.Enqueue(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public Color color;
    }
}
