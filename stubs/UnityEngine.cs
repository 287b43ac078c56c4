// Stand-in for Unity (UnityEngine, UnityEngine.UI, UnityEngine.Events) and TMPro, which are hosts
// and are not served here. Only the members the plug-in calls, with simple storage. Components get
// their Awake and OnDestroy messages like in Unity, and coroutines advance one step per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// No == operator is defined, so a destroyed object never compares equal to null here, unlike
    /// Unity, where a destroyed Object == null is true.
    /// </summary>
    public class Object
    {
        private static int s_nextId;
        private readonly int _id = ++s_nextId;
        public virtual string name { get; set; } = "";
        public int GetInstanceID() => _id;
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)go.CloneTree(null);
            // A component is copied shallowly and alone, staying on the same GameObject; Unity's
            // Instantiate of a component clones its whole GameObject and returns the copy's
            // component.
            T copy = (T)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Takes effect at once, whereas Unity destroys objects at the end of the frame.
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) { c.gameObject.m_components.Remove(c); Message(c, "OnDestroy"); }
        }

        internal static void Message(object target, string method)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(target, null);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            m_components.Add(transform);
        }

        public void SetActive(bool value) => activeSelf = value;
        /// <summary>
        /// Only parameterless methods are found and a missing receiver is skipped silently; Unity's
        /// SendMessage by default logs an error when no component has the method.
        /// </summary>
        public void SendMessage(string methodName) { foreach (Component c in m_components.ToList()) Message(c, methodName); }
        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            m_components.Add(component);
            // Awake runs even on an inactive GameObject; Unity waits until the object is first
            // active.
            Message(component, "Awake");
            return component;
        }

        /// <summary>
        /// Only each object's own activeSelf is checked, so a child under an inactive parent still
        /// counts, unlike Unity, which skips it when includeInactive is false.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.Walk().Where(t => includeInactive || t.gameObject.activeSelf)
                .SelectMany(t => t.gameObject.m_components.OfType<T>()).ToArray();

        internal GameObject CloneTree(Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.SetParent(parent, false);
            foreach (Component c in m_components.Where(c => !(c is Transform)))
            {
                // The clone shares lists and other reference fields with its original; Unity's
                // Instantiate gives the copy its own serialized lists.
                Component clone = c.Copy();
                clone.gameObject = copy;
                copy.m_components.Add(clone);
            }
            foreach (Transform child in transform.m_children.ToList()) child.gameObject.CloneTree(copy.transform);
            if (parent == null)
                foreach (Transform t in copy.transform.Walk())
                    foreach (Component c in t.gameObject.m_components.ToList()) Message(c, "Awake");
            return copy;
        }

        internal void DestroyTree()
        {
            foreach (Transform t in transform.Walk().ToList())
                foreach (Component c in t.gameObject.m_components.ToList()) Message(c, "OnDestroy");
            transform.SetParent(null, false);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject != null ? gameObject.name : base.name; set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component { }

    public class Coroutine { internal IEnumerator Routine; }

    public class MonoBehaviour : Behaviour
    {
        private static readonly List<Coroutine> s_running = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { Routine = routine };
            if (routine.MoveNext()) s_running.Add(c);
            return c;
        }

        /// <summary>Stand-in for the engine's frame: runs the calls queued for the main thread, then
        /// advances every running coroutine one step.</summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            BepInEx.ThreadingHelper.RunQueued();
            // Every coroutine advances one step per frame whatever it yields, and keeps running
            // after its MonoBehaviour is destroyed; Unity honours yield instructions such as
            // WaitForSeconds and stops a destroyed behaviour's coroutines.
            foreach (Coroutine c in s_running.ToList())
                if (!c.Routine.MoveNext()) s_running.Remove(c);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 position
        {
            // Parent rotation and scale are ignored: world position is just the sum of local
            // positions, and rotation and forward do not follow parents, unlike Unity.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 forward => new Vector3(0f, 0f, 1f);
        public int childCount => m_children.Count;
        public Transform root => parent == null ? this : parent.root;
        public Transform GetChild(int index) => m_children[index];
        public Transform Find(string n) => m_children.FirstOrDefault(c => c.name == n);
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parent?.m_children.Remove(this);
            parent = newParent;
            newParent?.m_children.Add(this);
            if (worldPositionStays) position = world;
        }

        internal IEnumerable<Transform> Walk() => new[] { this }.Concat(m_children.SelectMany(c => c.Walk()));
        public IEnumerator GetEnumerator() => m_children.GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
        public static int Clamp(int v, int min, int max) => Math.Clamp(v, min, max);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        /// <summary>
        /// Uses a fixed absolute tolerance, while Unity scales it with the larger magnitude, so
        /// large values Unity treats as equal differ here.
        /// </summary>
        public static bool Approximately(float a, float b) => MathF.Abs(a - b) < 1e-6f;
    }

    public static class Random
    {
        private static readonly System.Random s_random = new System.Random();
        public static float value => (float)s_random.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) => s_random.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        public static int frameCount;
        public static float unscaledTime => (float)Environment.TickCount64 / 1000f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }

    public class AudioSource : Behaviour { public bool mute; }

    public class ParticleSystem : Component
    {
        private bool _emissionEnabled = true;
        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public bool enabled { get => _system._emissionEnabled; set => _system._emissionEnabled = value; }
        }
    }

    /// <summary>
    /// Stand-in asset bundle. Its stand-in format is text: one asset a line, "name Component ...",
    /// and LoadAsset makes a blank GameObject with those components, or a blank ScriptableObject.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string[]> _assets = new Dictionary<string, string[]>();
        private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(System.IO.Stream stream)
        {
            AssetBundle bundle = new AssetBundle();
            using System.IO.StreamReader reader = new System.IO.StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0 && !parts[0].StartsWith("#")) bundle._assets[parts[0]] = parts.Skip(1).ToArray();
            }
            return bundle;
        }

        public string[] GetAllAssetNames() => _assets.Keys.ToArray();

        public T LoadAsset<T>(string assetName) where T : Object
        {
            if (_loaded.TryGetValue(assetName, out Object done)) return done as T;
            if (!_assets.TryGetValue(assetName, out string[] types)) return null;
            Object asset;
            Type soType = types.Length == 1 ? FindType(types[0]) : null;
            if (soType != null && typeof(ScriptableObject).IsAssignableFrom(soType))
            {
                asset = (Object)Activator.CreateInstance(soType);
                soType.GetField("m_name")?.SetValue(asset, assetName);
            }
            else
            {
                GameObject go = new GameObject(assetName);
                foreach (string typeName in types)
                {
                    Component c = (Component)Activator.CreateInstance(FindType(typeName));
                    c.gameObject = go;
                    go.m_components.Add(c);
                    // A placeholder item is named after its asset, as a placeholder effect is.
                    if (c is ItemDrop drop) drop.m_itemData.m_shared.m_name = assetName;
                }
                asset = go;
            }
            asset.name = assetName;
            _loaded[assetName] = asset;
            return asset as T;
        }

        private static Type FindType(string typeName) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveAllListeners() => _listeners.Clear();
        public void Invoke() { foreach (UnityAction a in _listeners.ToList()) a(); }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}

namespace TMPro
{
    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Truncate = 3 }

    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
        public float fontSize = 18f;
        public bool enableAutoSizing;
        public float fontSizeMin;
        public float fontSizeMax;
        public bool richText;
        public TextOverflowModes overflowMode;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
