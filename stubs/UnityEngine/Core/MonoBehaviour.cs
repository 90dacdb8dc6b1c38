// Stand-in for the Unity engine's MonoBehaviour: script lifecycle messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// World calls EngineActivate, EngineDeactivate and EngineDestroy as the object's activity
    /// changes. Awake runs once, and m_Live pairs OnEnable with OnDisable. OnEnable queues Start
    /// until it has run, and World.RunStarts sends it at the start of a frame. Coroutines and
    /// Invoke calls are held by Coroutines for this script.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_StartQueued;
        /// <summary>OnEnable has run and OnDisable not yet.</summary>
        internal bool m_Live;

        internal override void EngineActivate()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                World.SendLifecycle(this, "Awake");
                if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy) return;
            }
            if (enabled) GoLive();
        }

        internal override void EngineDeactivate()
        {
            Coroutines.StopCoroutines(this, null);
            GoDead();
        }

        internal override void EngineDestroy()
        {
            GoDead();
            Coroutines.StopCoroutines(this, null);
            Coroutines.CancelInvokes(this, null);
            if (m_Awoken) World.SendLifecycle(this, "OnDestroy");
        }

        internal override void OnEnabledChanged()
        {
            if (m_GameObject == null || !m_Awoken || !m_GameObject.activeInHierarchy) return;
            if (enabled) GoLive(); else GoDead();
        }

        void GoLive()
        {
            if (m_Live) return;
            m_Live = true;
            World.SendLifecycle(this, "OnEnable");
            if (!m_Started && !m_StartQueued && !m_Destroyed)
            {
                m_StartQueued = true;
                World.QueueStart(this);
            }
        }

        void GoDead()
        {
            if (!m_Live) return;
            m_Live = false;
            World.SendLifecycle(this, "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null, false); }
        public Coroutine StartCoroutine(string methodName, object value) { return StartCoroutine(methodName, value, true); }

        Coroutine StartCoroutine(string methodName, object value, bool hasValue)
        {
            MethodInfo m = World.FindMessage(GetType(), methodName, hasValue ? 1 : 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!Coroutines.CanStart(this)) return null;
            object result = World.Call(this, m, World.Arguments(m, hasValue, value));
            return Coroutines.Start(this, result as IEnumerator, methodName);
        }

        public void StopCoroutine(string methodName) { Coroutines.StopCoroutines(this, methodName); }
        public void StopCoroutine(IEnumerator routine) { Coroutines.StopCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.StopCoroutine(routine); }
        public void StopAllCoroutines() { Coroutines.StopCoroutines(this, null); }

        /// <summary>Calls the named method after time seconds.</summary>
        public void Invoke(string methodName, float time) { Coroutines.AddInvoke(this, methodName, time); }
        public void CancelInvoke(string methodName) { Coroutines.CancelInvokes(this, methodName); }
    }
}
