// Stand-in for the Unity engine's serialization-based copy behind Object.Instantiate: a hierarchy is cloned field by field as Unity's serializer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine;

/// <summary>
/// Every component becomes a new instance of its type (constructors and field initializers run),
/// then its serialized fields are copied: public or [SerializeField], not static, readonly or
/// [NonSerialized], of a serializable type (primitive, enum, string, UnityEngine.Object,
/// [Serializable] class or struct, or a one-level array or List of those). References to objects
/// inside the cloned hierarchy point at their clones, other references stay. Serializable class
/// values, arrays and lists are copied deep and, as after Unity's deserialization, never come out
/// null (a null string comes out empty); UnityEvents come out as fresh instances with no listeners.
/// </summary>
internal static class Cloner
{
    const int MaxDepth = 10;
    static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

    internal static Object Clone(Object original, Transform parent)
    {
        if (original == null)
        {
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
        Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject source = original as GameObject ?? (original as Component)?.gameObject;
        if ((object)source == null)
        {
            Object asset = (Object)Create(original.GetType());
            CopyFields(original, asset, map, 0);
            asset.name = original.name + "(Clone)";
            return asset;
        }
        GameObject root = CloneTree(source, map);
        foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
        {
            if (pair.Key is Component)
            {
                CopyFields(pair.Key, pair.Value, map, 0);
            }
        }
        root.name = source.name + "(Clone)";
        if ((object)parent == null)
        {
            root.transform.m_LocalPosition = source.transform.position;
            root.transform.m_LocalRotation = source.transform.rotation;
        }
        else
        {
            root.transform.SetParent(parent, false);
        }
        if (root.activeInHierarchy)
        {
            // In Unity, instantiating an active object also calls OnEnable after Awake; this stub
            // calls only Awake here.
            Engine.Awaken(root);
        }
        return (Object)map[original];
    }

    static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
    {
        GameObject copy = new GameObject(source.name, (Transform)Create(source.transform.GetType()), source.activeSelf);
        map[source] = copy;
        map[source.transform] = copy.transform;
        foreach (Component component in source.m_Components)
        {
            if (!(component is Transform))
            {
                Component added = (Component)Create(component.GetType());
                copy.Attach(added);
                map[component] = added;
            }
        }
        foreach (Transform child in source.transform.m_Children)
        {
            Transform childCopy = CloneTree(child.gameObject, map).transform;
            childCopy.m_Parent = copy.transform;
            copy.transform.m_Children.Add(childCopy);
        }
        return copy;
    }

    static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
    {
        foreach (FieldInfo field in Fields(from.GetType()))
        {
            field.SetValue(to, Copy(field.GetValue(from), field.FieldType, map, depth));
        }
    }

    static object Copy(object value, Type type, Dictionary<object, object> map, int depth)
    {
        object mapped;
        if (type.IsPrimitive || type.IsEnum)
        {
            return value;
        }
        if (type == typeof(string))
        {
            return value ?? "";
        }
        if (typeof(Object).IsAssignableFrom(type))
        {
            return value != null && map.TryGetValue(value, out mapped) ? mapped : value;
        }
        // Unity's Instantiate copies a UnityEvent's persistent listeners, the ones set in the
        // Inspector, to the clone; this stub drops them and gives a new event of the same type
        // with no listeners.
        if (typeof(UnityEventBase).IsAssignableFrom(type))
        {
            Type eventType = value?.GetType() ?? type;
            return eventType.IsAbstract ? null : Create(eventType);
        }
        if (depth >= MaxDepth)
        {
            return type.IsValueType ? Create(type) : null;
        }
        if (type.IsArray)
        {
            Array from = value as Array;
            Array to = Array.CreateInstance(type.GetElementType(), from == null ? 0 : from.Length);
            for (int i = 0; i < to.Length; i++)
            {
                to.SetValue(Copy(from.GetValue(i), type.GetElementType(), map, depth + 1), i);
            }
            return to;
        }
        if (IsList(type))
        {
            IList to = (IList)Create(type);
            foreach (object item in (IList)value ?? Array.Empty<object>())
            {
                to.Add(Copy(item, type.GetGenericArguments()[0], map, depth + 1));
            }
            return to;
        }
        object source = value ?? Create(type);
        object copy = Create(source.GetType());
        CopyFields(source, copy, map, depth + 1);
        return copy;
    }

    static object Create(Type type)
    {
        try
        {
            return Activator.CreateInstance(type, true);
        }
        catch (MissingMethodException)
        {
            return RuntimeHelpers.GetUninitializedObject(type);
        }
    }

    static List<FieldInfo> Fields(Type type)
    {
        List<FieldInfo> fields;
        if (!s_Fields.TryGetValue(type, out fields))
        {
            fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    bool marked = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (marked && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }
            }
            s_Fields[type] = fields;
        }
        return fields;
    }

    static bool IsSerializable(Type type)
    {
        if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
        {
            return true;
        }
        if (type.IsArray || IsList(type))
        {
            Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            return (!type.IsArray || type.GetArrayRank() == 1) && !element.IsArray && !IsList(element) && IsSerializable(element);
        }
        bool system = type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal);
        return !system && !type.IsAbstract && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
    }

    static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
}
