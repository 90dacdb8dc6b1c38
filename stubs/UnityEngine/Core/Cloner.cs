// Stand-in for the Unity engine's Object.Instantiate: copies a game object tree with its components and
// their serialized field values; references into the copied tree are pointed at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The engine's own types (their state is copied whole); scripts, NGUI included, follow the
        /// serialization rules.</summary>
        static bool IsEngine(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal); }

        internal static Object Instantiate(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)original).gameObject;
            if (source == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(source.transform, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            root.name = source.name + "(Clone)";
            Transform rt = root.transform;
            if (parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
            }
            if (place)
            {
                rt.position = position;
                rt.rotation = rotation;
            }
            Activate(rt);
            return map[original];
        }

        static GameObject CloneTree(Transform source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject src = source.gameObject;
            GameObject go = new GameObject(true);
            go.name = src.name;
            go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            World.Register(go);
            map[src] = go;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                World.Register(copy);
                map[c] = copy;
                if (copy is Transform) go.m_Transform = (Transform)copy;
                else pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            Transform t = go.m_Transform;
            t.m_LocalPosition = source.m_LocalPosition;
            t.m_LocalRotation = source.m_LocalRotation;
            t.m_LocalScale = source.m_LocalScale;
            foreach (Transform child in source.m_Children)
            {
                if (child.m_Destroyed) continue;
                Transform ct = CloneTree(child, map, pairs).m_Transform;
                ct.m_Parent = t;
                t.m_Children.Add(ct);
            }
            return go;
        }

        static void Activate(Transform t)
        {
            GameObject go = t.m_GameObject;
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
                if (!c.m_Destroyed && go.activeInHierarchy) c.EngineActivate();
            foreach (Transform child in t.m_Children.ToArray()) Activate(child);
        }

        /// <summary>Copies the fields of a component: all of them for the engine's own components, the serialized
        /// ones (public or [SerializeField], of a serializable type) for scripts.</summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Behaviour b = src as Behaviour;
            if (b != null) ((Behaviour)dst).CopyEnabled(b);
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = IsEngine(t);
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    if (engine) f.SetValue(dst, CloneValue(f.GetValue(src), map, 0, true));
                    else if (IsSerialized(f)) f.SetValue(dst, CloneValue(f.GetValue(src), map, 0, false));
                }
            }
            dst.EngineCloned(src);
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsStatic) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType, 0);
        }

        static bool IsSerializableType(Type t, int depth)
        {
            if (depth > 7) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Jagged arrays and nested lists count as serialized here, so Instantiate copies their
            // contents into the copy, whereas Unity does not serialize nested containers and
            // leaves such a field in the copy as its constructor and initializers set it.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            if (t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (IsEngine(t)) return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
        }

        /// <summary>Gives a new script the values a scene object saved with an empty inspector has: serialized
        /// strings are "", arrays and lists empty, serializable classes (and AnimationCurves) created.</summary>
        internal static void FillSerialized(object obj, int depth)
        {
            if (depth > 7) return;
            for (Type t = obj.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object) && !IsEngine(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || !IsSerialized(f)) continue;
                    Type ft = f.FieldType;
                    object v = f.GetValue(obj);
                    if (v == null)
                    {
                        if (ft == typeof(string)) v = "";
                        else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                        else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        {
                            try { v = Activator.CreateInstance(ft, true); }
                            catch (TargetInvocationException) { continue; }
                        }
                        else continue;
                        f.SetValue(obj, v);
                    }
                    if (ft.IsClass && !ft.IsArray && ft != typeof(string) && !IsEngine(ft) && !typeof(IList).IsAssignableFrom(ft)) FillSerialized(v, depth + 1);
                }
        }

        static object CloneValue(object value, Dictionary<Object, Object> map, int depth, bool engine)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || depth > 7) return value;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1, engine), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(CloneValue(item, map, depth + 1, engine));
                return list;
            }
            // Class instances of the engine's own non-Object types (an AnimationCurve, for one),
            // and any non-array, non-list class value held in an engine component's fields, are
            // handed over as the same reference, so the source and the copy share one object,
            // whereas Unity's Instantiate gives the copy its own.
            if (engine || IsEngine(t)) return value;
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return value;
            object obj = t.IsValueType ? value : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            for (Type k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(Fields))
                    if (!f.IsInitOnly && !f.IsLiteral && IsSerialized(f)) f.SetValue(obj, CloneValue(f.GetValue(value), map, depth + 1, false));
            return obj;
        }
    }
}
