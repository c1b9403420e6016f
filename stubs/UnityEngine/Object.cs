// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Resources), written for this game's calls: a scene of GameObjects with components, copies by
// Instantiate, destruction at the end of the frame, and blank placeholders for missing assets.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2 }

    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";
        public HideFlags hideFlags;

        public string name { get => NameCore; set => NameCore = value; }
        internal virtual string NameCore { get => m_Name; set => m_Name = value ?? ""; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        /// <summary>As in Unity, a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static Object Instantiate(Object original) => Clone(original, null, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Clone(original, parent, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            // Only GameObjects can be copied in this stub, and anything else throws. Unity can
            // clone any Object, and cloning a component copies its whole GameObject.
            if (!(original is GameObject go))
                throw new ArgumentException("Instantiate: the stand-in copies GameObjects only");
            GameObject copy = go.CloneTree();
            copy.name = go.name + "(Clone)";
            if (parent != null) copy.transform.SetParentRaw(parent);
            else EngineLoop.AddRoot(copy);
            if (place)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            foreach (var b in copy.GetComponentsInTree<MonoBehaviour>())
                EngineLoop.SendMessage(b, "Awake");
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) EngineLoop.QueueDestroy(obj);
        }

        /// <summary>
        /// This does nothing here; in Unity the target is kept alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        readonly Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        /// <summary>A blank stand-in for a missing asset: Find and GetComponent fill in what is asked for.</summary>
        internal bool m_Placeholder;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, false)
        {
            EngineLoop.AddRoot(this);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool placeholder)
        {
            this.name = name;
            m_Placeholder = placeholder;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// This only sets the flag. In Unity, SetActive also sends OnEnable or OnDisable to the
        /// components.
        /// </summary>
        public void SetActive(bool value) => m_Active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour) EngineLoop.SendMessage(c, "Awake");
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var c in m_Components)
                if (c is T t && !c.m_Destroyed) return t;
            // On a placeholder, a missing non-abstract component is added and returned. Unity's
            // GetComponent never adds a component, and it gives null instead.
            if (m_Placeholder && !typeof(T).IsAbstract) return AddComponent<T>();
            return null;
        }

        /// <summary>The components there are; unlike GetComponent, never adds one.</summary>
        public T[] GetComponents<T>() where T : Component
        {
            var list = new List<T>();
            foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }

        internal List<T> GetComponentsInTree<T>() where T : Component
        {
            var list = new List<T>();
            foreach (var c in m_Components) if (c is T t) list.Add(t);
            foreach (Transform child in m_Transform) list.AddRange(child.gameObject.GetComponentsInTree<T>());
            return list;
        }

        /// <summary>The first active scene object with that name.</summary>
        public static GameObject Find(string name)
        {
            foreach (var go in EngineLoop.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal GameObject CloneTree()
        {
            var copy = new GameObject(name, m_Transform is RectTransform, m_Placeholder) { m_Active = m_Active, tag = tag };
            copy.m_Transform.CopyFrom(m_Transform);
            foreach (var c in m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var cc = c.CloneFor(copy);
                copy.m_Components.Add(cc);
            }
            foreach (Transform child in m_Transform)
                child.gameObject.CloneTree().m_Transform.SetParentRaw(copy.m_Transform);
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        internal override string NameCore { get => m_GameObject.name; set => m_GameObject.name = value; }
        public T GetComponent<T>() where T : Component => m_GameObject.GetComponent<T>();

        /// <summary>A copy with the same field values, for Instantiate.</summary>
        internal Component CloneFor(GameObject owner)
        {
            var c = (Component)MemberwiseClone();
            c.m_GameObject = owner;
            c.OnCloned();
            return c;
        }

        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain flag here. In Unity, changing it sends OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_Stopped = true; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        /// <summary>
        /// Stand-in only: makes an object loadable under a path, as an asset would be (the host
        /// and tests register maps and art). A registered GameObject leaves the scene.
        /// </summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) EngineLoop.RemoveRoot(go);
            s_Assets[path] = asset;
        }

        /// <summary>The registered object, else a blank placeholder GameObject named after the path's last part.</summary>
        public static Object Load(string path)
        {
            if (!s_Assets.TryGetValue(path, out var asset))
                s_Assets[path] = asset = new GameObject(path.Substring(path.LastIndexOf('/') + 1), true, true);
            return asset;
        }

        /// <summary>
        /// This does nothing here; in Unity it frees assets that nothing references.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        internal static void Clear() => s_Assets.Clear();
    }
}
