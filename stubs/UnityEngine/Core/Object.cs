// Stand-in for the Unity engine's Object: the base of engine objects, with destroy-aware null checks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceID = 0;

        int m_InstanceID;
        string m_Name = "";
        /// <summary>Set once the object is destroyed: from then on it compares equal to null.</summary>
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceID = --s_NextInstanceID;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value ?? ""; }

        public int GetInstanceID() { return m_InstanceID; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() { return m_InstanceID; }

        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        /// <summary>Destroys the object at the end of the first frame at least t seconds from now.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            World.ScheduleDestroy(obj, t);
        }

        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        /// <summary>The first live object of the type on an active game object, or null.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in World.FindObjects(type)) return o;
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(World.FindObjects(type)).ToArray();
        }

        /// <summary>The copy made by Instantiate of an object that is not part of a game object (a material, an asset).</summary>
        internal virtual Object CloneAsset() { return ShallowCopy(); }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceID = --s_NextInstanceID;
            copy.m_Destroyed = false;
            return copy;
        }
    }
}
