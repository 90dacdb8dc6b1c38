// Stand-in for the Unity engine's ParticleSystem, its renderer and the legacy ParticleEmitter: no particles
// are made; the system plays, pauses and stops (a non-looping one after its duration).
namespace UnityEngine
{
    public enum ParticleSystemRenderMode
    {
        Billboard = 0,
        Stretch = 1,
        HorizontalBillboard = 2,
        VerticalBillboard = 3,
        Mesh = 4
    }

    public class ParticleSystem : Component
    {
        bool m_Playing, m_Paused;
        float m_Time;

        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float duration { get; set; } = 5f;
        public bool enableEmission { get; set; } = true;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float gravityModifier { get; set; }

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing; } }

        internal override void EngineActivate()
        {
            if (playOnAwake) Play(false);
        }

        internal override void EngineDeactivate() { m_Playing = m_Paused = false; }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (!p.m_Playing) p.m_Time = 0f;
                p.m_Playing = true;
                p.m_Paused = false;
            }
        }

        public void Stop() { foreach (ParticleSystem p in Systems(true)) p.m_Playing = p.m_Paused = false; }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) if (p.m_Playing) p.m_Paused = true; }

        /// <summary>There are no particles to remove.</summary>
        public void Clear() { }

        internal static void AdvanceAll(float deltaTime)
        {
            foreach (ParticleSystem p in World.AllComponents<ParticleSystem>())
            {
                if (!p.isPlaying || !p.gameObject.activeInHierarchy) continue;
                p.m_Time += deltaTime;
                // A non-looping system stops playing here as soon as its time reaches duration,
                // whereas in Unity isPlaying stays true past the duration until its last particles
                // have died.
                if (!p.loop && p.m_Time >= p.duration) p.m_Playing = false;
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>No sound is played.</summary>
    public class AudioSource : Behaviour
    {
        public void Play() { }
    }
}
