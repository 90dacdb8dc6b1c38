// Stand-in for the Unity engine's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI): there is no
// Java VM; objects hold the field values set on them and calls answer the type's default.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, Dictionary<string, object>> s_Statics = new Dictionary<string, Dictionary<string, object>>();
        readonly Dictionary<string, object> m_Fields = new Dictionary<string, object>();
        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        static T Read<T>(Dictionary<string, object> fields, string name)
        {
            object v;
            return fields.TryGetValue(name, out v) && v is T ? (T)v : default(T);
        }

        public T Get<T>(string fieldName) { return Read<T>(m_Fields, fieldName); }
        public void Set<T>(string fieldName, T val) { m_Fields[fieldName] = val; }

        Dictionary<string, object> Statics
        {
            get
            {
                Dictionary<string, object> d;
                if (!s_Statics.TryGetValue(m_ClassName, out d)) s_Statics[m_ClassName] = d = new Dictionary<string, object>();
                return d;
            }
        }

        public T GetStatic<T>(string fieldName) { return Read<T>(Statics, fieldName); }
        public void SetStatic<T>(string fieldName, T val) { Statics[fieldName] = val; }

        /// <summary>No Java method runs: the result is the type's default.</summary>
        public T Call<T>(string methodName, params object[] args) { return default(T); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
        public static int PushLocalFrame(int capacity) { return 0; }
        public static IntPtr PopLocalFrame(IntPtr ptr) { return IntPtr.Zero; }
    }
}
