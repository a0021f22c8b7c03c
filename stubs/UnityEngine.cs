// Stand-in for the Unity engine (namespace UnityEngine), written for this project so the game's
// scripts can compile and run outside Unity. It is not Unity's code: it only provides the small part
// of the engine the scripts and the console host use, with plain behaviour and no rendering.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    // ------------------------------------------------------------------------------------------
    // Objects
    // ------------------------------------------------------------------------------------------

    public class Object
    {
        static int s_nextId;

        internal int m_id = ++s_nextId;
        internal bool m_destroyed;
        internal bool m_beingDestroyed;
        string m_name = "";

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static void Destroy(Object obj)
        {
            if (obj is null || obj.m_destroyed || obj.m_beingDestroyed) return;
            // Destruction happens at once, so the object already compares equal to null on the
            // caller's next line. Unity delays it until after the current frame's Update loop, and
            // the object stays usable until then.
            Engine.Destroy(obj);
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Engine.InstantiateGameObject(original, null, false, out _);
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Engine.InstantiateGameObject(original, parent, true, out _);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.InstantiateAny(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Engine.InstantiateAny(original, parent, true);
        }

        internal Object CloneRaw()
        {
            // Every field is copied, private and unserialized ones included. Unity's Instantiate
            // copies only serialized fields, so in Unity a private field without SerializeField
            // starts the clone at its initial value.
            var copy = (Object)MemberwiseClone();
            copy.m_id = ++s_nextId;
            copy.m_destroyed = false;
            copy.m_beingDestroyed = false;
            return copy;
        }

        static bool IsNull(Object o) { return o is null || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        // Same object, or null against a destroyed one (reference-based otherwise, so lists and
        // dictionaries never mix up two different destroyed objects).
        public override bool Equals(object other)
        {
            if (other is null) return m_destroyed;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return m_id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_asset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_transform = rect ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.objects.Add(this);
            Engine.components.Add(m_transform);
            if (components != null)
                foreach (var t in components)
                    if (t != null && !typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        // Bare object for Instantiate: not registered, no transform yet.
        internal GameObject(Engine.Bare _) { }

        public Transform transform { get { return m_transform; } }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_transform; !(t is null); t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value) return;
            m_activeSelf = value;
            Engine.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent: '" + componentType + "' is not a concrete Component type.");
            if (m_destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_transform is RectTransform))
                    return ReplaceTransformWithRect();
                return m_transform;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (Engine.IsLive(this))
            {
                Engine.components.Add(c);
                Engine.EnsureAwake(c);
            }
            return c;
        }

        RectTransform ReplaceTransformWithRect()
        {
            var old = m_transform;
            var rt = new RectTransform();
            rt.m_gameObject = this;
            rt.m_localPosition = old.m_localPosition;
            rt.m_localScale = old.m_localScale;
            rt.m_localEulerAngles = old.m_localEulerAngles;
            rt.m_parent = old.m_parent;
            if (!(old.m_parent is null))
            {
                int i = old.m_parent.m_children.IndexOf(old);
                old.m_parent.m_children[i] = rt;
            }
            rt.m_children = old.m_children;
            foreach (var child in rt.m_children) child.m_parent = rt;
            old.m_children = new List<Transform>();
            old.m_parent = null;
            old.m_destroyed = true;
            m_components[m_components.IndexOf(old)] = rt;
            m_transform = rt;
            int li = Engine.components.IndexOf(old);
            if (li >= 0) Engine.components[li] = rt;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components)
                if (c is T t && !c.m_destroyed) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (var c in m_components)
                if (c is T t && !c.m_destroyed) result.Add(t);
            return result.ToArray();
        }

        public void SendMessage(string methodName)
        {
            // The method is called even when the object is inactive, and nothing happens when no
            // component has it. Unity sends no message to an inactive object, and with its default
            // RequireReceiver option it logs an error when no component has the method.
            Engine.SendMessage(this, methodName);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_enableState; // OnEnable was called and OnDisable not yet

        public GameObject gameObject { get { return m_gameObject; } }

        public Transform transform { get { return m_gameObject is null ? null : m_gameObject.m_transform; } }

        public override string name
        {
            get { return m_gameObject is null ? base.name : m_gameObject.name; }
            set { if (m_gameObject is null) base.name = value; else m_gameObject.name = value; }
        }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }

        // Engine types that own reference-type values (not Objects) deep-copy them here after a clone.
        internal virtual void AfterClone() { }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (!m_destroyed && !(m_gameObject is null)) Engine.Sync(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float delay)
        {
            if (m_destroyed) return;
            Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, due = Engine.time + delay });
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(e => ReferenceEquals(e.owner, this) && e.method == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (m_destroyed || m_gameObject is null || !Engine.IsLive(m_gameObject) || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = this };
            co.m_stack.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal int m_yieldFrame;
        internal double m_resumeAt = double.NegativeInfinity;
        internal Coroutine m_waitFor;
        internal Coroutine() { }
    }


    // ------------------------------------------------------------------------------------------
    // Transforms
    // ------------------------------------------------------------------------------------------

    public class Transform : Component
    {
        internal Vector3 m_localPosition;
        internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);
        internal Vector3 m_localEulerAngles;
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        internal Transform() { }

        public Vector3 position
        {
            // Only the parents' positions are added up, and their scale and rotation are ignored.
            // Unity's world position is also scaled and rotated by every parent.
            get { return m_parent is null ? m_localPosition : m_parent.position + m_localPosition; }
            set { m_localPosition = m_parent is null ? value : value - m_parent.position; }
        }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Vector3 localEulerAngles { get { return m_localEulerAngles; } set { m_localEulerAngles = value; } }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent is not null && parent.m_destroyed) parent = null;
            if (ReferenceEquals(parent, m_parent)) return;
            for (var p = parent; !(p is null); p = p.m_parent)
            {
                if (ReferenceEquals(p, this))
                {
                    Debug.LogError("SetParent: a transform cannot be parented under itself or its children.");
                    return;
                }
            }
            Vector3 world = position;
            if (!(m_parent is null)) m_parent.m_children.Remove(this);
            m_parent = parent;
            if (!(parent is null)) parent.m_children.Add(this);
            // Only the world position is kept. Unity, with worldPositionStays, also keeps the
            // world rotation and scale by changing the local ones.
            if (worldPositionStays) position = world;
            Engine.RefreshHierarchy(m_gameObject);
        }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index) { return m_children[index]; }
    }

    public class RectTransform : Transform
    {
        internal Vector2 m_sizeDelta;

        internal RectTransform() { }

        public Vector2 anchoredPosition
        {
            // anchoredPosition is read and written as the local position's x and y. In Unity it is
            // measured from the anchors' reference point to the pivot, so the two match only for
            // some anchor and pivot settings.
            get { return new Vector2(m_localPosition.x, m_localPosition.y); }
            set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
        }

        public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }

        /// <summary>
        /// The rect here always starts at (0, 0) and takes its size from sizeDelta. In Unity, x and
        /// y are minus the pivot times the size, and the size equals sizeDelta only when all four
        /// anchors coincide.
        /// </summary>
        public Rect rect { get { return new Rect(0f, 0f, m_sizeDelta.x, m_sizeDelta.y); } }
    }

    // ------------------------------------------------------------------------------------------
    // Values
    // ------------------------------------------------------------------------------------------

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

        public Vector2 normalized
        {
            get { float m = magnitude; return m > 1e-5f ? new Vector2(x / m, y / m) : zero; }
        }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
        public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) { return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        // Equal when closer than 1e-5, so rounding noise does not count as a change.
        public static bool operator ==(Vector2 a, Vector2 b) { float dx = a.x - b.x, dy = a.y - b.y; return dx * dx + dy * dy < 1e-10f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public override bool Equals(object other) { return other is Vector2 v && x.Equals(v.x) && y.Equals(v.y); }
        public override int GetHashCode() { return HashCode.Combine(x, y); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public Vector3 normalized
        {
            get { float m = magnitude; return m > 1e-5f ? new Vector3(x / m, y / m, z / m) : zero; }
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        // Equal when closer than 1e-5, so rounding noise does not count as a change.
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return dx * dx + dy * dy + dz * dz < 1e-10f;
        }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object other) { return other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }

        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10f;
        }
        public static bool operator !=(Color x, Color y) { return !(x == y); }

        public override bool Equals(object other)
        {
            return other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
        }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Abs(float f) { return Math.Abs(f); }

        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        // Goes 0 -> length -> 0 as t grows by 2 * length.
        public static float PingPong(float t, float length)
        {
            if (length <= 0f) return 0f;
            float period = length * 2f;
            float m = t - (float)Math.Floor(t / period) * period;
            return length - Math.Abs(m - length);
        }

        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    }

    public static class Random
    {
        internal static System.Random s_rng = new System.Random();

        public static void InitState(int seed) { s_rng = new System.Random(seed); }

        // Anywhere between the two bounds, whichever is larger.
        public static float Range(float min, float max) { return min + (max - min) * (float)s_rng.NextDouble(); }

        // Upper bound excluded; min when max <= min.
        public static int Range(int min, int max) { return max <= min ? min : s_rng.Next(min, max); }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        Keyframe[] m_keys;
        bool m_ease; // segments follow a smooth S (zero slope at each key) instead of a straight line

        /// <summary>
        /// Keys made with Keyframe(time, value) give straight segments here. In Unity those keys
        /// have zero tangents, so the same curve follows an S between keys, as EaseInOut does here.
        /// </summary>
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_keys.Clone(); }
            set
            {
                m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_keys, (p, q) => p.time.CompareTo(q.time));
            }
        }

        public float Evaluate(float t)
        {
            if (m_keys.Length == 0) return 0f;
            if (t <= m_keys[0].time) return m_keys[0].value;
            var last = m_keys[m_keys.Length - 1];
            if (t >= last.time) return last.value;
            for (int i = 1; i < m_keys.Length; i++)
            {
                var k1 = m_keys[i];
                if (t > k1.time) continue;
                var k0 = m_keys[i - 1];
                float span = k1.time - k0.time;
                float u = span > 0f ? (t - k0.time) / span : 1f;
                if (m_ease) u = u * u * (3f - 2f * u);
                return k0.value + (k1.value - k0.value) * u;
            }
            return last.value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var curve = Linear(timeStart, valueStart, timeEnd, valueEnd);
            curve.m_ease = true;
            return curve;
        }
    }

    // ------------------------------------------------------------------------------------------
    // Engine services
    // ------------------------------------------------------------------------------------------

    public static class Time
    {
        static float s_timeScale = 1f;

        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)Engine.time; } }
        public static float timeSinceLevelLoad { get { return (float)Engine.timeSinceLevelLoad; } }
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void ResetAll()
        {
            s_timeScale = 1f;
            deltaTime = 0f;
            frameCount = 0;
            Engine.time = 0;
            Engine.timeSinceLevelLoad = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_thisFrame = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return s_thisFrame.Contains(key); }
        /// <summary>
        /// GetKeyUp is true in the same frame as GetKeyDown, since a press here goes down and up at
        /// once. In Unity it is true in the frame the key is let go, after it has been held.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return s_thisFrame.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 unless a caller sets it. Unity's Screen.width and
        /// height are read-only and report the real window.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get
            {
                // The first enabled camera on an active object, in creation order, is returned.
                // Unity's Camera.main is the first enabled camera tagged MainCamera, so here an
                // untagged camera can be returned where Unity would give null.
                foreach (var c in Engine.components)
                    if (c is Camera cam && !cam.m_destroyed && cam.m_enabled && cam.m_gameObject.activeInHierarchy)
                        return cam;
                return null;
            }
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// version can be set here. In Unity it is read-only and comes from the player settings.
        /// </summary>
        public static string version { get; set; } = "1.0";

        public static void OpenURL(string url) { Console.Out.WriteLine("[url] " + url); }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void ClearLogHandlers() { logMessageReceived = null; }

        internal static void RaiseLog(string condition, LogType type)
        {
            // The stack trace passed to handlers is always empty. Unity passes the call stack as
            // text, subject to the project's stack trace settings.
            logMessageReceived?.Invoke(condition, string.Empty, type);
        }

        /// <summary>As a phone app closes: the host reads no more lines once EngineLoop.quit is set.</summary>
        public static void Quit()
        {
            Console.Out.WriteLine("[app] the game quit");
            EngineLoop.quit = true;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write("[log] ", message, LogType.Log); }
        public static void LogError(object message) { Write("[error] ", message, LogType.Error); }

        static void Write(string prefix, object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Application.RaiseLog(text, type);
            if (EngineLoop.muteLogs) return;
            Console.Out.WriteLine(prefix + text);
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
        };

        // Only fields take part, as in Unity's serializer; properties (like Vector3.magnitude) do not.
        static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
                if (info.Properties[i].AttributeProvider is PropertyInfo) info.Properties.RemoveAt(i);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            // Only public fields are filled, because System.Text.Json's IncludeFields covers
            // public fields only. Unity's JsonUtility also fills private fields marked
            // SerializeField.
            return JsonSerializer.Deserialize<T>(json, s_options);
        }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        internal static string s_path;
        internal static bool s_dirty;

        public static int GetInt(string key, int defaultValue = 0)
        {
            return s_values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { s_values[key] = value; s_dirty = true; }

        public static string GetString(string key, string defaultValue = "")
        {
            return s_values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value) { s_values[key] = value ?? ""; s_dirty = true; }

        /// <summary>
        /// Save writes only when EngineLoop.UsePrefsFile has given a path. Otherwise it just clears
        /// the dirty flag, and the values last only as long as the process. Unity's Save writes to
        /// the platform's own preference storage.
        /// </summary>
        public static void Save()
        {
            if (s_path != null) WriteFile(s_path);
            s_dirty = false;
        }

        // File layout: { "key": { "int": 5 }, "other": { "string": "x" }, ... }
        static void WriteFile(string path)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            string temp = path + ".tmp";
            using (var stream = File.Create(temp))
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var pair in s_values)
                {
                    w.WriteStartObject(pair.Key);
                    switch (pair.Value)
                    {
                        case int i: w.WriteNumber("int", i); break;
                        default: w.WriteString("string", (string)pair.Value); break;
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.Move(temp, path, true);
        }

        internal static void LoadFile(string path)
        {
            using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (var entry in doc.RootElement.EnumerateObject())
                {
                    foreach (var typed in entry.Value.EnumerateObject())
                    {
                        switch (typed.Name)
                        {
                            case "int": s_values[entry.Name] = typed.Value.GetInt32(); break;
                            case "string": s_values[entry.Name] = typed.Value.GetString(); break;
                        }
                    }
                }
            }
        }
    }

    // ------------------------------------------------------------------------------------------
    // Drawing state (nothing is drawn)
    // ------------------------------------------------------------------------------------------

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

        public Material() { }

        public void SetFloat(string name, float value) { m_floats[name] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystem : Component
    {
        bool m_playing;
        public void Play() { m_playing = true; }
        /// <summary>
        /// isPlaying stays true once Play has been called. In Unity, a system that does not loop
        /// stops, and isPlaying turns false, once its duration is over and its particles are gone.
        /// </summary>
        public bool isPlaying { get { return m_playing; } }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public class GUIStyle { }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    // ------------------------------------------------------------------------------------------
    // Attributes (markers only)
    // ------------------------------------------------------------------------------------------

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    // ------------------------------------------------------------------------------------------
    // The stand-in's own API for the host and the tests
    // ------------------------------------------------------------------------------------------

    public static class EngineLoop
    {
        public static bool muteLogs;

        /// <summary>Set by Application.Quit: the game has ended.</summary>
        public static bool quit;

        /// <summary>Live scene objects (not prefabs, not destroyed) in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects { get { return Engine.objects.ToArray(); } }

        /// <summary>Starts building a scene: until EndLoad, nothing gets a callback.</summary>
        public static void BeginLoad() { Engine.loading = true; }

        /// <summary>Awake, then OnEnable, for every component not awoken yet on active live objects.</summary>
        public static void EndLoad()
        {
            Engine.loading = false;
            foreach (var go in Engine.objects.ToArray())
            {
                if (!Engine.IsLive(go)) continue;
                foreach (var c in go.m_components.ToArray())
                    if (!c.m_destroyed && ReferenceEquals(c.m_gameObject, go)) Engine.EnsureAwake(c);
            }
        }

        /// <summary>Turns root and its subtree into an asset: not live, never updated or found.</summary>
        public static void MakePrefab(GameObject root)
        {
            if (root is null) throw new ArgumentNullException(nameof(root));
            var t = root.m_transform;
            if (!(t.m_parent is null))
            {
                t.m_parent.m_children.Remove(t);
                t.m_parent = null;
            }
            foreach (var go in Engine.Subtree(root))
            {
                go.m_asset = true;
                Engine.objects.Remove(go);
                Engine.assets.Add(go);
                foreach (var c in go.m_components)
                {
                    Engine.components.Remove(c);
                    if (c is MonoBehaviour mb) Engine.ForgetScheduled(mb);
                }
            }
        }

        /// <summary>One frame: time, Starts, Updates, coroutines, Invokes, then keys cleared and prefs saved.</summary>
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Engine.time += Time.deltaTime;
            Engine.timeSinceLevelLoad += Time.deltaTime;

            Input.s_thisFrame.Clear();
            Input.s_thisFrame.UnionWith(Input.s_pending);
            Input.s_pending.Clear();

            if (!Engine.loading)
            {
                Engine.RunStarts();
                Engine.RunUpdates();
                Engine.RunCoroutines();
                Engine.RunInvokes();
            }

            Input.s_thisFrame.Clear();
            // Changed preferences are written at the end of every frame that changed them. Unity
            // writes them only on Save or when the application quits.
            if (PlayerPrefs.s_dirty && PlayerPrefs.s_path != null) PlayerPrefs.Save();
        }

        /// <summary>During the next Step only, GetKeyDown, GetKeyUp and GetKey are true for k.</summary>
        public static void PressKey(KeyCode k) { Input.s_pending.Add(k); }

        /// <summary>OnApplicationFocus(hasFocus) on every live, active and enabled MonoBehaviour.</summary>
        public static void Focus(bool hasFocus)
        {
            if (Engine.loading) return;
            foreach (var c in Engine.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !Engine.Running(mb)) continue;
                var m = Engine.FindMethod(mb.GetType(), "OnApplicationFocus", Engine.BoolArg);
                if (m != null) Engine.Call(m, mb, new object[] { hasFocus });
            }
        }

        /// <summary>Calls Update once as the editor would for an [ExecuteInEditMode] script, with Debug muted.</summary>
        public static void EditModeUpdate(MonoBehaviour c)
        {
            if (c is null) throw new ArgumentNullException(nameof(c));
            if (!c.GetType().IsDefined(typeof(ExecuteInEditMode), true))
                throw new InvalidOperationException(c.GetType().Name + " is not marked [ExecuteInEditMode].");
            var m = Engine.FindMethod(c.GetType(), "Update", Type.EmptyTypes);
            if (m == null) return;
            bool wasMuted = muteLogs;
            muteLogs = true;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally { muteLogs = wasMuted; }
        }

        /// <summary>Forgets every object (no callbacks) and resets Time, Input and PlayerPrefs.</summary>
        public static void Reset()
        {
            foreach (var go in Engine.objects) Engine.MarkDestroyed(go);
            foreach (var go in Engine.assets) Engine.MarkDestroyed(go);
            Engine.objects.Clear();
            Engine.components.Clear();
            Engine.assets.Clear();
            foreach (var co in Engine.coroutines) co.m_done = true;
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            Engine.loading = false;
            quit = false;
            Application.ClearLogHandlers();
            global::GCenter.id = string.Empty;
            Time.ResetAll();
            Input.s_pending.Clear();
            Input.s_thisFrame.Clear();
            PlayerPrefs.s_values.Clear();
            PlayerPrefs.s_path = null;
            PlayerPrefs.s_dirty = false;
        }

        /// <summary>Keeps PlayerPrefs in a file: loads it now if it exists; Save and Step write it.</summary>
        public static void UsePrefsFile(string path)
        {
            PlayerPrefs.s_values.Clear();
            PlayerPrefs.s_dirty = false;
            PlayerPrefs.s_path = path;
            if (path != null && File.Exists(path)) PlayerPrefs.LoadFile(path);
        }
    }

    // The machinery behind the classes above.
    internal static class Engine
    {
        internal sealed class Bare { }

        internal sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<GameObject> assets = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static bool loading;
        internal static double time;
        internal static double timeSinceLevelLoad;

        internal static readonly Type[] BoolArg = { typeof(bool) };
        const double TimeEpsilon = 1e-6;

        internal static bool IsLive(GameObject go) { return !go.m_destroyed && !go.m_asset; }

        internal static bool Running(MonoBehaviour mb)
        {
            var go = mb.m_gameObject;
            return !mb.m_destroyed && mb.m_awoken && mb.m_enabled && !(go is null) && IsLive(go) && go.activeInHierarchy;
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            AddSubtree(root, list);
            return list;
        }

        static void AddSubtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var child in go.m_transform.m_children.ToArray()) AddSubtree(child.m_gameObject, list);
        }

        // ---- life cycle ----

        internal static void EnsureAwake(Component c)
        {
            if (loading || c.m_destroyed) return;
            if (!c.m_awoken)
            {
                var go = c.m_gameObject;
                if (!IsLive(go) || !go.activeInHierarchy) return;
                c.m_awoken = true;
                if (c is MonoBehaviour) CallLifecycle(c, "Awake");
            }
            Sync(c);
        }

        // Calls OnEnable / OnDisable when a behaviour's "active and enabled" state has changed.
        internal static void Sync(Component c)
        {
            if (loading || !(c is MonoBehaviour mb)) return;
            var go = mb.m_gameObject;
            if (go is null || go.m_asset) return;
            bool should = !mb.m_destroyed && !mb.m_beingDestroyed && mb.m_awoken && mb.m_enabled
                && !(go is null) && IsLive(go) && go.activeInHierarchy;
            if (should && !mb.m_enableState)
            {
                mb.m_enableState = true;
                CallLifecycle(mb, "OnEnable");
            }
            else if (!should && mb.m_enableState)
            {
                mb.m_enableState = false;
                CallLifecycle(mb, "OnDisable");
            }
        }

        internal static void RefreshHierarchy(GameObject root)
        {
            if (loading || root is null || !IsLive(root)) return;
            foreach (var go in Subtree(root))
            {
                foreach (var c in go.m_components.ToArray())
                {
                    if (c.m_destroyed || !ReferenceEquals(c.m_gameObject, go)) continue;
                    if (go.activeInHierarchy) EnsureAwake(c);
                    else
                    {
                        Sync(c);
                        if (c is MonoBehaviour mb && !go.activeInHierarchy) StopCoroutinesOf(mb);
                    }
                }
            }
        }

        internal static void RunStarts()
        {
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_started || !Running(mb)) continue;
                mb.m_started = true;
                var result = CallLifecycle(mb, "Start");
                if (result is IEnumerator routine && Running(mb)) mb.StartCoroutine(routine);
            }
        }

        internal static void RunUpdates()
        {
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.m_started || !Running(mb)) continue;
                // Only Update is called each frame. Unity also calls LateUpdate after all Updates
                // and FixedUpdate on its fixed time step, and no script gets either of these here.
                CallLifecycle(mb, "Update");
            }
        }

        // ---- coroutines ----

        internal static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                var top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    LogException(e);
                    FinishCoroutine(co);
                    return;
                }
                if (co.m_done) return; // stopped while running
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { FinishCoroutine(co); return; }
                    continue;
                }
                object current = top.Current;
                co.m_yieldFrame = Time.frameCount;
                co.m_resumeAt = double.NegativeInfinity;
                co.m_waitFor = null;
                if (current is IEnumerator nested) { co.m_stack.Push(nested); continue; }
                if (current is Coroutine other) co.m_waitFor = other;
                else if (current is WaitForSeconds wait) co.m_resumeAt = time + wait.m_seconds;
                return;
            }
        }

        internal static void FinishCoroutine(Coroutine co)
        {
            co.m_done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutinesOf(MonoBehaviour mb)
        {
            foreach (var co in coroutines.ToArray())
                if (ReferenceEquals(co.m_owner, mb)) FinishCoroutine(co);
        }

        internal static void ForgetScheduled(MonoBehaviour mb)
        {
            StopCoroutinesOf(mb);
            invokes.RemoveAll(e => ReferenceEquals(e.owner, mb));
        }

        internal static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.m_done) continue;
                var owner = co.m_owner;
                var go = owner.m_gameObject;
                if (owner.m_destroyed || go is null || !IsLive(go) || !go.activeInHierarchy)
                {
                    FinishCoroutine(co);
                    continue;
                }
                bool ready = !(co.m_waitFor is null)
                    ? co.m_waitFor.m_done
                    : Time.frameCount > co.m_yieldFrame && time >= co.m_resumeAt - TimeEpsilon;
                if (ready) Advance(co);
            }
        }

        internal static void RunInvokes()
        {
            var due = new List<InvokeEntry>();
            foreach (var e in invokes)
                if (time >= e.due - TimeEpsilon) due.Add(e);
            if (due.Count == 0) return;
            due = due.OrderBy(e => e.due).ToList(); // stable: equal times keep the order they were asked
            foreach (var e in due) invokes.Remove(e);
            foreach (var e in due)
            {
                if (e.owner.m_destroyed) continue;
                var m = FindMethod(e.owner.GetType(), e.method, Type.EmptyTypes);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                    continue;
                }
                Call(m, e.owner, null);
            }
        }

        // ---- messages and reflection ----

        static readonly Dictionary<(Type, string, string), MethodInfo> s_methods = new Dictionary<(Type, string, string), MethodInfo>();

        // A method by name and exact parameter types, public or private, declared anywhere in the class chain.
        internal static MethodInfo FindMethod(Type type, string name, Type[] parameters)
        {
            var key = (type, name, string.Join(",", (object[])parameters));
            if (s_methods.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
                found = t.GetMethod(name, flags, null, parameters, null);
            s_methods[key] = found;
            return found;
        }

        internal static object CallLifecycle(Component c, string name)
        {
            var m = FindMethod(c.GetType(), name, Type.EmptyTypes);
            return m == null ? null : Call(m, c, null);
        }

        // Like Unity, an exception thrown by a script is logged and the engine goes on.
        internal static object Call(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        static void LogException(Exception e)
        {
            Debug.LogError(e.ToString());
        }

        internal static void SendMessage(GameObject go, string methodName)
        {
            foreach (var c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), methodName, Type.EmptyTypes);
                if (m == null) continue;
                Call(m, mb, null);
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.m_asset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (!(c.m_gameObject is null) && c.m_gameObject.m_asset)
                {
                    Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                    return;
                }
                DestroyComponent(c);
            }
            else obj.m_destroyed = true;
        }

        static void DestroyGameObject(GameObject root)
        {
            var tree = Subtree(root);
            foreach (var go in tree)
            {
                go.m_beingDestroyed = true;
                foreach (var c in go.m_components) c.m_beingDestroyed = true;
            }
            if (!loading)
            {
                foreach (var go in tree)
                    foreach (var c in go.m_components.ToArray())
                        if (!c.m_destroyed) Sync(c);
                foreach (var go in tree)
                    foreach (var c in go.m_components.ToArray())
                        if (!c.m_destroyed && c.m_awoken && c is MonoBehaviour) CallLifecycle(c, "OnDestroy");
            }
            var t = root.m_transform;
            if (!(t.m_parent is null))
            {
                t.m_parent.m_children.Remove(t);
                t.m_parent = null;
            }
            foreach (var go in tree)
            {
                MarkDestroyed(go);
                objects.Remove(go);
                foreach (var c in go.m_components)
                {
                    components.Remove(c);
                    if (c is MonoBehaviour mb) ForgetScheduled(mb);
                }
            }
        }

        static void DestroyComponent(Component c)
        {
            c.m_beingDestroyed = true;
            if (!loading)
            {
                Sync(c);
                if (c.m_awoken && c is MonoBehaviour) CallLifecycle(c, "OnDestroy");
            }
            c.m_destroyed = true;
            c.m_beingDestroyed = false;
            if (!(c.m_gameObject is null)) c.m_gameObject.m_components.Remove(c);
            components.Remove(c);
            if (c is MonoBehaviour mb) ForgetScheduled(mb);
        }

        internal static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            go.m_beingDestroyed = false;
            foreach (var c in go.m_components)
            {
                c.m_destroyed = true;
                c.m_beingDestroyed = false;
                c.m_enableState = false;
            }
        }

        // ---- instantiation ----

        internal static T InstantiateAny<T>(T original, Transform parent, bool useParent) where T : Object
        {
            if (original is null || original.m_destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go)
                return (T)(Object)InstantiateGameObject(go, parent, useParent, out _);
            if (original is Component c)
            {
                InstantiateGameObject(c.m_gameObject, parent, useParent, out var map);
                return (T)map[c];
            }
            return (T)original.CloneRaw();
        }

        internal static GameObject InstantiateGameObject(GameObject original, Transform parent, bool useParent,
            out Dictionary<Object, Object> map)
        {
            if (original is null || original.m_destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(parent is null) && parent.m_destroyed) parent = null;
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copies = new List<Component>();
            var root = CloneTree(original, map, copies);
            foreach (var copy in copies) FixReferences(copy, map);

            var rt = root.m_transform;
            if (useParent)
            {
                if (!(parent is null))
                {
                    rt.m_parent = parent;
                    parent.m_children.Add(rt);
                }
            }
            else rt.m_localPosition = original.m_transform.position;

            foreach (var go in Subtree(root))
            {
                objects.Add(go);
                components.AddRange(go.m_components);
            }
            RefreshHierarchy(root);
            return root;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map, List<Component> copies)
        {
            var copy = new GameObject(new Bare());
            // The clone keeps the original's name unchanged. Unity appends (Clone) to it, so code
            // that finds objects by name sees a difference.
            copy.name = original.name;
            copy.m_activeSelf = original.m_activeSelf;
            map[original] = copy;
            foreach (var c in original.m_components)
            {
                var cc = (Component)c.CloneRaw();
                cc.m_gameObject = copy;
                cc.m_awoken = false;
                cc.m_started = false;
                cc.m_enableState = false;
                if (cc is Transform ct)
                {
                    ct.m_parent = null;
                    ct.m_children = new List<Transform>();
                }
                if (ReferenceEquals(c, original.m_transform)) copy.m_transform = (Transform)cc;
                copy.m_components.Add(cc);
                map[c] = cc;
                copies.Add(cc);
            }
            foreach (var child in original.m_transform.m_children)
            {
                var childCopy = CloneTree(child.m_gameObject, map, copies);
                childCopy.m_transform.m_parent = copy.m_transform;
                copy.m_transform.m_children.Add(childCopy.m_transform);
            }
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        // Reference-type fields that belong to scripts (or to engine types' own state), not the
        // engine's bookkeeping in Object, Component, Behaviour, MonoBehaviour and the transforms.
        static FieldInfo[] RemapFields(Type type)
        {
            if (s_fields.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                    || t == typeof(Transform) || t == typeof(RectTransform))
                    continue;
                foreach (var f in t.GetFields(flags))
                    if (!f.FieldType.IsValueType && f.FieldType != typeof(string) && !f.IsLiteral) list.Add(f);
            }
            cached = list.ToArray();
            s_fields[type] = cached;
            return cached;
        }

        static void FixReferences(Component copy, Dictionary<Object, Object> map)
        {
            foreach (var f in RemapFields(copy.GetType()))
            {
                object value = f.GetValue(copy);
                if (value == null) continue;
                object remapped = Remap(value, map);
                if (!ReferenceEquals(remapped, value)) f.SetValue(copy, remapped);
            }
            copy.AfterClone();
        }

        static object RemapElement(object value, Dictionary<Object, Object> map)
        {
            return value is Object o && map.TryGetValue(o, out var m) ? m : value;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object)
                return RemapElement(value, map);
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                if (array.Rank == 1 && !array.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapElement(copy.GetValue(i), map), i);
                return copy;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var source = (IList)value;
                var copy = (IList)Activator.CreateInstance(type, source.Count);
                foreach (var item in source) copy.Add(RemapElement(item, map));
                return copy;
            }
            return value;
        }
    }
}
