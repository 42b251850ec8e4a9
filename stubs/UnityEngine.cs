// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): not Unity, only the members that the
// game, host/ and tests/ call, doing the plain thing. There is no renderer: screen and world are one
// plane, and RectTransform.anchoredPosition is the same point as Transform.position.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StbImageSharp;

namespace UnityEngine
{
    /// <summary>
    /// Not a Unity API: starts an empty world and runs its frames, as the player loop would.
    /// </summary>
    public static class UnityStandIn
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<IEnumerator> coroutines = new List<IEnumerator>();
        internal static Dictionary<string, int> prefs = new Dictionary<string, int>();
        internal static string prefsPath;

        public static bool busy => coroutines.Count > 0;   // a coroutine or a tween still runs

        public static void Start(string playerPrefsPath) {  // empty world, prefs read back from the file
            objects.Clear();
            coroutines.Clear();
            prefsPath = playerPrefsPath;
            prefs = File.Exists(prefsPath)
                ? File.ReadAllLines(prefsPath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                : new Dictionary<string, int>();
            Input.held = Input.wasHeld = false;
        }

        public static void Mouse(Vector3 position, bool held) {
            Input.mousePosition = position;
            Input.held = held;
        }

        public static void Key(KeyCode key) {  // down in the next frame only
            Input.key = key;
        }

        public static void Frame() {  // Awake and OnEnable, Start, Update, then one step of each coroutine
            List<IEnumerator> running = new List<IEnumerator>(coroutines);
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.awoken)) {
                b.Enable();
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started)) {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in Behaviours()) {
                b.Call("Update");
            }
            foreach (IEnumerator routine in running) {
                Step(routine);
            }
            Input.wasHeld = Input.held;
            Input.key = null;
        }

        static List<MonoBehaviour> Behaviours() {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
        }

        internal static void Step(IEnumerator routine) {
            try {
                if (routine.MoveNext()) {
                    if (!coroutines.Contains(routine)) coroutines.Add(routine);
                    return;
                }
            } catch (Exception e) {
                Debug.LogError(e);   // Unity logs an exception and goes on with the next frame
            }
            coroutines.Remove(routine);
        }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Unity runs Awake and OnEnable of an active copy inside Instantiate; here they wait for
        /// the next Frame. Because the awoken and started flags are copied too, a copy of an object
        /// that has already run Awake or Start never runs them.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent) {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, copies);
            // Fields that point inside the original point inside the copy.
            foreach (Component c in copies.Values.OfType<Component>()) {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType) {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (f.GetValue(c) is Object o && copies.TryGetValue(o, out Object inside)) f.SetValue(c, inside);
                    }
                }
            }
            copy.transform.SetParent(parent);
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> copies) {
            GameObject copy = (GameObject)original.MemberwiseClone();
            copies[original] = copy;
            // MemberwiseClone copies fields shallowly, so a list or array field is shared by
            // original and copy, where Unity's Instantiate gives the copy its own serialized lists
            // and arrays.
            copy.components = original.components.Select(c => (Component)(copies[c] = (Component)c.MemberwiseClone())).ToList();
            copy.transform.parent = null;
            copy.transform.children = new List<Transform>();
            foreach (Transform child in original.transform.children) {
                Transform t = Copy(child.gameObject, copies).transform;
                t.parent = copy.transform;
                copy.transform.children.Add(t);
            }
            UnityStandIn.objects.Add(copy);
            return copy;
        }

        /// <summary>
        /// Unity defers Destroy to the end of the frame and calls OnDisable and OnDestroy; here the
        /// object leaves at once and no message is sent.
        /// </summary>
        public static void Destroy(GameObject gameObject) {  // the object and its children leave the world
            foreach (Transform child in gameObject.transform.children.ToList()) Destroy(child.gameObject);
            gameObject.transform.SetParent(null);
            gameObject.active = false;
            UnityStandIn.objects.Remove(gameObject);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public int layer;

        public GameObject(string name) {
            this.name = name;
            AddComponent<RectTransform>();
            UnityStandIn.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Enable();
        }

        void Enable() {  // OnEnable through the part of the hierarchy that has just become active
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>()) b.Enable();
            foreach (Transform child in transform.children.Where(c => c.gameObject.active)) child.gameObject.Enable();
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void Enable() {
            if (!awoken) {
                awoken = true;
                Call("Awake");
            }
            Call("OnEnable");
        }

        internal void Call(string message) {
            // A message declared to return IEnumerator is only called, so its body never runs;
            // Unity would start such a Start as a coroutine.
            MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try {
                m?.Invoke(this, null);
            } catch (TargetInvocationException e) {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Unity stops a behaviour's coroutines when its object is deactivated or destroyed, and
        /// returns a Coroutine; here the routine keeps running and nothing is returned.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) {  // runs to the first yield now, then a step a frame
            UnityStandIn.Step(routine);
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent { get; internal set; }

        public void SetParent(Transform newParent) {  // the world position stays
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }

        public Transform GetChild(int index) {
            return children[index];
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot;

        public Vector2 anchoredPosition {
            get { return position; }
            set { position = new Vector3(value.x, value.y, position.z); }
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 operator *(Vector2 v, float d) => new Vector2(v.x * d, v.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static float Distance(Vector2 a, Vector2 b) {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        readonly int width;
        readonly Color[] pixels;

        public Texture2D(int width, int height) {
            this.width = width;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {  // rows counted from the bottom
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++) {
                Array.Copy(pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            }
            return block;
        }

        public void SetPixels(Color[] colors) {
            colors.CopyTo(pixels, 0);
        }

        public void Apply() {
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Decodes Resources/&lt;path&gt;.png beside the program, bottom row first; null when it is missing.
        /// </summary>
        public static T Load<T>(string path) where T : Object {
            // Only PNG files load, and only as Texture2D; any other T gives null through the cast,
            // while Unity loads any asset type from a Resources folder.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!File.Exists(file)) return null;
            ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
            Color[] colors = new Color[image.Width * image.Height];
            for (int i = 0; i < colors.Length; i++) {
                int p = ((image.Height - 1 - i / image.Width) * image.Width + i % image.Width) * 4;
                colors[i] = new Color(image.Data[p] / 255f, image.Data[p + 1] / 255f, image.Data[p + 2] / 255f, image.Data[p + 3] / 255f);
            }
            Texture2D texture = new Texture2D(image.Width, image.Height) { name = Path.GetFileNameWithoutExtension(file) };
            texture.SetPixels(colors);
            return texture as T;
        }
    }

    public static class PlayerPrefs
    {
        public static int GetInt(string key, int defaultValue = 0) {
            return UnityStandIn.prefs.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) {
            UnityStandIn.prefs[key] = value;
        }

        public static void Save() {
            File.WriteAllLines(UnityStandIn.prefsPath, UnityStandIn.prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) {
            return random.Next(minInclusive, maxExclusive);
        }
    }

    public static class Application
    {
        public static string identifier = "com.example.game.puzzle";

        public static void OpenURL(string url) {
            Console.WriteLine("open " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message) {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message) {
            Console.WriteLine("warning: " + message);
        }

        public static void LogError(object message) {
            Console.WriteLine("error: " + message);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 second, whereas Unity measures each frame.
        /// </summary>
        public static float deltaTime = 1f / 60;
    }

    public enum KeyCode { Escape }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>
    /// The mouse and keys as the host sets them; there is no touch screen.
    /// </summary>
    public static class Input
    {
        internal static bool held, wasHeld;
        internal static KeyCode? key;

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => 0;

        public static Touch GetTouch(int index) {
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        /// <summary>
        /// The button number is ignored: every button reads as the one the host holds, whereas
        /// Unity tells the buttons apart.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => held && !wasHeld;
        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonUp(int button) => !held && wasHeld;
        public static bool GetKeyDown(KeyCode k) => key == k;
    }

    public class Camera
    {
        public static Camera main = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            return position;
        }
    }

    public struct ContactFilter2D
    {
        public int layerMask;

        internal bool Passes(Collider2D c) {
            // The layer mask always applies here; Unity's ContactFilter2D checks it only when
            // useLayerMask is set.
            return c.enabled && c.gameObject.activeInHierarchy && (layerMask & 1 << c.gameObject.layer) != 0;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Transform transform => collider?.transform;
    }

    public class Collider2D : Behaviour
    {
    }

    /// <summary>
    /// A box of size around transform.position.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;

        internal static IEnumerable<BoxCollider2D> All(ContactFilter2D filter) {
            return UnityStandIn.objects.Select(g => g.GetComponent<BoxCollider2D>()).Where(c => c != null && filter.Passes(c));
        }

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results) {
            BoxCollider2D[] found = All(contactFilter).Where(c => c != this
                && Math.Abs(c.transform.position.x - transform.position.x) < (c.size.x + size.x) / 2
                && Math.Abs(c.transform.position.y - transform.position.y) < (c.size.y + size.y) / 2).Take(results.Length).ToArray();
            found.CopyTo(results, 0);
            return found.Length;
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Direction and distance are ignored: only colliders containing the origin are found, in
        /// object-list order, while Unity also finds colliders along a nonzero direction and sorts
        /// hits by distance.
        /// </summary>
        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results) {  // a zero direction: the point only
            BoxCollider2D[] found = BoxCollider2D.All(contactFilter).Where(c =>
                Math.Abs(c.transform.position.x - origin.x) <= c.size.x / 2
                && Math.Abs(c.transform.position.y - origin.y) <= c.size.y / 2).Take(results.Length).ToArray();
            for (int i = 0; i < found.Length; i++) results[i].collider = found[i];
            return found.Length;
        }
    }

    /// <summary>
    /// This Animator plays nothing, so no animation event fires; Host.Frame calls WinEvent.Win
    /// itself.
    /// </summary>
    public class Animator : Behaviour
    {
    }

    public class HideInInspectorAttribute : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
        public bool raycastTarget = true;
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }
}
