// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): not the engine, only the members the
// scripts call, with the Unity behaviour they rely on. Engine plays the part of Unity's player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Objects compare by reference only: a destroyed object never equals null here, whereas
    /// Unity's overloaded == makes it do so.
    /// </summary>
    public class Object
    {
        /// <summary>
        /// A component's name is its own field, null unless set, while Unity's Component.name is
        /// its GameObject's name.
        /// </summary>
        public string name;

        // Clones the whole hierarchy, with no parent, and returns the clone's matching part.
        public static T Instantiate<T>(T original) where T : Object
        {
            var g = original as GameObject ?? ((Component)(Object)original).gameObject;
            var c = GameObject.Clone(g, null);
            c.SetActive(g.activeSelf);
            return c as T ?? (T)(Object)c.comps[g.comps.IndexOf((Component)(Object)original)];
        }

        // The object and its children leave the scene at the end of the frame.
        public static void Destroy(Object o) => Engine.doomed.Add((GameObject)o);

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        public Transform transform;
        /// <summary>
        /// Any string can be set as a tag here; Unity throws for a tag not defined in its tag
        /// manager.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        internal List<Component> comps = new List<Component>();
        bool self = true;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            Engine.all.Add(this);
            foreach (Type t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => Change(() => self = value);

        // Runs a change, then sends Awake and OnEnable, or OnDisable, where activeInHierarchy flipped.
        internal void Change(Action change)
        {
            var tree = Tree().ToList();
            var was = tree.Select(g => g.activeInHierarchy).ToList();
            change();
            for (int i = 0; i < tree.Count; i++)
                if (tree[i].activeInHierarchy != was[i])
                    foreach (MonoBehaviour b in tree[i].comps.OfType<MonoBehaviour>().ToList()) b.Enable(!was[i]);
        }

        IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.kids.ToList().SelectMany(k => k.gameObject.Tree()));

        public T GetComponent<T>() where T : Component => transform as T ?? comps.OfType<T>().FirstOrDefault();

        public Component AddComponent(Type t)
        {
            var c = (Component)Activator.CreateInstance(t);
            c.gameObject = this;
            comps.Add(c);
            if (activeInHierarchy && c is MonoBehaviour b) b.Enable(true);
            return c;
        }

        /// <summary>
        /// An undefined tag gives an empty array in this stub, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        internal static GameObject Clone(GameObject g, Transform parent)
        {
            // A clone keeps the original's name, while Unity's Instantiate appends "(Clone)" to
            // it.
            var c = new GameObject(g.name, g.transform.GetType()) { tag = g.tag, layer = g.layer, self = parent != null && g.self };
            c.transform.SetParent(parent);
            Copy(g.transform, c.transform);
            foreach (Component k in g.comps) Copy(k, c.AddComponent(k.GetType()));
            foreach (Transform k in g.transform.kids) Clone(k.gameObject, c.transform);
            return c;
        }

        static void Copy(object from, object to)
        {
            // Public fields are copied as they are, so one that points inside the cloned hierarchy
            // still points at the original. Unity redirects such references to the copies.
            foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) f.SetValue(to, f.GetValue(from));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        internal void Enable(bool on)
        {
            if (on && !awoken) { awoken = true; Send("Awake"); }
            Send(on ? "OnEnable" : "OnDisable");
        }

        // Messages are found by name, private ones too, as Unity does.
        internal void Send(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    // The part of Unity's player: the scene and its frame loop.
    public static class Engine
    {
        internal static List<GameObject> all = new List<GameObject>(), doomed = new List<GameObject>();

        // Disables and removes every object, as loading a scene does.
        public static void NewScene()
        {
            foreach (GameObject g in all.Where(g => g.transform.parent == null).ToList()) g.SetActive(false);
            all.Clear();
            doomed.Clear();
        }

        // The host's commands run between frames, so what they destroyed goes first.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Flush();
            var live = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour b in live.Where(b => !b.started)) { b.started = true; b.Send("Start"); }
            foreach (MonoBehaviour b in live.Where(b => b.gameObject.activeInHierarchy)) b.Send("Update");
            foreach (MonoBehaviour b in live.Where(b => b.gameObject.activeInHierarchy)) b.Send("LateUpdate");
            Flush();
        }

        static void Flush()
        {
            foreach (GameObject g in doomed.Distinct().ToList())
            {
                // Removal only disables the object, which sends OnDisable. Unity also sends
                // OnDestroy, which never comes here.
                g.SetActive(false);
                g.transform.SetParent(null);
                all.RemoveAll(o => o == g || o.transform.IsChildOf(g.transform));
            }
            doomed.Clear();
        }

        public static void Pause(bool pause)
        {
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>()) b.Send("OnApplicationPause", pause);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition, localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;
        Transform _parent;
        internal List<Transform> kids = new List<Transform>();

        public Transform parent => _parent;
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        internal bool IsChildOf(Transform t) => _parent != null && (_parent == t || _parent.IsChildOf(t));

        // Keeps the local values.
        public void SetParent(Transform p) => gameObject.Change(() =>
        {
            _parent?.kids.Remove(this);
            _parent = p;
            p?.kids.Add(this);
        });

        internal Vector3 scale => _parent == null ? localScale : Vector3.Scale(_parent.scale, localScale);

        public Vector3 position
        {
            // Parent rotation plays no part here, and rotation is one plain field for both world
            // and local. In Unity, position and rotation also go through each parent's rotation.
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.scale, localPosition);
            set => localPosition = _parent == null ? value : Vector3.Scale(value - _parent.position, _parent.scale.inverse);
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Rect rect => new Rect { width = sizeDelta.x, height = sizeDelta.y };
    }

    public struct Rect { public float width, height; }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal Vector3 inverse => new Vector3(1 / x, 1 / y, 1 / z);
        internal N.Vector3 N => new N.Vector3(x, y, z);
        public float magnitude => N.Length();
        public Vector3 normalized => magnitude > 0 ? this / magnitude : this;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }

    // The math is System.Numerics'.
    public struct Quaternion
    {
        N.Quaternion q;
        public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };

        // z along forward, y toward up; a zero forward gives identity.
        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            if (forward.magnitude == 0) return identity;
            N.Vector3 f = N.Vector3.Normalize(forward.N), r = N.Vector3.Normalize(N.Vector3.Cross(up.N, f)), u = N.Vector3.Cross(f, r);
            var m = new N.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1);
            return new Quaternion { q = N.Quaternion.CreateFromRotationMatrix(m) };
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion { q = N.Quaternion.Slerp(a.q, b.q, Mathf.Clamp(t, 0, 1)) };

        public static Vector3 operator *(Quaternion r, Vector3 v)
        {
            N.Vector3 w = N.Vector3.Transform(v.N, r.q);
            return new Vector3(w.X, w.Y, w.Z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static int Range(int min, int max) => rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Time { public static float deltaTime; }
    /// <summary>
    /// A fixed, writable 1080 by 1920 screen, where Unity's Screen.width and height are read-only
    /// and come from the real display.
    /// </summary>
    public static class Screen { public static int sleepTimeout, width = 1080, height = 1920; }
    public static class Application { public static int targetFrameRate; }

    // Kept in a file beside the program, so a saved value is there at the next start.
    public static class PlayerPrefs
    {
        static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, string> Read() =>
            File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "") => Read().TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            var d = Read();
            d[key] = value;
            File.WriteAllLines(file, d.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public class TextAsset : Object { public string text; }

    // Reads Resources/NAME.txt beside the program.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(f) ? (T)(Object)new TextAsset { name = path, text = File.ReadAllText(f) } : null;
        }
    }

    public class Canvas : Component { }

    // A perspective camera that looks along +z from its position.
    public class Camera : Component
    {
        public float fieldOfView = 60;

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Ray ScreenPointToRay(Vector3 p)
        {
            float k = (float)Math.Tan(fieldOfView * Math.PI / 360) / (Screen.height / 2f);
            return new Ray(transform.position, new Vector3((p.x - Screen.width / 2f) * k, (p.y - Screen.height / 2f) * k, 1).normalized);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public class CircleCollider2D : Component { public float radius = 0.5f; }
    public struct RaycastHit { public Component collider; }

    public struct RaycastHit2D
    {
        public CircleCollider2D collider;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    // No 3D colliders exist in this game, so no ray hits one.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }
    }

    public static class Physics2D
    {
        // The nearest active circle, on a layer of the mask, that the ray crosses in the circle's plane.
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask) => new RaycastHit2D
        {
            collider = (from c in Object.FindObjectsOfType<CircleCollider2D>()
                        where (layerMask & 1 << c.gameObject.layer) != 0 && ray.direction.z != 0
                        let p = c.transform.position
                        let d = (p.z - ray.origin.z) / ray.direction.z
                        where d >= 0 && d <= distance && Vector3.Distance(ray.GetPoint(d), p) <= c.radius * c.transform.scale.x
                        orderby d
                        select c).FirstOrDefault()
        };
    }
}

namespace UnityEngine.UI
{
    public class Image : Component { public Color color = new Color(1, 1, 1); }
    public class Text : Component { public Color color = new Color(1, 1, 1); public string text = ""; }
    public class InputField : Component { public string text = ""; }
    /// <summary>
    /// These draw and lay out nothing. Unity's GridLayoutGroup also places its children in cells of
    /// 100 by 100 unless set, where this cellSize starts at zero.
    /// </summary>
    public class GridLayoutGroup : Component { public Vector2 cellSize; }
}
