// Stand-in for Unity's engine (UnityEngine): the player loop that host/ and the tests drive, the script lifecycle found by reflection, and Time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static bool s_Loading;
        static float s_FixedAccumulator;

        /// <summary>Builds a scene: objects made inside get Awake and OnEnable only once it is all built, in creation order.</summary>
        public static void LoadScene(Action build)
        {
            s_Loading = true;
            try { build(); }
            finally { s_Loading = false; }
            foreach (GameObject go in s_Objects.ToArray()) if (go.activeInHierarchy) Wake(go);
        }

        /// <summary>Takes a built object out of the scene: it becomes an asset that Instantiate copies, as a prefab is.</summary>
        public static GameObject Prefab(GameObject root)
        {
            foreach (GameObject go in Tree(root)) s_Objects.Remove(go);
            return root;
        }

        /// <summary>The scene's root objects, in creation order.</summary>
        public static IEnumerable<GameObject> Roots { get { return s_Objects.Where(g => g.transform.parent == null).ToArray(); } }

        /// <summary>Runs one frame of the given length: fixed steps with physics, Update, coroutines, LateUpdate, then the destroys.</summary>
        public static void Frame(float seconds)
        {
            Screen.ApplyResolution();
            Time.unscaledDeltaTime = seconds;
            Time.unscaledTime += seconds;
            Time.frameCount++;
            float scaled = seconds * Time.timeScale;
            s_FixedAccumulator += scaled;
            // Every whole fixed step in the frame runs here with no cap, unlike Unity, which
            // limits a frame's fixed steps through Time.maximumDeltaTime.
            while (Time.fixedDeltaTime > 0 && s_FixedAccumulator >= Time.fixedDeltaTime)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = scaled;
            Time.time += scaled;
            foreach (MonoBehaviour mb in Live()) if (!mb.m_StartCalled) { mb.m_StartCalled = true; Invoke(mb, "Start"); }
            Broadcast("Update");
            foreach (MonoBehaviour mb in Live()) mb.RunCoroutines();
            Input.EndFrame();
            Broadcast("LateUpdate");
            Application.EndFrame();
            FlushDestroys();
        }

        /// <summary>Destroys every object and starts the clock again, for tests.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_ToDestroy.Clear();
            Physics2D.s_Contacts.Clear();
            Time.Reset();
            Screen.ApplyResolution();
            s_FixedAccumulator = 0;
            Input.Clear();
        }

        public static void SendToAll(string method, params object[] args)
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (go.activeInHierarchy) foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) if (mb.enabled) Invoke(mb, method, args);
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
                if (go.activeInHierarchy) foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) if (mb.enabled && mb.m_Awoken) list.Add(mb);
            return list;
        }

        static void Broadcast(string method)
        {
            foreach (MonoBehaviour mb in Live()) if (mb.isActiveAndEnabled && !mb.m_Destroyed) Invoke(mb, method);
        }

        internal static MethodInfo Find(Type type, string method)
        {
            if (s_Methods.TryGetValue((type, method), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == method);
            return s_Methods[(type, method)] = found;
        }

        internal static void Invoke(object target, string method, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), method);
            if (m == null) return;
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static void Wake(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (!go.activeInHierarchy) return;
                if (!mb.m_Awoken) { mb.m_Awoken = true; Invoke(mb, "Awake"); }
                if (mb.enabled && go.activeInHierarchy && !mb.m_Destroyed) Invoke(mb, "OnEnable");
            }
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform.m_Children.ToArray()) foreach (GameObject g in Tree(c.gameObject)) yield return g;
        }

        internal static void Activated(GameObject root)
        {
            if (s_Loading) return;
            foreach (GameObject go in Tree(root).ToArray()) if (go.activeInHierarchy) Wake(go);
        }

        /// <summary>Makes the change that deactivates the tree, then stops its scripts: OnDisable sees it inactive, as in Unity.</summary>
        internal static void Deactivate(GameObject root, Action change)
        {
            MonoBehaviour[] live = Tree(root).Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToArray();
            change();
            foreach (MonoBehaviour mb in live)
            {
                mb.StopAllCoroutines();
                if (mb.enabled && mb.m_Awoken) Invoke(mb, "OnDisable");
            }
        }

        internal static void Added(Component c)
        {
            if (!s_Loading && c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
            {
                mb.m_Awoken = true;
                Invoke(mb, "Awake");
                if (mb.enabled) Invoke(mb, "OnEnable");
            }
        }

        internal static void QueueDestroy(Object obj) { if (!s_ToDestroy.Contains(obj)) s_ToDestroy.Add(obj); }

        static void FlushDestroys()
        {
            while (s_ToDestroy.Count > 0)
            {
                Object obj = s_ToDestroy[0];
                s_ToDestroy.RemoveAt(0);
                if (obj) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go, () => go.m_ActiveSelf = false);
                foreach (GameObject g in Tree(go).Reverse().ToArray())
                {
                    foreach (Component c in g.m_Components.ToArray()) Dispose(c);
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
                go.transform.m_Parent?.m_Children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled && mb.m_Awoken) Invoke(mb, "OnDisable");
                Dispose(c);
                c.gameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void Dispose(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.m_Awoken) Invoke(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = fixedTime = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
