// Stand-in for the Unity engine's UnityEngine.Object: name, Unity-style null after Destroy, Instantiate, Destroy and FindObject(s)OfType.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    string m_Name = "";
    internal bool m_Destroyed;

    public virtual string name
    {
        get => m_Name;
        set => m_Name = value;
    }

    /// <summary>
    /// Clones a GameObject hierarchy (or the one a component sits on) as Unity's serializer would,
    /// see Cloner. Without a parent the clone is a root at the original's world pose.
    /// </summary>
    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);

    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

    /// <summary>
    /// Takes effect at the end of the current frame (EngineHost.RunFrame).
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj == null)
        {
            return;
        }
        if (obj is Transform)
        {
            Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
        }
        else if (Engine.IndexOfRef(Engine.pendingDestroy, obj) < 0)
        {
            Engine.pendingDestroy.Add(obj);
        }
    }

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

    public static Object FindObjectOfType(Type type)
    {
        List<Object> found = Engine.FindAll(type, true);
        return found.Count > 0 ? found[0] : null;
    }

    /// <summary>
    /// The array's runtime type is type[], so it can be cast to the concrete array type.
    /// </summary>
    public static Object[] FindObjectsOfType(Type type)
    {
        List<Object> found = Engine.FindAll(type, false);
        Array array = Array.CreateInstance(type, found.Count);
        for (int i = 0; i < found.Count; i++)
        {
            array.SetValue(found[i], i);
        }
        return (Object[])array;
    }

    static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;

    static bool Same(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

    public static bool operator ==(Object a, Object b) => Same(a, b);

    public static bool operator !=(Object a, Object b) => !Same(a, b);

    public static implicit operator bool(Object o) => !IsNull(o);

    public override bool Equals(object other) => (other == null || other is Object) && Same(this, other as Object);

    public override int GetHashCode() => base.GetHashCode();

    public override string ToString() => name + " (" + GetType().FullName + ")";
}
