// Stand-in for the Unity engine's player loop: the one registry of live objects, lifecycle messages,
// destruction and scene loading. EngineHost drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal enum FramePhase { Idle, Start, Fixed, Update, Coroutines, Late, EndOfFrame, Destroy }

    internal static class World
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        static readonly List<Action> s_Loads = new List<Action>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static FramePhase Phase = FramePhase.Idle;

        internal static void Reset()
        {
            // As when play ends: every live script gets OnDisable and OnDestroy before the world is emptied.
            Phase = FramePhase.Idle;
            DestroyScene();
            foreach (Component c in s_Components) c.m_Destroyed = true;
            foreach (GameObject go in s_Objects) go.m_Destroyed = true;
            s_Objects.Clear();
            s_Components.Clear();
            s_Behaviours.Clear();
            s_StartQueue.Clear();
            s_Destroys.Clear();
            s_Loads.Clear();
            Coroutines.Reset();
            Phase = FramePhase.Idle;
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static void Register(Component c)
        {
            s_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) s_Behaviours.Add(mb);
        }

        /// <summary>Live objects of the type on active game objects (game objects themselves when asked for), in creation order.</summary>
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                foreach (GameObject go in s_Objects.ToArray())
                    if (!go.m_Destroyed && go.activeInHierarchy) yield return go;
                yield break;
            }
            foreach (Component c in s_Components.ToArray())
                if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.m_GameObject != null && c.m_GameObject.activeInHierarchy) yield return c;
        }

        /// <summary>Live components of the type, active or not.</summary>
        internal static List<T> AllComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in s_Components)
                if (!c.m_Destroyed && c is T) list.Add((T)c);
            return list;
        }

        internal static List<GameObject> RootObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_Objects)
                if (!go.m_Destroyed && go.transform.m_Parent == null) list.Add(go);
            return list;
        }

        static void Subtree(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GameObject);
            foreach (Transform c in t.m_Children.ToArray()) Subtree(c, list);
        }

        /// <summary>Applies a change of active flags or parents under go, then runs Awake/OnEnable or OnDisable
        /// on every object whose activeInHierarchy changed.</summary>
        internal static void ChangeActive(GameObject go, Action change)
        {
            List<GameObject> tree = new List<GameObject>();
            Subtree(go.transform, tree);
            bool[] before = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++) before[i] = tree[i].activeInHierarchy;
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject g = tree[i];
                if (g.m_Destroyed || g.activeInHierarchy == before[i]) continue;
                bool now = g.activeInHierarchy;
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Destroyed || g.activeInHierarchy != now) continue;
                    if (now) c.EngineActivate(); else c.EngineDeactivate();
                }
            }
        }

        /// <summary>Adds the components named by the component's RequireComponent attributes when they are missing.</summary>
        internal static void ApplyRequired(Component c)
        {
            foreach (RequireComponent r in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                if (c.m_GameObject.GetComponent(r.m_Type) == null) c.m_GameObject.AddComponent(r.m_Type);
        }

        internal static void QueueStart(MonoBehaviour mb) { s_StartQueue.Add(mb); }

        internal static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                MonoBehaviour[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_Live) continue;
                    mb.m_Started = true;
                    SendLifecycle(mb, "Start");
                }
            }
        }

        /// <summary>Sends a per-frame message (Update, LateUpdate, FixedUpdate) to every started, enabled, active script.</summary>
        internal static void SendFrameMessage(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Started && mb.m_Live) SendLifecycle(mb, message);
        }

        /// <summary>Sends a message with the given arguments to every live script on active objects.</summary>
        internal static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy)
                {
                    MethodInfo m = FindMessage(mb.GetType(), message, args.Length);
                    if (m != null) Call(mb, m, m.GetParameters().Length == 0 ? new object[0] : args);
                }
        }

        internal static void SendLifecycle(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMessage(mb.GetType(), message, 0);
            if (m == null || m.GetParameters().Length != 0) return;
            IEnumerator routine = Call(mb, m, null) as IEnumerator;
            if (routine != null && !mb.m_Destroyed) Coroutines.Start(mb, routine, null);
        }

        /// <summary>The script method of that name, public or not, on the type or a script base type: the one
        /// taking argc arguments if there is one, else the other form (0 or 1 argument).</summary>
        internal static MethodInfo FindMessage(Type type, string name, int argc)
        {
            Dictionary<string, MethodInfo> cache;
            if (!s_Messages.TryGetValue(type, out cache)) s_Messages[type] = cache = new Dictionary<string, MethodInfo>();
            string key = name + "/" + argc;
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            MethodInfo exact = null, other = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argc) { if (exact == null) exact = m; }
                    else if (n <= 1 && other == null) other = m;
                }
                if (exact != null) break;
            }
            found = exact ?? other;
            cache[key] = found;
            return found;
        }

        /// <summary>The arguments for a message method: the value when it takes one (its default when none was given).</summary>
        internal static object[] Arguments(MethodInfo m, bool hasValue, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 0) return new object[0];
            Type pt = ps[0].ParameterType;
            if ((!hasValue || value == null) && pt.IsValueType) value = Activator.CreateInstance(pt);
            return new object[] { value };
        }

        /// <summary>Calls a script method; an exception in it is logged and the frame goes on.</summary>
        internal static object Call(Object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogError("Failed to call function " + m.Name + " of class " + m.DeclaringType.Name + ": " + e.Message);
            }
            return null;
        }

        static bool Deliver(GameObject go, string methodName, bool hasValue, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo m = FindMessage(mb.GetType(), methodName, hasValue ? 1 : 0);
                if (m == null) continue;
                received = true;
                IEnumerator routine = Call(mb, m, Arguments(m, hasValue, value)) as IEnumerator;
                if (routine != null && !mb.m_Destroyed) Coroutines.Start(mb, routine, null);
            }
            return received;
        }

        /// <summary>Sends a trigger or collision message to the scripts of an active object, enabled or not.</summary>
        internal static void SendPhysicsMessage(GameObject go, string message, object arg)
        {
            if (!go.m_Destroyed && go.activeInHierarchy) Deliver(go, message, true, arg);
        }

        /// <summary>Calls the named method on every script of an active object.</summary>
        internal static void SendMessage(GameObject go, string methodName, bool hasValue, object value, SendMessageOptions options)
        {
            bool received = go.activeInHierarchy && Deliver(go, methodName, hasValue, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>Calls the named method on every script of the object and of its active descendants.</summary>
        internal static void BroadcastMessage(GameObject go, string methodName, bool hasValue, object value, SendMessageOptions options)
        {
            List<GameObject> tree = new List<GameObject>();
            Subtree(go.transform, tree);
            bool received = false;
            foreach (GameObject g in tree)
                if (!g.m_Destroyed && g.activeInHierarchy && Deliver(g, methodName, hasValue, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        }

        /// <summary>Destroys what was marked and is due (Destroy(obj, t) waits until t seconds have passed).</summary>
        internal static void DestroyDue()
        {
            KeyValuePair<Object, double>[] due = s_Destroys.FindAll(p => p.Value <= Time.s_Time + 1E-9).ToArray();
            s_Destroys.RemoveAll(p => p.Value <= Time.s_Time + 1E-9);
            foreach (KeyValuePair<Object, double> p in due) DestroyNow(p.Key);
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
            s_Behaviours.RemoveAll(c => c.m_Destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                Subtree(go.transform, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.m_Components.ToArray())
                        if (!c.m_Destroyed) c.EngineDestroy();
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components) c.m_Destroyed = true;
                    g.m_Destroyed = true;
                }
                Transform t = go.transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                comp.EngineDestroy();
                comp.m_Destroyed = true;
                if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
            }
            else obj.m_Destroyed = true;
        }

        /// <summary>Queues a scene load for the end of the frame.</summary>
        internal static void QueueLoad(Action load) { s_Loads.Add(load); }

        internal static void RunLoads()
        {
            while (s_Loads.Count > 0)
            {
                Action load = s_Loads[0];
                s_Loads.RemoveAt(0);
                load();
            }
        }

        /// <summary>Destroys every root object and its tree at once (a non-additive scene load).</summary>
        internal static void DestroyScene()
        {
            foreach (GameObject go in RootObjects()) DestroyNow(go);
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
            s_Behaviours.RemoveAll(c => c.m_Destroyed);
        }
    }
}
