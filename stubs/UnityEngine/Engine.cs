// Plain stand-in for the Unity engine: objects, components, transforms, sprites and the frame loop.
// Nothing is rendered; the host prints the scene instead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Destroying a GameObject runs OnDestroyed on its MonoBehaviours, destroys its children and
    /// detaches it, so it ends with a null parent and out of roots. FrameLoop.Run drives the frames
    /// over the remaining active, enabled behaviours. Each frame it calls Start and Update, found
    /// by reflection, then steps coroutines and raises Tick.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Destruction happens at once here, whereas Unity defers it to the end of the current
        /// frame.
        /// </summary>
        public static void Destroy(GameObject go)
        {
            go.DestroyTree();
        }
    }

    public class GameObject : Object
    {
        /// <summary>The active root objects of the scene, in creation order.</summary>
        public static readonly List<GameObject> roots = new List<GameObject>();

        public readonly RectTransform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            roots.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) { active = value; }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform)) return transform;
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return null;
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            foreach (Component c in components)
                (c as MonoBehaviour)?.OnDestroyed();
            foreach (Transform child in new List<Transform>(transform.children))
                child.gameObject.DestroyTree();
            destroyed = true;
            transform.SetParent(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public RectTransform transform { get { return gameObject.transform; } }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
    }

    public class WaitForEndOfFrame { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the first step at once, then one step a frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine };
            // Whatever the routine yields, including WaitForEndOfFrame, it resumes at the next
            // frame's StepCoroutines. Unity resumes a WaitForEndOfFrame at the end of the same
            // frame.
            if (routine.MoveNext()) coroutines.Add(c);
            return c;
        }

        internal void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (destroyed || !c.routine.MoveNext()) coroutines.Remove(c);
        }

        internal virtual void OnDestroyed()
        {
            destroyed = true;
            coroutines.Clear();
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent { get { return _parent; } }

        public void SetParent(Transform value)
        {
            if (_parent != null) _parent.children.Remove(this);
            else GameObject.roots.Remove(gameObject);
            _parent = value;
            if (value != null) value.children.Add(this);
            else if (!gameObject.destroyed) GameObject.roots.Add(gameObject);
        }

        public Vector3 position
        {
            // Only parent offsets are added here, while Unity's position also applies the parents'
            // rotation and scale.
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }
    }

    public class Texture2D : Object
    {
        public int width;
        public int height;
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored; the sprite only takes the texture's name.
            return new Sprite { name = texture.name };
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class AudioClip : Object { }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 up { get { return new Vector2(0, 1); } }
        public static float Distance(Vector2 a, Vector2 b) { return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y)); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return a * d; }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        /// <summary>
        /// Components must match exactly here, unlike Unity, which treats vectors closer than about
        /// 1e-5 as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public override bool Equals(object o) { return o is Vector3 v && v == this; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard output rather than the Unity console.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Application
    {
        /// <summary>Where records are saved; settable.</summary>
        public static string persistentDataPath = "save";
    }

    /// <summary>Runs frames of 1/30 s: Start once and Update on each active MonoBehaviour, then coroutines, then Tick.</summary>
    public static class FrameLoop
    {
        public const float frameTime = 1f / 30f;
        /// <summary>Called once a frame after the behaviours; the framework's timers and tweens hang here.</summary>
        public static event Action Tick;
        static readonly Dictionary<Type, MethodInfo[]> methods = new Dictionary<Type, MethodInfo[]>();

        public static void Run(float seconds)
        {
            for (int frame = 0; frame < Math.Round(seconds / frameTime); frame++)
            {
                Time.deltaTime = frameTime;
                List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
                foreach (GameObject root in GameObject.roots.ToArray())
                    Collect(root, behaviours);
                foreach (MonoBehaviour b in behaviours)
                {
                    MethodInfo[] m = Methods(b.GetType());
                    if (!b.started)
                    {
                        b.started = true;
                        m[0]?.Invoke(b, null);
                    }
                    m[1]?.Invoke(b, null);
                }
                foreach (MonoBehaviour b in behaviours)
                    b.StepCoroutines();
                Tick?.Invoke();
            }
        }

        static void Collect(GameObject go, List<MonoBehaviour> into)
        {
            if (!go.activeSelf || go.destroyed) return;
            foreach (Component c in go.components)
                if (c is MonoBehaviour b && b.enabled) into.Add(b);
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, into);
        }

        static MethodInfo[] Methods(Type type)
        {
            if (!methods.TryGetValue(type, out MethodInfo[] m))
            {
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                m = new[] { type.GetMethod("Start", flags, null, Type.EmptyTypes, null), type.GetMethod("Update", flags, null, Type.EmptyTypes, null) };
                methods[type] = m;
            }
            return m;
        }
    }
}
