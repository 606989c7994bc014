// Stand-in for the Unity engine's core (UnityEngine, UnityEngine.SceneManagement): objects, components,
// transforms, the frame loop, coroutines, time, input, preferences and scene loading, with only what the
// game's scripts call and what the host (example/) needs to drive a frame. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Takes the object and its children out of the scene.
        public static void Destroy(Object obj) => ((GameObject)obj).destroyed = true;
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T Instantiate<T>(T original) where T : Object
        {
            var t = ((GameObject)(Object)original).transform;
            return Instantiate(original, t.position, t.rotation);
        }

        // Copies the hierarchy and its components, then points every field that referred inside the
        // original at the copy.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<object, object>();
            var copy = Copy((GameObject)(Object)original, map);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            object Map(object o) => o != null && map.TryGetValue(o, out var m) ? m : o;
            foreach (var c in map.Values.OfType<Component>())
                for (var type = c.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = f.GetValue(c);
                        if (value is Object[] array)
                        {
                            var items = (Object[])array.Clone();
                            for (int i = 0; i < items.Length; i++) items[i] = (Object)Map(items[i]);
                            value = items;
                        }
                        f.SetValue(c, Map(value));
                    }
            return (T)(Object)copy;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (var c in original.components.Skip(1))
                copy.components.Add((Component)(map[c] = c.MemberwiseClone()));
            foreach (var child in original.transform.children)
                Copy(child.gameObject, map).transform.Link(copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool active = true, destroyed, kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool gone => destroyed || transform.parent != null && transform.parent.gameObject.gone;
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        // Keeps the world position and rotation.
        public void SetParent(Transform p)
        {
            var (pos, rot) = (position, rotation);
            Link(p);
            (position, rotation) = (pos, rot);
        }

        internal void Link(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
        public void Rotate(Vector3 axis, float angle) => localRotation *= Quaternion.AngleAxis(angle, axis);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
    }

    public class MonoBehaviour : Component
    {
        public bool enabled = true;

        // Runs the first step at once; the rest run after the frame's updates.
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Engine.Routine { owner = this, steps = routine };
            if (r.Next()) Engine.routines.Add(r);
        }

        public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.steps == routine);
        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    // The host's handle on the engine: launch a build's scenes, run frames, see that the game quit.
    public static class Engine
    {
        public static bool quit;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static double now;
        static int frame;
        static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>(), started = new HashSet<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator steps;
            double at;
            int after;

            internal bool Ready => frame > after && now >= at;

            internal bool Next()
            {
                if (!steps.MoveNext()) return false;
                (at, after) = (now + (steps.Current is WaitForSeconds w ? w.seconds : 0), frame);
                return true;
            }
        }

        // A new start of the program: preferences read from the file, the scenes of the build, scene 0 loaded.
        public static void Launch(string prefsFile, params Action[] scenes)
        {
            objects.Clear();
            routines.Clear();
            awoken.Clear();
            started.Clear();
            Physics.touching.Clear();
            (now, quit, Time.timeScale, Input.held, Input.last, Input.mouseX) = (0, false, 1, false, false, 0);
            PlayerPrefs.Load(prefsFile);
            SceneManager.scenes = scenes;
            SceneManager.LoadScene(0);
        }

        // One frame of 1/60 s: Awake and Start of new behaviours, a physics step, Update, then coroutines.
        public static void Frame()
        {
            objects.RemoveAll(g => g.gone);
            frame++;
            Time.deltaTime = Time.timeScale / 60f;
            now += Time.deltaTime;
            var live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in live)
                if (b.gameObject.activeInHierarchy && awoken.Add(b)) Send(b, "Awake");
            foreach (var b in live)
                if (b.enabled && b.gameObject.activeInHierarchy && started.Add(b)) Send(b, "Start");
            Physics.Step();
            foreach (var b in live)
                if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "Update");
            foreach (var r in routines.ToList())
                if (routines.Contains(r) && r.Ready && (!r.owner.gameObject.activeInHierarchy || !r.Next()))
                    routines.Remove(r);
            Input.last = Input.held;
        }

        // Calls a message by name, private or not, as Unity does.
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var m))
                messages[key] = m = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public static class Time
    {
        public static float deltaTime, timeScale = 1;
    }

    // The host sets what the finger does; a press starts on the first frame it is held.
    public static class Input
    {
        public static bool held;
        public static float mouseX;
        internal static bool last;
        /// <summary>
        /// The button number is ignored, so every button reads as the one finger; in Unity each
        /// button is separate.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => held && !last;
        public static bool GetMouseButton(int button) => held;
        /// <summary>
        /// Mouse X is the value the host sets, held for every frame, not the mouse's movement since
        /// the last frame as in Unity.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? mouseX : 0;
    }

    public static class Application
    {
        /// <summary>
        /// This only saves and sets Engine.quit, so the host must stop its own loop; Unity ends the
        /// player.
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // Kept in memory across scene loads, written to the file on quit and read at the next launch.
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, float> values;
        public static float GetFloat(string key) => values.TryGetValue(key, out var v) ? v : 0;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static int GetInt(string key) => (int)GetFloat(key);
        public static void SetInt(string key, int value) => SetFloat(key, value);
        public static void Save() => File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));

        internal static void Load(string file)
        {
            path = file;
            values = File.Exists(file) ? File.ReadLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture)) : new Dictionary<string, float>();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        internal static Action[] scenes;
        static int active;
        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        // Destroys every object that is not kept, then builds the scene again.
        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (var g in Engine.objects.Where(g => g.transform.parent == null && !g.kept)) g.destroyed = true;
            active = sceneBuildIndex;
            scenes[active]();
        }
    }
}
