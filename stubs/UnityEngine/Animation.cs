// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and AnimationEvent and for the Animator's bool parameters (UnityEngine): states whose time runs by their speed, stop at the clip's end and send the clip's events as play crosses them; nothing is posed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public float floatParameter { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        [NonSerialized] List<AnimationEvent> m_Events = new List<AnimationEvent>();
        float m_Length;

        public AnimationClip() { }

        /// <summary>In seconds (settable for a clip built in code).</summary>
        public float length { get { return m_Length; } set { m_Length = value; } }

        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }

        internal List<AnimationEvent> Events { get { return m_Events; } }
    }

    [Serializable]
    public sealed class AnimationState
    {
        string m_Name;
        AnimationClip m_Clip;
        float m_Speed = 1f;
        [NonSerialized] float m_Time;
        [NonSerialized] internal bool m_Playing;

        AnimationState() { }
        internal AnimationState(AnimationClip clip, string name) { m_Clip = clip; m_Name = name; }

        public string name { get { return m_Name; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }

        /// <summary>Starts playing from the time set, unless that is already the end for its direction: then from the start.</summary>
        internal void Start()
        {
            if (m_Playing) return;
            if (m_Speed >= 0f && m_Time >= length) m_Time = 0f;
            else if (m_Speed < 0f && m_Time <= 0f) m_Time = length;
            m_Playing = true;
        }

        /// <summary>Advances by speed * dt, stopping at the end; returns the events crossed, in play order.</summary>
        internal List<AnimationEvent> Advance(float dt)
        {
            var crossed = new List<AnimationEvent>();
            float prev = m_Time, next = prev + m_Speed * dt;
            if (next == prev) return crossed;
            bool forward = next > prev;
            if (forward && next >= length) { next = length; m_Playing = false; }
            if (!forward && next <= 0f) { next = 0f; m_Playing = false; }
            m_Time = next;
            if (m_Clip == null) return crossed;
            foreach (AnimationEvent e in m_Clip.Events)
                if (forward ? prev < e.time && e.time <= next : next <= e.time && e.time < prev)
                    crossed.Add(e);
            crossed.Sort((a, b) => forward ? a.time.CompareTo(b.time) : b.time.CompareTo(a.time));
            return crossed;
        }
    }

    public sealed class Animation : Behaviour
    {
        AnimationClip m_Clip;
        List<AnimationState> m_States = new List<AnimationState>();

        /// <summary>The default clip, which Play() plays.</summary>
        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

        /// <summary>The state of that name (the default clip's state is made on first use), else null.</summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state = m_States.Find(s => s.name == name);
                if (state == null && m_Clip != null && m_Clip.name == name)
                    m_States.Add(state = new AnimationState(m_Clip, name));
                return state;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState(clip, newName));
        }

        public bool isPlaying { get { return m_States.Exists(s => s.m_Playing); } }

        public bool Play() { return m_Clip != null && Play(m_Clip.name); }

        /// <summary>Plays the named state and stops the others; a time set just before is kept.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in m_States)
                if (s != state) s.m_Playing = false;
            state.Start();
            return true;
        }

        internal override void EngineUpdate()
        {
            foreach (AnimationState state in m_States.ToArray())
            {
                if (!state.m_Playing) continue;
                foreach (AnimationEvent e in state.Advance(Time.deltaTime))
                    if (!m_Destroyed && gameObject.activeInHierarchy)
                        gameObject.SendMessage(e.functionName, e.floatParameter);
            }
        }
    }

    public sealed class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { m_Bools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return m_Bools.TryGetValue(name, out value) && value;
        }
    }
}
