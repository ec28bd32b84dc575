// Stand-in for the Unity engine's UnityEngine.Events: UnityAction delegates and UnityEvents with real runtime listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();

public delegate void UnityAction<T0>(T0 arg0);

public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

/// <summary>
/// Invoke runs the listeners registered when it starts, in the order added; listeners added or
/// removed meanwhile count from the next Invoke. RemoveListener drops every registration of the
/// same method on the same target.
/// </summary>
[Serializable]
public abstract class UnityEventBase
{
    readonly List<Delegate> m_Calls = new List<Delegate>();

    protected void Add(Delegate call)
    {
        if (call != null)
        {
            m_Calls.Add(call);
        }
    }

    protected void Remove(Delegate call) => m_Calls.RemoveAll(d => d.Equals(call));

    protected Delegate[] Calls() => m_Calls.ToArray();

    public void RemoveAllListeners() => m_Calls.Clear();
}

[Serializable]
public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call) => Add(call);

    public void RemoveListener(UnityAction call) => Remove(call);

    public void Invoke()
    {
        foreach (UnityAction call in Calls())
        {
            call();
        }
    }
}

[Serializable]
public class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call) => Add(call);

    public void RemoveListener(UnityAction<T0> call) => Remove(call);

    public void Invoke(T0 arg0)
    {
        foreach (UnityAction<T0> call in Calls())
        {
            call(arg0);
        }
    }
}

[Serializable]
public class UnityEvent<T0, T1> : UnityEventBase
{
    public void AddListener(UnityAction<T0, T1> call) => Add(call);

    public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

    public void Invoke(T0 arg0, T1 arg1)
    {
        foreach (UnityAction<T0, T1> call in Calls())
        {
            call(arg0, arg1);
        }
    }
}
