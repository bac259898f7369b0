// Stand-in for Unity's ParticleSystem (UnityEngine): a system that, once played (by Play, or on being enabled in an active object while playOnAwake is on), waits its start delay, emits particles at its transform at its emission rate (for its duration unless looping) and ages them until their lifetime runs out; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            /// <summary>The seconds it has left.</summary>
            public float lifetime { get; set; }
            public float startLifetime { get; set; }
        }

        const int MaxParticles = 1000;   // Unity's default maxParticles

        float m_EmissionRate = 10f, m_Duration = 5f, m_StartDelay, m_StartLifetime = 5f;
        bool m_Loop = true, m_PlayOnAwake = true;
        [NonSerialized] List<Particle> m_Particles = new List<Particle>();
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Time, m_ToEmit;

        public float emissionRate { get { return m_EmissionRate; } set { m_EmissionRate = value; } }
        public float duration { get { return m_Duration; } set { m_Duration = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float startDelay { get { return m_StartDelay; } set { m_StartDelay = value; } }
        public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        /// <summary>From Play until stopped, or until a non-looping system has emitted and its particles are gone.</summary>
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public int particleCount { get { return m_Particles.Count; } }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        /// <summary>Starts (or resumes after a pause); a system already playing goes on.</summary>
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.m_Playing)
                {
                    ps.m_Time = 0f;
                    ps.m_ToEmit = 0f;
                }
                ps.m_Playing = true;
                ps.m_Paused = false;
            }
        }

        /// <summary>Stops emitting; the particles already out live on.</summary>
        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                ps.m_Playing = ps.m_Paused = false;
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                ps.m_Particles.Clear();
        }

        /// <summary>Fast-forwards t seconds (from the start when restart), then pauses.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (restart)
                {
                    ps.m_Particles.Clear();
                    ps.m_Time = 0f;
                    ps.m_ToEmit = 0f;
                }
                ps.m_Playing = true;
                int steps = Mathf.Max(1, Mathf.CeilToInt(t / 0.02f));
                for (int i = 0; i < steps; i++)
                    ps.Step(t / steps);
                ps.m_Paused = true;
            }
        }

        /// <summary>Copies the live particles into the array; returns how many were copied.</summary>
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        internal override void EngineEnable()
        {
            if (m_PlayOnAwake) Play(false);
        }

        internal override void EngineUpdate()
        {
            if (!m_Paused) Step(Time.deltaTime);
        }

        void Step(float dt)
        {
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_Particles[i];
                p.lifetime -= dt;
                if (p.lifetime <= 0f) m_Particles.RemoveAt(i);
                else m_Particles[i] = p;
            }
            if (!m_Playing || dt <= 0f) return;

            float from = m_Time, to = m_Time + dt;
            m_Time = to;
            float end = m_Loop ? float.PositiveInfinity : m_StartDelay + m_Duration;
            // The part of this step inside the emitting window (exactly dt in the common case).
            float emitting = dt - Mathf.Max(0f, m_StartDelay - from) - Mathf.Max(0f, to - end);
            if (emitting > 0f)
            {
                m_ToEmit += m_EmissionRate * emitting;
                Vector3 at = transform.position;
                for (; m_ToEmit >= 1f - 1e-4f; m_ToEmit -= 1f)   // the tolerance absorbs float rounding
                    if (m_Particles.Count < MaxParticles && m_StartLifetime > 0f)
                        m_Particles.Add(new Particle { position = at, lifetime = m_StartLifetime, startLifetime = m_StartLifetime });
            }
            if (to >= end && m_Particles.Count == 0)
                m_Playing = false;
        }
    }
}
