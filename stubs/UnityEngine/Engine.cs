// Stand-in for the Unity player loop and its static services (Time, Application, Screen, Input,
// PlayerPrefs, Debug, coroutines), written for this game's calls. EngineLoop is the stand-in's own
// entry point for the host: one call runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Object> s_Destroy = new List<Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly HashSet<MonoBehaviour> s_Started = new HashSet<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void AddRoot(GameObject go) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => s_Roots.Remove(go);
        internal static void QueueDestroy(Object obj) => s_Destroy.Add(obj);

        /// <summary>Every object in the scene, parents before children.</summary>
        public static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (var root in s_Roots.ToArray()) Collect(root.transform, list);
            return list;
        }

        static void Collect(Transform t, List<GameObject> list)
        {
            if (t.m_Destroyed) return;
            list.Add(t.gameObject);
            foreach (var c in t.m_Children) Collect(c, list);
        }

        /// <summary>Calls a message (Awake, Start, Update, ...) that the behaviour declares, private or not.</summary>
        internal static void SendMessage(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!s_Messages.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Messages[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.Log("Exception in " + c.GetType().Name + "." + message + ": " + e.InnerException); }
        }

        /// <summary>
        /// One frame of 1 / Application.targetFrameRate seconds: Start, FixedUpdate with the
        /// Rigidbody2D moves, Update, coroutines, then the destruction asked for during the frame.
        /// </summary>
        public static void RunFrame()
        {
            // Every frame here advances a fixed 1 / targetFrameRate seconds, using 60 when that is
            // zero or below, so a frame at 60 is about 0.0167 s; in Unity, deltaTime is the
            // measured time of the frame and targetFrameRate is only a request.
            float step = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;

            var behaviours = Live();
            foreach (var b in behaviours)
                if (s_Started.Add(b)) SendMessage(b, "Start");
            // FixedUpdate runs exactly once per frame here and sees the frame's deltaTime; Unity
            // calls it on a fixed timestep, zero or more times per frame, and deltaTime returns
            // fixedDeltaTime inside it.
            foreach (var b in Live()) SendMessage(b, "FixedUpdate");
            foreach (var go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.m_Components)
                        if (c is Rigidbody2D rb && !rb.m_Destroyed) rb.Simulate(Time.deltaTime);
            foreach (var b in Live()) SendMessage(b, "Update");

            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Stopped || !co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy) { s_Coroutines.Remove(co); continue; }
                if (co.Ready()) co.Advance();
                if (co.m_Done) s_Coroutines.Remove(co);
            }

            Input.EndFrame();
            DestroyQueued();
        }

        static List<MonoBehaviour> Live()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.m_Components.ToArray())
                        if (c is MonoBehaviour b && b.enabled && !b.m_Destroyed) list.Add(b);
            return list;
        }

        static void DestroyQueued()
        {
            var queue = s_Destroy.ToArray();
            s_Destroy.Clear();
            foreach (var obj in queue)
            {
                if (obj.m_Destroyed) continue;
                if (obj is GameObject go)
                {
                    foreach (var b in go.GetComponentsInTree<MonoBehaviour>()) SendMessage(b, "OnDestroy");
                    go.transform.Detach();
                    MarkDestroyed(go);
                }
                else
                {
                    if (obj is MonoBehaviour b) SendMessage(b, "OnDestroy");
                    obj.m_Destroyed = true;
                }
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            foreach (Transform child in go.transform) MarkDestroyed(child.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            co.Advance();
            if (!co.m_Done) s_Coroutines.Add(co);
            return co;
        }

        /// <summary>Stand-in only: empties the scene, assets, time and input, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in SceneObjects()) MarkDestroyed(go);
            s_Roots.Clear();
            s_Destroy.Clear();
            s_Coroutines.Clear();
            s_Started.Clear();
            Resources.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            Application.targetFrameRate = 60;
            Input.Reset();
            PlayerPrefs.Reload();
            RenderTexture.active = null;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        float m_ResumeAt;
        internal bool m_Done, m_Stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Stack.Push(routine); }

        internal bool Ready()
        {
            switch (m_Wait)
            {
                case WaitForSeconds _: return Time.time >= m_ResumeAt;
                case WaitUntil w: return w.m_Predicate();
                case Coroutine c: return c.m_Done || c.m_Stopped;
                default: return true;
            }
        }

        /// <summary>Runs until the next yield; a yielded IEnumerator runs nested.</summary>
        internal void Advance()
        {
            while (m_Stack.Count > 0)
            {
                var top = m_Stack.Peek();
                if (!top.MoveNext()) { m_Stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { m_Stack.Push(nested); continue; }
                m_Wait = top.Current;
                if (m_Wait is WaitForSeconds s) m_ResumeAt = Time.time + s.m_Seconds;
                return;
            }
            m_Done = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum RuntimePlatform { WindowsEditor = 7, LinuxPlayer = 13 }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = 60;
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever the machine; Unity reports the real platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>GAME_DATA_DIR, else a folder under the user's local data folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-game-host");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 here, whereas Unity reports the actual screen or window size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    /// <summary>
    /// Only these keys are defined in this stub; Unity's KeyCode has many more, with the same
    /// values for these letters.
    /// </summary>
    public enum KeyCode { None = 0, P = 112, Q = 113, R = 114, W = 119 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_LastKeys = new HashSet<KeyCode>();
        static readonly bool[] s_Mouse = new bool[3], s_LastMouse = new bool[3];
        /// <summary>
        /// mousePosition changes only when the host sets a mouse button here; in Unity it follows
        /// the pointer every frame.
        /// </summary>
        public static Vector3 mousePosition { get; private set; }

        /// <summary>Stand-in only: the host holds or releases a key before a frame.</summary>
        public static void SetKey(KeyCode key, bool held) { if (held) s_Keys.Add(key); else s_Keys.Remove(key); }

        /// <summary>Stand-in only: the host holds or releases a mouse button at a screen point.</summary>
        public static void SetMouse(int button, bool held, Vector3 position) { s_Mouse[button] = held; mousePosition = position; }

        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key) && !s_LastKeys.Contains(key);
        public static bool GetMouseButton(int button) => s_Mouse[button];
        public static bool GetMouseButtonDown(int button) => s_Mouse[button] && !s_LastMouse[button];
        public static bool GetMouseButtonUp(int button) => !s_Mouse[button] && s_LastMouse[button];

        internal static void EndFrame()
        {
            s_LastKeys.Clear();
            s_LastKeys.UnionWith(s_Keys);
            Array.Copy(s_Mouse, s_LastMouse, 3);
        }

        internal static void Reset()
        {
            s_Keys.Clear();
            Array.Clear(s_Mouse);
            EndFrame();
        }
    }

    /// <summary>Kept in a file in Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_Store;
        static string s_File;

        static Store Data
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Store == null || file != s_File)
                {
                    s_File = file;
                    s_Store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                }
                return s_Store;
            }
        }

        static void Set<T>(Dictionary<string, T> dict, string key, T value)
        {
            Remove(key);
            dict[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Data.Floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(Data.Ints, key, value);
        public static void SetFloat(string key, float value) => Set(Data.Floats, key, value);
        public static void SetString(string key, string value) => Set(Data.Strings, key, value);
        public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        static void Remove(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }

        public static void Save()
        {
            string json = JsonSerializer.Serialize(Data);
            File.WriteAllText(s_File, json);
        }

        internal static void Reload() => s_Store = null;
    }

    public static class Debug
    {
        /// <summary>
        /// Prints to standard output here; in Unity it goes to the console and the player log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Does nothing in this stub, whereas Unity draws the ray in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
