// Stand-in for the Unity engine's UnityEngine.Component, Behaviour and MonoBehaviour (coroutines, WaitForSeconds, life-cycle hooks found by reflection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Component : Object
{
    internal GameObject m_GameObject;
    internal int m_Serial;
    internal bool m_Awoken;

    public GameObject gameObject => m_GameObject;

    public Transform transform => m_GameObject.transform;

    public override string name
    {
        get => m_GameObject.name;
        set => m_GameObject.name = value;
    }

    public T GetComponent<T>() => m_GameObject.GetComponent<T>();

    public Component GetComponent(Type type) => m_GameObject.GetComponent(type);

    public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component
{
    [SerializeField]
    bool m_Enabled = true;

    /// <summary>
    /// Setting this only stores the flag, unlike Unity, where enabling or disabling a behaviour
    /// also calls its OnEnable or OnDisable.
    /// </summary>
    public bool enabled
    {
        get => m_Enabled;
        set => m_Enabled = value;
    }
}

public class MonoBehaviour : Behaviour
{
    internal LifeHooks m_Hooks;
    internal bool m_Started;

    /// <summary>
    /// Runs the routine at once up to its first yield, then once per frame after Update.
    /// </summary>
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
}

public class YieldInstruction
{
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float m_Seconds;

    public WaitForSeconds(float seconds)
    {
        m_Seconds = seconds;
    }
}

public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour m_Owner;
    internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
    internal double m_ResumeAt;
    internal int m_Frame;
    internal bool m_Done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        m_Owner = owner;
        m_Stack.Push(routine);
    }
}

/// <summary>
/// The message methods a MonoBehaviour type declares (any access; the most derived one wins).
/// </summary>
internal sealed class LifeHooks
{
    static readonly Dictionary<Type, LifeHooks> s_Cache = new Dictionary<Type, LifeHooks>();

    /// <summary>
    /// Unity also sends OnEnable, OnDisable, FixedUpdate, LateUpdate and many other messages; this
    /// stub looks up only these six, so any other message method never runs.
    /// </summary>
    internal MethodInfo awake, start, update, onGUI, onDestroy, onApplicationPause;

    internal bool runsInFrames => start != null || update != null || onGUI != null;

    internal static LifeHooks Of(Type type)
    {
        LifeHooks hooks;
        if (!s_Cache.TryGetValue(type, out hooks))
        {
            hooks = new LifeHooks();
            hooks.awake = Find(type, "Awake", Type.EmptyTypes);
            hooks.start = Find(type, "Start", Type.EmptyTypes);
            hooks.update = Find(type, "Update", Type.EmptyTypes);
            hooks.onGUI = Find(type, "OnGUI", Type.EmptyTypes);
            hooks.onDestroy = Find(type, "OnDestroy", Type.EmptyTypes);
            hooks.onApplicationPause = Find(type, "OnApplicationPause", new Type[] { typeof(bool) });
            s_Cache[type] = hooks;
        }
        return hooks;
    }

    static MethodInfo Find(Type type, string name, Type[] parameterTypes)
    {
        MethodInfo method = null;
        for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            method = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, parameterTypes, null);
        }
        return method;
    }
}
