// Stand-in for the Unity 4.6 engine: objects, components, the transform hierarchy, the life cycle,
// coroutines and scene loading, written from what the game's scripts call. It draws nothing.
// Engine is the host's part: it steps frames, feeds input and registers and loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal bool kept;

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = Engine.Copy(source, null);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            Engine.AwakeAll();
            if (original is GameObject) { return copy; }
            return copy.components[source.components.IndexOf((Component)original)];
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject go ? go.transform : ((Component)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.destroys.Add((obj, Time.time + t)); }

        public static void DontDestroyOnLoad(Object target)
        {
            (target as GameObject ?? ((Component)target).gameObject).kept = true;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken, started;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }

        internal Component CloneTo(GameObject go)
        {
            // Unity's Instantiate copies serialized fields and points references inside the copied
            // hierarchy at the clone's own objects. MemberwiseClone here copies every field as it
            // is, so a cloned component still refers to the original's objects and shares its
            // lists.
            Component c = (Component)MemberwiseClone();
            c.owner = go;
            c.awoken = c.started = false;
            return c;
        }

        static readonly Dictionary<(Type, string), MethodInfo> callbacks = new Dictionary<(Type, string), MethodInfo>();

        // Calls a life-cycle method, private ones too; like the engine, an exception is logged, not thrown.
        internal void Call(string method)
        {
            if (!callbacks.TryGetValue((GetType(), method), out MethodInfo m))
            {
                for (Type t = GetType(); m == null && t != typeof(Component); t = t.BaseType)
                {
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                callbacks[(GetType(), method)] = m;
            }
            if (m != null) { Engine.Guard(() => m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null)); }
        }
    }

    public class Behaviour : Component { }

    public class Coroutine { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.Routine r = new Engine.Routine { owner = this, body = routine };
            Engine.routines.Add(r);
            Engine.Advance(r);
            return new Coroutine();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject() : this("GameObject") { }

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.owner = this;
            components.Add(t);
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Unity's primitive comes with a mesh, a renderer and a collider. This stub gives an empty
        /// object named after the type, e.g. "Sphere".
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only an object turned on can have components still waiting for Awake.
            bool turnedOn = value && !activeSelf;
            // Unity calls OnEnable and OnDisable when an object is switched on or off. This stub
            // calls neither.
            activeSelf = value;
            if (turnedOn) { Engine.AwakeAll(); }
        }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.owner = this;
            components.Add(c);
            Engine.AwakeAll();
            return c;
        }
    }

    public enum PrimitiveType { Sphere }
    public enum Space { World, Self }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value.Normalized(); } }

        internal Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : parentTransform.rotation.Inverse() * value; }
        }

        internal Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPos); }
            set { localPos = parentTransform == null ? value : Vector3.Unscale(parentTransform.rotation.Inverse() * (value - parentTransform.position), parentTransform.lossyScale); }
        }

        // Setting a parent keeps the world position, rotation and scale.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                if (parentTransform != null) { parentTransform.children.Remove(this); }
                parentTransform = value;
                if (value != null) { value.children.Add(this); }
                position = p;
                rotation = r;
                localScale = value == null ? s : Vector3.Unscale(s, value.lossyScale);
            }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.World ? translation : rotation * translation);
        }

        // Unity 4's two-argument form: a turn in world space about the object's own position.
        public void RotateAround(Vector3 axis, float angle) { rotation = Quaternion.AngleAxis(angle, axis) * rotation; }
    }

    public static class Application
    {
        public static void LoadLevel(string name) { Engine.levelToLoad = name; }
    }

    public static class Engine
    {
        public const float FrameTime = 0.02f;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(Object target, float at)> destroys = new List<(Object, float)>();
        internal static string levelToLoad;
        static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
        static bool loading;
        static int frame;

        /// <summary>The live GameObjects, for the host to look at what the screen would show.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed); } }

        public static void RegisterScene(string name, System.Action build) { scenes[name] = build; }

        /// <summary>Loads a scene at once: every object not kept goes, then the scene is built and awoken.</summary>
        public static void LoadScene(string name)
        {
            levelToLoad = null;
            foreach (GameObject go in objects.Where(o => !o.kept && o.transform.parent == null).ToList()) { DestroyNow(go); }
            loading = true;
            scenes[name]();
            loading = false;
            AwakeAll();
        }

        /// <summary>Holds (true) or releases a mouse button, as Input.GetMouseButton reads it.</summary>
        public static void SetMouseButton(int button, bool held) { Input.SetMouse(button, held); }

        /// <summary>Presses a key: Input.GetKeyDown sees it during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.Press(key); }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) { Frame(); }
        }

        public static void Run(float seconds) { Step((int)Math.Round(seconds / FrameTime)); }

        /// <summary>Clears the process: objects, coroutines, time, input and PlayerPrefs.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList()) { DestroyNow(go); }
            routines.Clear();
            destroys.Clear();
            levelToLoad = null;
            frame = 0;
            Time.time = 0;
            Input.Clear();
            PlayerPrefs.prefs.Clear();
            Random.seed = 0;
        }

        internal static void Guard(System.Action call)
        {
            try { call(); }
            catch (Exception e) { Debug.Log("Exception: " + e); }
        }

        static List<MonoBehaviour> Live()
        {
            return objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        static bool Running(Component c) { return !c.destroyed && c.gameObject.activeInHierarchy; }

        static void Frame()
        {
            Time.time = frame * FrameTime;
            Time.deltaTime = FrameTime;
            frame++;
            AwakeAll();
            foreach (MonoBehaviour c in Live().Where(c => !c.started))
            {
                if (!Running(c)) { continue; }
                c.started = true;
                c.Call("Start");
            }
            // Unity may run FixedUpdate zero or several times a frame on its own fixed timestep.
            // Here it runs exactly once a frame for each started component, before Update.
            foreach (MonoBehaviour c in Live().Where(c => c.started)) { if (Running(c)) { c.Call("FixedUpdate"); } }
            foreach (MonoBehaviour c in Live().Where(c => c.started)) { if (Running(c)) { c.Call("Update"); } }
            Resume(false);
            foreach (MonoBehaviour c in Live()) { if (Running(c)) { c.Call("OnGUI"); } }
            Resume(true);
            Input.EndFrame();
            foreach (var d in destroys.Where(d => d.at <= Time.time + 1e-4f).ToList())
            {
                destroys.Remove(d);
                if (d.target is GameObject go) { DestroyNow(go); }
                else if (d.target is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
            }
            if (levelToLoad != null) { LoadScene(levelToLoad); }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Routine r in routines.ToList())
            {
                object wait = r.body.Current;
                // Unity also stops a coroutine when its object is deactivated. Here only a
                // destroyed owner drops a routine, so routines of an inactive object keep
                // resuming.
                if (r.owner == null) { routines.Remove(r); }
                else if (endOfFrame ? wait is WaitForEndOfFrame
                    : !(wait is WaitForEndOfFrame) && r.frame < frame && Time.time + 1e-4f >= r.until)
                {
                    Advance(r);
                }
            }
        }

        internal static void Advance(Routine r)
        {
            bool more = false;
            Guard(() => more = r.body.MoveNext());
            if (!more) { routines.Remove(r); return; }
            r.frame = frame;
            r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }

        // Awake runs once for each component on an active object, but not while a scene is being built.
        internal static void AwakeAll()
        {
            if (loading) { return; }
            foreach (Component c in objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components).Where(c => !c.awoken).ToList())
            {
                c.awoken = true;
                c.Call("Awake");
            }
        }

        internal static GameObject Copy(GameObject source, Transform parent)
        {
            GameObject go = new GameObject(source.name) { activeSelf = source.activeSelf };
            go.transform.parent = parent;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            go.components.AddRange(source.components.Skip(1).Select(c => c.CloneTo(go)));
            foreach (Transform child in source.transform.children) { Copy(child.gameObject, go.transform); }
            return go;
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) { return; }
            foreach (Transform child in go.transform.children.ToList()) { DestroyNow(child.gameObject); }
            // Unity calls OnDisable before OnDestroy. Here only OnDestroy runs, and only on
            // components whose Awake has run.
            foreach (Component c in go.components.Where(c => c.awoken).ToList()) { c.Call("OnDestroy"); }
            foreach (Component c in go.components) { c.destroyed = true; }
            go.destroyed = true;
            if (go.transform.parent != null) { go.transform.parent.children.Remove(go.transform); }
            objects.Remove(go);
        }
    }
}
