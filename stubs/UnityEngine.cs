// Stand-in for the Unity engine's core (UnityEngine): objects and components, the frame loop that
// Unity itself hides (Engine.Step), coroutines, time, preferences, input and application calls.
// Nothing is rendered, played or simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a && b ? ReferenceEquals(a, b) : (bool)a == (bool)b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Copies a GameObject with its children and their components; references inside the
        /// copied hierarchy point at the copies, outside ones stay. The copy is active.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            // The original is cast to GameObject, so passing a component throws
            // InvalidCastException here. Unity's Instantiate also accepts a component and returns
            // that component on the copy.
            GameObject copy = Copy((GameObject)(Object)original, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // Unity leaves the copy as active as the original was; this one is made active even
            // from an inactive original.
            copy.SetActive(true);
            return (T)(Object)copy;
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(parent ? source.name : source.name + "(Clone)") { tag = source.tag };
            copy.activeSelf = source.activeSelf;
            copy.transform.parent = parent;
            copy.transform.position = source.transform.position;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (Transform child in source.transform)
            {
                Copy(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        // Copies the serializable state: objects (remapped), arrays (remapped element-wise), strings and
        // values. Other collections keep the copy's own fresh instance.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(from);
                    // Private fields are copied too unless marked NonSerialized, and List fields
                    // keep the copy's own instance. Unity's Instantiate copies serialized fields,
                    // Lists included, and leaves private fields without SerializeField at their
                    // initial values.
                    if (field.Attributes.HasFlag(FieldAttributes.NotSerialized) || !(value is Object || value is Array || value is string || field.FieldType.IsValueType))
                    {
                        continue;
                    }
                    if (value is Array array)
                    {
                        array = (Array)array.Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            array.SetValue(Remap(array.GetValue(i), map), i);
                        }
                        value = array;
                    }
                    field.SetValue(to, Remap(value, map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map) =>
            value is Object o && map.TryGetValue(o, out Object copy) ? copy : value;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>Removes the object at the end of the frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add((obj, Engine.gameTime + t));

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).persistent = true;

        /// <summary>
        /// No OnDisable or OnDestroy is called on the removed scripts, whereas Unity calls them
        /// when an object is destroyed.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform)
                {
                    DestroyNow(child.gameObject);
                }
                go.SetActive(false);
                go.components.ForEach(c => c.destroyed = true);
                go.transform.parent = null;
                Engine.objects.Remove(go);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool persistent;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        internal bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>Deactivating ends the coroutines of the scripts below, as in Unity.</summary>
        public void SetActive(bool value)
        {
            // No OnDisable or OnEnable reaches the scripts here, whereas Unity sends them when an
            // object is hidden or shown.
            if (!value)
            {
                foreach (MonoBehaviour script in GetComponentsInChildren<MonoBehaviour>())
                {
                    script.routines.Clear();
                }
            }
            activeSelf = value;
        }

        /// <summary>
        /// Awake waits for the next Engine.Step; Unity calls Awake and OnEnable inside AddComponent
        /// when the object is active.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        // Arrays and lists that a loaded scene would hold empty are made empty, not null.
        internal Component Attach(Component component)
        {
            component.gameObject = this;
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type type = field.FieldType;
                if (field.GetValue(component) == null && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    field.SetValue(component, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
                }
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>The object's own components and those of its active children.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = components.OfType<T>().ToList();
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>());
                }
            }
            return found.ToArray();
        }

        /// <summary>Calls the method, private ones too, on each of the object's scripts.</summary>
        public void SendMessage(string methodName, object value)
        {
            // A method that no script has is skipped silently, whereas Unity's SendMessage logs an
            // error by default when nothing receives it.
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList())
            {
                script.Call(methodName, value);
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject owner;
        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        [NonSerialized] internal readonly List<Routine> routines = new List<Routine>();

        /// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // No Coroutine handle is returned, and a script on an inactive object can start one.
            // Unity returns a Coroutine and refuses to start one on an inactive object.
            var started = new Routine { body = routine };
            routines.Add(started);
            started.Resume(this);
        }

        public static void print(object message) => Console.WriteLine(message);

        internal void Call(string method, params object[] args)
        {
            MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, info.GetParameters().Length == 0 ? null : args, null);
        }
    }

    internal class Routine
    {
        internal IEnumerator body;
        int readyFrame;
        double readyGameTime, readyRealTime;

        internal bool Ready => Engine.frame >= readyFrame && Engine.gameTime >= readyGameTime && Engine.realTime >= readyRealTime;

        internal void Resume(MonoBehaviour owner)
        {
            if (!body.MoveNext())
            {
                owner.routines.Remove(this);
                return;
            }
            readyFrame = Engine.frame + 1;
            readyGameTime = Engine.gameTime + ((body.Current as WaitForSeconds)?.seconds ?? 0);
            readyRealTime = Engine.realTime + ((body.Current as WaitForSecondsRealtime)?.seconds ?? 0);
        }
    }

    /// <summary>Waits in game time: it stands still while Time.timeScale is 0.</summary>
    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) => this.seconds = seconds;
    }

    /// <summary>The engine's frame loop, which Unity runs by itself.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        internal static int frame;
        internal static double gameTime, realTime;

        /// <summary>Runs one frame of that many real seconds.</summary>
        public static void Step(float seconds)
        {
            frame++;
            realTime += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            gameTime += Time.deltaTime;
            Each<MonoBehaviour>(s => !s.awoken, s => { s.awoken = true; s.Call("Awake"); });
            Each<MonoBehaviour>(s => s.enabled && !s.started, s => { s.started = true; s.Call("Start"); });
            Each<MonoBehaviour>(s => s.enabled && s.started, s => s.Call("Update"));
            Each<MonoBehaviour>(s => true, s => s.routines.ToList().ForEach(r => ResumeIfReady(s, r)));
            Each<NavMeshAgent>(a => a.enabled, a => a.Move());
            Each<MonoBehaviour>(s => s.enabled && s.started, s => s.Call("LateUpdate"));
            foreach (var destroy in destroys.Where(d => d.due <= gameTime).ToList())
            {
                destroys.Remove(destroy);
                if (destroy.obj)
                {
                    Object.DestroyNow(destroy.obj);
                }
            }
            Input.keysDown.Clear();
            SceneManager.EndOfFrame();
        }

        // A routine that an earlier one ended in this frame stays ended.
        static void ResumeIfReady(MonoBehaviour owner, Routine routine)
        {
            if (owner.routines.Contains(routine) && routine.Ready)
            {
                routine.Resume(owner);
            }
        }

        // Calls act on each component of type T whose object is active and that is not destroyed,
        // checked again just before each call.
        static void Each<T>(Func<T, bool> when, Action<T> act) where T : Component
        {
            foreach (T item in objects.ToList().SelectMany(o => o.components.OfType<T>()).ToList())
            {
                if (item && item.gameObject.activeInHierarchy && when(item))
                {
                    act(item);
                }
            }
        }

        /// <summary>Begins from an empty world: every object destroyed, persistent ones too, time
        /// scale 1, preferences cleared.</summary>
        public static void Reset()
        {
            objects.ToList().ForEach(Object.DestroyNow);
            destroys.Clear();
            Input.keysDown.Clear();
            SceneManager.DropPendingLoad();
            Time.timeScale = 1;
            PlayerPrefs.DeleteAll();
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; internal set; }
    }

    /// <summary>Kept in memory.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object value) ? (int)value : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object value) ? (string)value : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void Save() { }
        public static void DeleteAll() => values.Clear();
    }

    /// <summary>
    /// Only K exists, unlike Unity's full KeyCode list.
    /// </summary>
    public enum KeyCode { K }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Presses the key for the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);
    }

    public static class Application
    {
        /// <summary>
        /// Prints the address instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[application] would open " + url);

        /// <summary>No renderer: writes a blank placeholder file of that name.</summary>
        public static void CaptureScreenshot(string filename, int superSize) => File.WriteAllBytes(filename, new byte[0]);
    }

    public class HideInInspector : Attribute { }

    public class AsyncOperation
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}
