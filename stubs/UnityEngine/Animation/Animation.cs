// Stand-in for the Unity engine's legacy Animation: clips are not sampled, but their states play, advance
// with time and end as their wrap mode says.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        ClampForever = 8
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
        BasedOnRenderers = 1
    }

    public class AnimationClip : Object
    {
        /// <summary>The clip's length in seconds (settable here, as no curves are loaded).</summary>
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        internal Animation m_Owner;

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal AnimationState Copy(Animation owner)
        {
            AnimationState s = (AnimationState)MemberwiseClone();
            s.m_Owner = owner;
            return s;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_States = new List<AnimationState>();
        readonly List<string> m_Queue = new List<string>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }

        public AnimationState this[string name]
        {
            get { return m_States.Find(s => s.name == name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState { m_Owner = this, name = newName, clip = clip, wrapMode = clip.wrapMode });
            if (this.clip == null) this.clip = clip;
        }

        internal override void EngineActivate()
        {
            if (playAutomatically && enabled && clip != null) Play();
        }

        internal override void EngineCloned(Component source)
        {
            m_States = ((Animation)source).m_States.ConvertAll(s => s.Copy(this));
        }

        public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        /// <summary>Plays the default clip.</summary>
        public bool Play()
        {
            if (clip == null) return false;
            AnimationState s = m_States.Find(x => x.clip == clip);
            return s != null && Play(s.name);
        }

        /// <summary>Plays the state from its start, stopping the others of its layer; false when there is no such state.</summary>
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState o in m_States)
                if (o != s && o.layer == s.layer) o.enabled = false;
            s.enabled = true;
            s.time = 0f;
            s.weight = 1f;
            return true;
        }

        /// <summary>
        /// The fade length is ignored here and the state simply starts at once with no blending;
        /// Unity's CrossFade fades it in (over 0.3 seconds by default) while fading the others out.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }

        /// <summary>Plays the state now (PlayNow) or once the playing states have ended (CompleteOthers).</summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            if (queue == QueueMode.PlayNow || !isPlaying) Play(animation);
            else m_Queue.Add(animation);
            // This returns the state itself, and a queued play reuses it; fadeLength is ignored.
            // Unity instead creates and plays a duplicate of the state for queued playback and
            // returns that duplicate.
            return this[animation];
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States) { s.enabled = false; s.time = 0f; }
            m_Queue.Clear();
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null) { s.enabled = false; s.time = 0f; }
        }

        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

        /// <summary>Advances the playing states; a state that plays once ends at its length.</summary>
        internal void Advance(float deltaTime)
        {
            foreach (AnimationState s in m_States)
            {
                if (!s.enabled) continue;
                s.time += deltaTime * s.speed;
                WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                if ((mode == WrapMode.Default || mode == WrapMode.Once) && (s.speed >= 0f ? s.time >= s.length : s.time <= 0f))
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
            if (m_Queue.Count > 0 && !isPlaying)
            {
                string next = m_Queue[0];
                m_Queue.RemoveAt(0);
                Play(next);
            }
        }

        /// <summary>Called once a frame after the coroutines: advances every enabled Animation on an active object.</summary>
        internal static void AdvanceAll(float deltaTime)
        {
            foreach (Animation a in World.AllComponents<Animation>())
                if (a.enabled && a.gameObject.activeInHierarchy) a.Advance(deltaTime);
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Only speed is kept; Unity's Animator also runs controller state machines and parameters,
        /// which this stub lacks.
        /// </summary>
        public float speed { get; set; } = 1f;
    }

    /// <summary>A curve of keys; Evaluate interpolates with the keys' tangents (Hermite), clamped at the ends.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys { get; set; }

        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public float Evaluate(float time)
        {
            Keyframe[] k = keys;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }
}
