// Stand-in for Unity's AudioClip, AudioSource and AudioListener (UnityEngine): clips with a length, sources that play for the clip's length over their pitch in unscaled time (no sound is made), and the listener's master volume.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int m_Samples, m_Frequency;

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
        }

        /// <summary>In seconds.</summary>
        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f, m_Pitch = 1f, m_Pan, m_MinDistance = 1f, m_MaxDistance = 500f, m_DopplerLevel = 1f;
        bool m_Loop;
        [NonSerialized] bool m_Playing, m_DestroyWhenDone;
        [NonSerialized] float m_Delay, m_Position;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float pan { get { return m_Pan; } set { m_Pan = Mathf.Clamp(value, -1f, 1f); } }
        public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
        public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }
        public float dopplerLevel { get { return m_DopplerLevel; } set { m_DopplerLevel = value; } }

        public bool isPlaying { get { return m_Playing; } }

        public void Play() { PlayDelayed(0f); }

        /// <summary>Counts as playing from the call; the clip starts after the delay (unscaled seconds).</summary>
        public void PlayDelayed(float delay)
        {
            if (m_Clip == null) return;
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            m_Playing = true;
            m_Delay = Mathf.Max(0f, delay);
            m_Position = 0f;
        }

        public void Stop() { m_Playing = false; }

        /// <summary>Plays the clip once on a new "One shot audio" object, which is destroyed when it ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.m_DestroyWhenDone = true;
            source.Play();
        }

        internal override void EngineDisable() { m_Playing = false; }

        internal override void EngineUpdate()
        {
            if (!m_Playing) return;
            if (m_Clip == null) { Finish(); return; }
            float dt = Time.unscaledDeltaTime;
            if (m_Delay > 0f)
            {
                m_Delay -= dt;
                if (m_Delay >= 0f) return;
                dt = -m_Delay;
                m_Delay = 0f;
            }
            if (m_Loop) return;
            m_Position += dt * Mathf.Abs(m_Pitch);
            if (m_Position >= m_Clip.length) Finish();
        }

        void Finish()
        {
            m_Playing = false;
            if (m_DestroyWhenDone) Destroy(gameObject);
        }
    }

    public sealed class AudioListener : Behaviour
    {
        /// <summary>The master volume, 0 to 1.</summary>
        public static float volume { get; set; } = 1f;
    }
}
