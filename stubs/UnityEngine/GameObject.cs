// Stand-in for the Unity engine's UnityEngine.GameObject: components, activation (running Awake), hierarchy search, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> m_Components = new List<Component>();
    bool m_Active = true;

    /// <summary>
    /// A new object is an active root. Listing typeof(RectTransform) makes its transform a
    /// RectTransform; the other types are added as components (each Awakes at once).
    /// </summary>
    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
        Attach(rect ? new RectTransform() : new Transform());
        Engine.objects.Add(this);
        foreach (Type type in components ?? Type.EmptyTypes)
        {
            AddComponent(type);
        }
    }

    internal GameObject(string name, Transform transform, bool active)
    {
        this.name = name;
        m_Active = active;
        Attach(transform);
        Engine.objects.Add(this);
    }

    public Transform transform => (Transform)m_Components[0];

    public GameObject gameObject => this;

    public bool activeSelf => m_Active;

    public bool activeInHierarchy => m_Active && !m_Destroyed && ((object)transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Becoming active in the hierarchy runs Awake on every component not awoken yet; becoming
    /// inactive stops the coroutines of the behaviours below.
    /// </summary>
    public void SetActive(bool value)
    {
        if (m_Active != value)
        {
            bool wasActive = activeInHierarchy;
            m_Active = value;
            Engine.ActivationChanged(this, wasActive);
        }
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    /// <summary>
    /// Adds RequireComponent types first; on an object active in the hierarchy the new component
    /// Awakes at once. Adding a RectTransform turns the plain transform into one.
    /// </summary>
    public Component AddComponent(Type componentType)
    {
        if (typeof(Transform).IsAssignableFrom(componentType))
        {
            if (componentType == typeof(RectTransform) && !(transform is RectTransform))
            {
                transform.ReplaceWith(new RectTransform());
            }
            return transform;
        }
        foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
        {
            if (require.m_Type0 != null && GetComponent(require.m_Type0) == null)
            {
                AddComponent(require.m_Type0);
            }
        }
        Component component = (Component)Activator.CreateInstance(componentType, true);
        Attach(component);
        if (activeInHierarchy)
        {
            Engine.AwakeComponent(component);
        }
        return component;
    }

    internal void Attach(Component component)
    {
        component.m_GameObject = this;
        component.m_Serial = ++Engine.serial;
        m_Components.Add(component);
        if (component is MonoBehaviour behaviour)
        {
            behaviour.m_Hooks = LifeHooks.Of(behaviour.GetType());
            Engine.behaviours.Add(behaviour);
        }
    }

    public T GetComponent<T>()
    {
        foreach (Component component in m_Components)
        {
            if (component is T match)
            {
                return match;
            }
        }
        return default(T);
    }

    public Component GetComponent(Type type) => m_Components.Find(type.IsInstanceOfType);

    public T[] GetComponents<T>()
    {
        List<T> found = new List<T>();
        foreach (Component component in m_Components)
        {
            if (component is T match)
            {
                found.Add(match);
            }
        }
        return found.ToArray();
    }

    /// <summary>
    /// Depth first, this object first; objects inactive in the hierarchy are skipped unless
    /// includeInactive.
    /// </summary>
    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        List<T> found = new List<T>();
        Collect(this, includeInactive, found, true);
        return found.Count > 0 ? found[0] : default(T);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        List<T> found = new List<T>();
        Collect(this, includeInactive, found, false);
        return found.ToArray();
    }

    static bool Collect<T>(GameObject go, bool includeInactive, List<T> found, bool firstOnly)
    {
        if (!includeInactive && !go.activeInHierarchy)
        {
            return false;
        }
        foreach (Component component in go.m_Components)
        {
            if (component is T match)
            {
                found.Add(match);
                if (firstOnly)
                {
                    return true;
                }
            }
        }
        foreach (Transform child in go.transform.m_Children)
        {
            if (Collect(child.gameObject, includeInactive, found, firstOnly))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first object with this name that is active in the hierarchy, in creation order.
    /// </summary>
    public static GameObject Find(string name) => Engine.objects.Find(go => go.name == name && go.activeInHierarchy);

    /// <summary>
    /// Calls methodName (any access, taking the value or nothing) on every MonoBehaviour here.
    /// </summary>
    public void SendMessage(string methodName, object value = null)
    {
        bool received = false;
        foreach (Component component in m_Components.ToArray())
        {
            MethodInfo method = component is MonoBehaviour ? FindMessageMethod(component.GetType(), methodName, value) : null;
            if (method != null)
            {
                received = true;
                Engine.Invoke(method, component, method.GetParameters().Length == 0 ? null : new object[] { value });
            }
        }
        if (!received)
        {
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    static MethodInfo FindMessageMethod(Type type, string methodName, object value)
    {
        MethodInfo withoutArgument = null;
        for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo method in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name != methodName)
                {
                    continue;
                }
                if (parameters.Length == 1 && (value == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value)))
                {
                    return method;
                }
                if (parameters.Length == 0 && withoutArgument == null)
                {
                    withoutArgument = method;
                }
            }
        }
        return withoutArgument;
    }
}
