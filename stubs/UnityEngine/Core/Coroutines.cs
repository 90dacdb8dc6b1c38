// Stand-in for the Unity engine's coroutine scheduler and Invoke timers, resumed by EngineHost.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal enum CoroutineWait { Frame, Seconds, EndOfFrame, Fixed, Routine, Async }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        internal static int s_FixedSteps;

        class Invocation
        {
            public MonoBehaviour owner;
            public string name;
            public double time;
            public int frame;
        }

        internal static void Reset()
        {
            foreach (Coroutine co in s_Running) co.m_Done = true;
            s_Running.Clear();
            s_Invokes.Clear();
            s_FixedSteps = 0;
        }

        internal static bool CanStart(MonoBehaviour owner)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return false;
            }
            return true;
        }

        /// <summary>Starts a coroutine: it runs at once up to its first yield.</summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: the routine is null.");
                return null;
            }
            if (!CanStart(owner)) return null;
            Coroutine co = new Coroutine(owner, routine, name);
            s_Running.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Runs the coroutine to its next yield and decides when it resumes.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                bool more;
                try
                {
                    more = co.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!more) { Finish(co); return; }
                object y = co.m_Routine.Current;
                Coroutine child = y as Coroutine;
                if (y is IEnumerator)
                {
                    child = Start(co.m_Owner, (IEnumerator)y, null);
                    if (child == null) { Wait(co, CoroutineWait.Frame); return; }
                }
                if (child != null)
                {
                    if (child.m_Done) continue;
                    co.m_Wait = CoroutineWait.Routine;
                    child.m_Waiters.Add(co);
                    return;
                }
                if (y is WaitForSeconds)
                {
                    Wait(co, CoroutineWait.Seconds);
                    co.m_WaitTime = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    co.m_Wait = CoroutineWait.EndOfFrame;
                    co.m_WaitFrame = World.Phase != FramePhase.Idle && World.Phase < FramePhase.EndOfFrame ? Time.frameCount : Time.frameCount + 1;
                }
                else if (y is WaitForFixedUpdate)
                {
                    co.m_Wait = CoroutineWait.Fixed;
                    co.m_WaitFrame = s_FixedSteps + 1;
                }
                else if (y is AsyncOperation || y is WWW)
                {
                    Wait(co, CoroutineWait.Async);
                    co.m_Awaited = y;
                }
                else Wait(co, CoroutineWait.Frame);
                return;
            }
        }

        static void Wait(Coroutine co, CoroutineWait wait)
        {
            co.m_Wait = wait;
            co.m_WaitFrame = Time.frameCount + 1;
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
            foreach (Coroutine w in co.m_Waiters.ToArray())
                if (!w.m_Done && w.m_Wait == CoroutineWait.Routine) Advance(w);
            co.m_Waiters.Clear();
        }

        static void Stop(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
        }

        static bool IsDone(object awaited)
        {
            AsyncOperation op = awaited as AsyncOperation;
            if (op != null) return op.isDone;
            WWW www = awaited as WWW;
            return www == null || www.isDone;
        }

        /// <summary>Resumes the coroutines waiting for the next frame, for seconds or for an operation (after Update).</summary>
        internal static void ResumeAfterUpdate()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done || Time.frameCount < co.m_WaitFrame) continue;
                if (co.m_Wait == CoroutineWait.Frame
                    || co.m_Wait == CoroutineWait.Seconds && Time.s_Time + 1E-9 >= co.m_WaitTime
                    || co.m_Wait == CoroutineWait.Async && IsDone(co.m_Awaited))
                    Advance(co);
            }
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (!co.m_Done && co.m_Wait == CoroutineWait.EndOfFrame && Time.frameCount >= co.m_WaitFrame) Advance(co);
        }

        internal static void ResumeFixed()
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (!co.m_Done && co.m_Wait == CoroutineWait.Fixed && s_FixedSteps >= co.m_WaitFrame) Advance(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (co.m_Owner == (object)owner && (name == null || co.m_Name == name)) Stop(co);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (co.m_Owner == (object)owner && co.m_Routine == routine) Stop(co);
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null) Stop(co);
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float delay)
        {
            s_Invokes.Add(new Invocation { owner = owner, name = name, time = Time.s_Time + delay, frame = Time.frameCount });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            s_Invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));
        }

        /// <summary>Calls the Invoke requests that are due.</summary>
        internal static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (inv.frame >= Time.frameCount || inv.time > Time.s_Time + 1E-9 || !s_Invokes.Contains(inv)) continue;
                s_Invokes.Remove(inv);
                if (inv.owner.m_Destroyed) continue;
                MethodInfo m = World.FindMessage(inv.owner.GetType(), inv.name, 0);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called.");
                    continue;
                }
                World.Call(inv.owner, m, null);
            }
        }
    }

    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_Name;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal bool m_Done;
        internal CoroutineWait m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitTime;
        internal object m_Awaited;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Name = name;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A background operation (a scene load, an asset request) that a coroutine can wait for.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;

        public bool isDone { get { return m_IsDone; } }
        /// <summary>
        /// Progress is only ever 0 or 1 here, whereas Unity reports values in between while the
        /// operation runs; a scene load held back by allowSceneActivation stops at 0.9.
        /// </summary>
        public float progress { get { return m_IsDone ? 1f : 0f; } }
    }
}
