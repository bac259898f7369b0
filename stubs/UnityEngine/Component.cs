// Stand-in for Unity's Component, Behaviour and MonoBehaviour (UnityEngine): the script lifecycle
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy) driven by Engine,
// coroutines with WaitForSeconds in scaled time, and Unity 4's shortcut properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_OnEnableCalled;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        internal override string GetName() { return m_GameObject.name; }
        internal override void SetName(string value) { m_GameObject.name = value; }

        /// <summary>
        /// The setter passes any string on to the game object. Unity throws a UnityException when
        /// the tag is not defined in the project.
        /// </summary>
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        /// <summary>
        /// In this stub, a tag that is not defined just compares unequal. Unity logs an error that
        /// the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return m_GameObject.tag == tag; }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() where T : Component { return m_GameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }

        // Unity 4's shortcut properties.
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        bool m_Enabled = true;

        /// <summary>The enabled flag of the components that have one (Behaviour, Collider).</summary>
        internal bool EnabledFlag
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        /// <summary>Whether the component itself is switched on (a Behaviour's or Collider's enabled).</summary>
        internal virtual bool IsEnabledSelf { get { return true; } }

        // Engine hooks: the built-in components do their work here, scripts call their messages.
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
        /// <summary>Once a frame, after Update and the coroutines (animation, sound, particles).</summary>
        internal virtual void EngineUpdate() { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get { return EnabledFlag; } set { EnabledFlag = value; } }

        internal override bool IsEnabledSelf { get { return EnabledFlag; } }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_ResumeTime;
        internal int m_ResumeFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (m_Wait is Coroutine inner) return inner.m_Done;
                if (m_Wait is WaitForSeconds) return Time.time >= m_ResumeTime;
                return Time.frameCount >= m_ResumeFrame;
            }
        }

        /// <summary>Runs the routine to its next yield; returns false once it has finished.</summary>
        internal void Step()
        {
            while (m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Stack.Clear();
                    break;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = y;
                if (y is WaitForSeconds w) m_ResumeTime = Time.time + w.m_Seconds;
                m_ResumeFrame = Time.frameCount + 1;
                return;
            }
            m_Done = true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Started;

        public static void print(object message) { Debug.Log(message); }

        /// <summary>
        /// The stub runs the first step even when the game object is inactive, and the routine is
        /// only dropped at the next resume. Unity logs an error and starts nothing on an inactive
        /// object.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            co.Step();
            if (!co.m_Done)
                Engine.AddCoroutine(co);
            return co;
        }

        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        internal void Call(string name)
        {
            MethodInfo m = Messages.Callback(GetType(), name);
            if (m == null) return;
            object result = Engine.Invoke(this, m, null);
            if (result is IEnumerator routine && !m_Destroyed)
                StartCoroutine(routine);
        }

        internal override void EngineAwake() { Call("Awake"); }
        internal override void EngineEnable() { Call("OnEnable"); }
        internal override void EngineDisable() { Call("OnDisable"); }
        internal override void EngineDestroy() { if (m_Awoken) Call("OnDestroy"); }
    }
}
