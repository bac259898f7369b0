// Stand-in for Unity's serializer (UnityEngine): which fields are serialized (public or [SerializeField],
// not [NonSerialized]; every field of a built-in component), the defaults AddComponent gives them (empty
// arrays and lists, new [Serializable] class instances) and Instantiate's copy, in which references into
// the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        /// <summary>
        /// Nested serializable class values are filled in or copied down to seven levels here,
        /// while Unity's serializer goes down to ten.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        static bool IsBuiltIn(Type t) { return t.Namespace == "UnityEngine" && !typeof(MonoBehaviour).IsAssignableFrom(t); }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
            return t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
        }

        /// <summary>The serialized fields of a type, its base types' first.</summary>
        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                var declared = new List<FieldInfo>();
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !IsSerializableType(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || IsBuiltIn(t))
                        declared.Add(f);
                }
                list.InsertRange(0, declared);
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        #region Defaults
        internal static void FillDefaults(object target) { FillDefaults(target, 0); }

        static void FillDefaults(object target, int depth)
        {
            if (depth >= MaxDepth) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                if (t.IsValueType || typeof(Object).IsAssignableFrom(t) || t == typeof(string) || f.GetValue(target) != null) continue;
                object value;
                if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType) value = Activator.CreateInstance(t);
                else
                {
                    value = New(t);
                    FillDefaults(value, depth + 1);
                }
                f.SetValue(target, value);
            }
        }

        static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }
        #endregion

        #region Instantiate
        internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject;
            if (source == null && original is Component comp) source = comp.gameObject;
            if (source == null)
                return CopyAsset(original);

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneObject(source, null, map, pairs);
            clone.name = source.name + "(Clone)";
            clone.transform.m_LocalPosition = placed ? position : source.transform.position;
            clone.transform.m_LocalRotation = placed ? rotation : source.transform.rotation;
            foreach (var pair in pairs)
                if (!(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map, 0);
            if (clone.activeSelf)
                Engine.ActivationChanged(clone, false);
            return map[original];
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(source.name);
            go.SetActiveSilently(false);
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            pairs.Add(new KeyValuePair<Component, Component>(source.transform, go.transform));
            if (parent != null)
            {
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            go.transform.m_LocalPosition = source.transform.m_LocalPosition;
            go.transform.m_LocalRotation = source.transform.m_LocalRotation;
            go.transform.m_LocalScale = source.transform.m_LocalScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = go.CreateComponent(c.GetType());
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.transform.m_Children)
                CloneObject(child.gameObject, go.transform, map, pairs);
            go.SetActiveSilently(source.activeSelf);
            return go;
        }

        static Object CopyAsset(Object original)
        {
            var copy = (Object)New(original.GetType());
            CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object obj)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth >= MaxDepth) return t.IsValueType ? Activator.CreateInstance(t) : null;
            object result = t.IsValueType ? Activator.CreateInstance(t) : New(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }
        #endregion
    }
}
