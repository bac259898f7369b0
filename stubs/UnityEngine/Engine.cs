// The stand-in engine's host side (no Unity counterpart): the one scene, the frame loop in Unity's order
// (Start, FixedUpdate and the physics step per 0.02 s of scaled time, Update, coroutines, the built-in
// components, LateUpdate, the cameras' render, then Destroy), activation and destruction callbacks, and the few host controls
// that the example and the tests use to do Unity's part (run a frame, hold a key or axis, define layers).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_Destroy = new List<KeyValuePair<Object, float>>();

        /// <summary>Every line written by Debug, Application.OpenURL, Quit and CaptureScreenshot.</summary>
        public static readonly List<string> Log = new List<string>();

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static GameObject[] Objects() { return s_Objects.ToArray(); }

        #region Host controls
        /// <summary>Runs one frame of the given unscaled seconds.</summary>
        public static void Frame(float seconds = 1f / 60f)
        {
            Time.BeginFrame(seconds);
            Input.BeginFrame();
            RunStarts();
            while (Time.timeScale > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixedStep();
                CallAll("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.EndFixedStep();
                RunStarts();
            }
            CallAll("Update");
            ResumeCoroutines();
            foreach (GameObject go in Objects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components.ToArray())
                        if (c.m_OnEnableCalled && !c.m_Destroyed && !(c is MonoBehaviour))
                            c.EngineUpdate();
            CallAll("LateUpdate");
            Camera.RenderAll();
            ProcessDestroys();
        }

        /// <summary>Runs frames of 1/60 s for the given unscaled seconds.</summary>
        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds * 60f); i > 0; i--)
                Frame();
        }

        /// <summary>Destroys the whole scene and starts time, input, lighting, volume and the log afresh (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects())
                if (go.transform.parent == null)
                    DestroyNow(go);
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Destroy.Clear();
            Log.Clear();
            Time.Reset();
            Input.Reset();
            RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
            AudioListener.volume = 1f;
            Random.InitState(12345);
        }

        /// <summary>Names one of the project's layers (Unity's built-in ones are always there).</summary>
        public static void DefineLayer(int layer, string name) { LayerMask.s_Names[layer] = name; }

        /// <summary>Presses (down) or releases a key; GetKeyDown/GetKeyUp hold on the next frame.</summary>
        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }

        /// <summary>Holds an input axis at a value until it is set again.</summary>
        public static void SetAxis(string axis, float value) { Input.s_Axes[axis] = value; }

        /// <summary>The file PlayerPrefs live in.</summary>
        public static string PlayerPrefsPath = "PlayerPrefs.txt";

        /// <summary>What Application.internetReachability answers; NotReachable unless the host sets it.</summary>
        public static NetworkReachability InternetReachability = NetworkReachability.NotReachable;
        #endregion

        #region Lifecycle
        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static void CallAll(string message)
        {
            foreach (GameObject go in Objects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_OnEnableCalled && mb.m_Started && !mb.m_Destroyed && go.activeInHierarchy)
                        mb.Call(message);
            }
        }

        static void RunStarts()
        {
            foreach (GameObject go in Objects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_OnEnableCalled && !mb.m_Started && !mb.m_Destroyed)
                    {
                        mb.m_Started = true;
                        mb.Call("Start");
                    }
            }
        }

        /// <summary>Awake (once) and OnEnable for a component whose object is active.</summary>
        internal static void Awaken(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                c.EngineAwake();
            }
            if (c.IsEnabledSelf && !c.m_OnEnableCalled && !c.m_Destroyed && c.gameObject.activeInHierarchy)
            {
                c.m_OnEnableCalled = true;
                c.EngineEnable();
            }
        }

        static void Disable(Component c)
        {
            if (!c.m_OnEnableCalled) return;
            c.m_OnEnableCalled = false;
            c.EngineDisable();
        }

        internal static void EnabledChanged(Component c)
        {
            if (!c.gameObject.activeInHierarchy) return;
            if (c.IsEnabledSelf) Awaken(c);
            else Disable(c);
        }

        /// <summary>Calls Awake/OnEnable or OnDisable down the hierarchy when activeInHierarchy changed.</summary>
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            Propagate(go, now);
        }

        static void Propagate(GameObject go, bool active)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (active) Awaken(c);
                else Disable(c);
            }
            if (!active)
                s_Coroutines.RemoveAll(co => co.m_Owner.m_GameObject == go);
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.activeSelf && child.gameObject.activeInHierarchy == active)
                    Propagate(child.gameObject, active);
        }
        #endregion

        #region Coroutines
        internal static void AddCoroutine(Coroutine co) { s_Coroutines.Add(co); }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            s_Coroutines.RemoveAll(co => co.m_Owner == owner);
        }

        static void ResumeCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!s_Coroutines.Contains(co)) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy)
                {
                    s_Coroutines.Remove(co);
                    continue;
                }
                if (!co.Ready) continue;
                co.Step();
                if (co.m_Done) s_Coroutines.Remove(co);
            }
        }
        #endregion

        #region Destroy
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroy.Add(new KeyValuePair<Object, float>(obj, t > 0f ? Time.time + t : float.NegativeInfinity));
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                int idx = s_Destroy.FindIndex(p => p.Value <= Time.time);
                if (idx < 0) return;
                Object obj = s_Destroy[idx].Key;
                s_Destroy.RemoveAt(idx);
                if (obj) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.transform.parent != null)
                    go.transform.parent.m_Children.Remove(go.transform);
                DestroyHierarchy(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Disable(c);
                c.EngineDestroy();
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            else if (!(obj is Component))
                obj.m_Destroyed = true;
        }

        static void DestroyHierarchy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                Disable(c);
            foreach (Component c in go.m_Components.ToArray())
            {
                c.EngineDestroy();
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            go.m_Destroyed = true;
            s_Objects.Remove(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
                DestroyHierarchy(child.gameObject);
        }
        #endregion
    }
}
