// Stand-in for Unity's engine (UnityEngine): GameObject, Component, Behaviour and MonoBehaviour with coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_Started;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            Engine.s_Objects.Add(this);
            if (withTransform) m_Components.Add(new Transform { m_GameObject = this });
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return !m_Destroyed && m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf) return;
            bool was = activeInHierarchy;
            if (was && !value) Engine.Deactivate(this, () => m_ActiveSelf = false);
            m_ActiveSelf = value;
            if (!was && activeInHierarchy) Engine.Activated(this);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(m_Components[0] is RectTransform))
            {
                var old = transform;
                var rt = new RectTransform { m_GameObject = this };
                rt.CopyFrom(old);
                m_Components[0] = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            c.name = name;
            Serializer.InitFields(c);
            m_Components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return transform.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null here, unlike Unity, which throws a
            // UnityException.
            return Engine.s_Objects.FirstOrDefault(g => !g.m_Destroyed && g.activeInHierarchy && g.tag == tag);
        }
        public static GameObject Find(string name)
        {
            // The name is matched whole, so a path such as Parent/Child finds nothing here, while
            // Unity's Find follows a path with slashes through the hierarchy.
            return Engine.s_Objects.FirstOrDefault(g => !g.m_Destroyed && g.activeInHierarchy && g.name == name);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string t) { return m_GameObject.tag == t; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        /// <summary>
        /// Walks up from this object through every parent, whether active or not; Unity's default
        /// GetComponentInParent skips inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(transform, includeInactive, result);
            return result.ToArray();
        }
        // As in Unity, only objects active in the hierarchy are searched, the one it is called on too, unless includeInactive.
        static void Collect<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            result.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.m_Children.ToArray()) Collect(child, includeInactive, result);
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (value == m_Enabled) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.m_Awoken) Engine.Invoke(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_StartCalled;
        [NonSerialized] internal List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts the routine even when the object is inactive, where Unity refuses and logs an
            // error; the first step runs at once, as in Unity.
            var co = new Coroutine(routine);
            m_Coroutines.Add(co);
            co.Step(this);
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.m_Done = true; m_Coroutines.Remove(routine); } }
        public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines) c.m_Done = true; m_Coroutines.Clear(); }

        internal void RunCoroutines()
        {
            foreach (Coroutine co in m_Coroutines.ToArray()) if (!co.m_Done && co.Ready()) co.Step(this);
        }
    }

    public class YieldInstruction { }
    /// <summary>
    /// Unity's CustomYieldInstruction is an IEnumerator with an abstract keepWaiting; here it is
    /// neither, so Ready lets any yielded subclass other than WaitForSecondsRealtime go on in the
    /// next frame.
    /// </summary>
    public class CustomYieldInstruction : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        object m_Wait;
        float m_Until;
        int m_Frame = -1;

        internal Coroutine(IEnumerator routine) { m_Stack.Push(routine); }

        internal bool Ready()
        {
            // A yield goes on no sooner than the next frame, also from a coroutine started in this frame's Update.
            if (m_Frame == Time.frameCount) return false;
            if (m_Wait is WaitForSeconds) return Time.time >= m_Until;
            if (m_Wait is WaitForSecondsRealtime) return Time.unscaledTime >= m_Until;
            if (m_Wait is Coroutine c) return c.m_Done;
            return true;
        }

        internal void Step(MonoBehaviour owner)
        {
            m_Wait = null;
            m_Frame = Time.frameCount;
            while (m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                if (!top.MoveNext()) { m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                if (y is WaitForSeconds w) m_Until = Time.time + w.m_Seconds;
                if (y is WaitForSecondsRealtime r) m_Until = Time.unscaledTime + r.m_Seconds;
                m_Wait = y;
                return;
            }
            m_Done = true;
            owner.m_Coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal float m_Seconds;
        public WaitForSecondsRealtime(float time) { m_Seconds = time; }
    }
}
