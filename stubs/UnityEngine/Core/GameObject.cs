// Stand-in for the Unity engine's GameObject: a named, layered, activatable holder of components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Components sit in a per-object list and are registered with World. Lookups skip components
    /// marked destroyed. Changes to the active flag go through World.ChangeActive, so Awake,
    /// OnEnable and OnDisable follow. The bare constructor and BlankPrefab build objects that are
    /// kept out of World's registry, for the cloner and for prefabs.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        int m_Layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            World.Register(this);
            m_Transform = (Transform)AddComponent(typeof(Transform));
        }

        /// <summary>For the cloner: a game object with no components yet, not registered.</summary>
        internal GameObject(bool bare) { }

        /// <summary>A prefab with nothing but its transform, kept out of the scene (Instantiate puts copies in).</summary>
        internal static GameObject BlankPrefab(string name)
        {
            GameObject go = new GameObject(true) { name = name };
            go.m_Transform = (Transform)Activator.CreateInstance(typeof(Transform), true);
            go.m_Transform.m_GameObject = go;
            go.m_Components.Add(go.m_Transform);
            return go;
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>The Unity 4 shortcut for GetComponent&lt;Renderer&gt;().</summary>
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public int layer
        {
            get { return m_Layer; }
            set
            {
                if (value < 0 || value > 31) { Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); return; }
                m_Layer = value;
            }
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            World.ChangeActive(this, () => m_ActiveSelf = value);
        }

        /// <summary>The Unity 4 flag: reads as activeInHierarchy, writes as SetActive.</summary>
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        /// <summary>The Unity 4 call: sets the own active flag of the object and of all its descendants.</summary>
        public void SetActiveRecursively(bool state)
        {
            World.ChangeActive(this, () => SetSelfRecursively(m_Transform, state));
        }

        static void SetSelfRecursively(Transform t, bool state)
        {
            t.m_GameObject.m_ActiveSelf = state;
            foreach (Transform c in t.m_Children.ToArray()) SetSelfRecursively(c, state);
        }

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed) return null;
            if (componentType == typeof(Transform) && m_Transform != null) return m_Transform;
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType.Name);
                return null;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Puts the component on this object; Awake and OnEnable run at once when the object is active.</summary>
        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            World.Register(c);
            if (c is Transform) return;
            if (c is MonoBehaviour) Cloner.FillSerialized(c, 0);
            World.ApplyRequired(c);
            if (activeInHierarchy) c.EngineActivate();
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T) return (T)(object)c;
            return default(T);
        }

        /// <summary>The first component whose class name is the given name.</summary>
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        /// <summary>The first component of the type on this object or a descendant, depth first, among active objects.</summary>
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(m_Transform, includeInactive, list);
            return list.ToArray();
        }

        static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> list)
        {
            GameObject go = t.m_GameObject;
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
                if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
            foreach (Transform child in t.m_Children.ToArray()) CollectInChildren(child, includeInactive, list);
        }

        /// <summary>The first component of the type on this object or an ancestor, among active objects.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                foreach (Component c in t.m_GameObject.m_Components)
                    if (!c.m_Destroyed && c is T) return (T)(object)c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { World.SendMessage(this, methodName, false, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { World.SendMessage(this, methodName, true, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { World.SendMessage(this, methodName, true, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { World.SendMessage(this, methodName, false, null, options); }

        public void BroadcastMessage(string methodName) { World.BroadcastMessage(this, methodName, false, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { World.BroadcastMessage(this, methodName, true, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { World.BroadcastMessage(this, methodName, true, parameter, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { World.BroadcastMessage(this, methodName, false, null, options); }
    }
}
