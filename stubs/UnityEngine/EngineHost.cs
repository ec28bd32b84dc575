// Stand-in for the Unity player loop: EngineHost is the host program's API (frames, keys, messages, pause), Engine the engine's global state and life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public static class EngineHost
{
    /// <summary>
    /// Script execution order: Start and Update calls in a frame run by this (lower first), then by
    /// creation order. Null means all 0.
    /// </summary>
    public static Func<MonoBehaviour, int> StartOrder;

    /// <summary>
    /// Forgets every object (all compare equal to null afterwards; no OnDestroy runs), pending
    /// destroys, coroutines, time, keys, messages and Shader state; timeScale is 1, targetFrameRate
    /// unset, Random reseeded. StartOrder, Screen and persistentDataPath are kept.
    /// </summary>
    public static void Reset() => Engine.Reset();

    /// <summary>
    /// One frame: time advances by timeScale / targetFrameRate (60 when unset); posted messages are
    /// delivered; components of active objects not awoken yet Awake; Start runs for enabled
    /// behaviours active in the hierarchy not started yet (again for ones that become ready
    /// meanwhile); then Update, coroutines, OnGUI; then pending Destroys; this frame's keys are
    /// released. Exceptions from game code propagate.
    /// </summary>
    public static void RunFrame() => Engine.RunFrame();

    /// <summary>
    /// The key reads as down (Input.GetKeyDown) during the next frame only.
    /// </summary>
    public static void PressKey(KeyCode key) => Engine.nextKeys.Add(key);

    /// <summary>
    /// Calls OnApplicationPause(paused) on every behaviour active in the hierarchy that has it.
    /// </summary>
    public static void SendApplicationPause(bool paused)
    {
        foreach (MonoBehaviour behaviour in Engine.behaviours.ToArray())
        {
            if (behaviour.m_Hooks.onApplicationPause != null && !behaviour.m_Destroyed && behaviour.gameObject.activeInHierarchy)
            {
                Engine.Invoke(behaviour.m_Hooks.onApplicationPause, behaviour, new object[] { paused });
            }
        }
    }

    /// <summary>
    /// Delivered at the start of the next frame as GameObject.Find(name).SendMessage(method, message).
    /// </summary>
    public static void PostMessage(string gameObjectName, string methodName, string message) => Engine.messages.Add(new string[] { gameObjectName, methodName, message });

    /// <summary>
    /// Root objects not destroyed, in creation order; walk children with childCount / GetChild.
    /// </summary>
    public static GameObject[] RootObjects => Engine.objects.FindAll(go => (object)go.transform.m_Parent == null).ToArray();
}

internal static class Engine
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<Object> pendingDestroy = new List<Object>();
    internal static readonly List<string[]> messages = new List<string[]>();
    internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    internal static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
    internal static System.Random random = new System.Random();
    internal static int serial;
    internal static int frame;
    internal static double time;
    internal static float deltaTime;

    internal static void Reset()
    {
        foreach (GameObject go in objects)
        {
            go.m_Components.ForEach(component => component.m_Destroyed = true);
            go.m_Destroyed = true;
        }
        objects.Clear();
        behaviours.Clear();
        coroutines.Clear();
        pendingDestroy.Clear();
        messages.Clear();
        keys.Clear();
        nextKeys.Clear();
        random = new System.Random();
        serial = frame = 0;
        time = deltaTime = 0;
        Time.timeScale = 1;
        Application.targetFrameRate = -1;
        Shader.s_Keywords.Clear();
        Shader.s_Floats.Clear();
    }

    internal static void RunFrame()
    {
        frame++;
        deltaTime = Time.timeScale / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
        time += deltaTime;
        keys.Clear();
        keys.UnionWith(nextKeys);
        nextKeys.Clear();
        string[][] posted = messages.ToArray();
        messages.Clear();
        foreach (string[] message in posted)
        {
            GameObject target = GameObject.Find(message[0]);
            if (target != null)
            {
                target.SendMessage(message[1], message[2]);
            }
            else
            {
                Debug.LogWarning("SendMessage: no active object named " + message[0]);
            }
        }
        for (int i = 0; i < objects.Count; i++)
        {
            for (int j = 0; j < objects[i].m_Components.Count; j++)
            {
                if (!objects[i].m_Components[j].m_Awoken && objects[i].activeInHierarchy)
                {
                    AwakeComponent(objects[i].m_Components[j]);
                }
            }
        }
        List<MonoBehaviour> batch;
        while ((batch = Ordered(b => !b.m_Started && b.m_Hooks.runsInFrames)).Count > 0)
        {
            foreach (MonoBehaviour behaviour in batch)
            {
                if (!behaviour.m_Started && Runs(behaviour))
                {
                    behaviour.m_Started = true;
                    Invoke(behaviour.m_Hooks.start, behaviour, null);
                }
            }
        }
        foreach (MonoBehaviour behaviour in Ordered(b => b.m_Started && b.m_Hooks.update != null))
        {
            if (Runs(behaviour))
            {
                Invoke(behaviour.m_Hooks.update, behaviour, null);
            }
        }
        RunCoroutines();
        foreach (MonoBehaviour behaviour in behaviours.ToArray())
        {
            if (behaviour.m_Started && Runs(behaviour))
            {
                Invoke(behaviour.m_Hooks.onGUI, behaviour, null);
            }
        }
        ProcessDestroys();
        keys.Clear();
    }

    static bool Runs(MonoBehaviour behaviour) => !behaviour.m_Destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

    static List<MonoBehaviour> Ordered(Predicate<MonoBehaviour> pick)
    {
        List<KeyValuePair<int, MonoBehaviour>> picked = new List<KeyValuePair<int, MonoBehaviour>>();
        foreach (MonoBehaviour behaviour in behaviours)
        {
            if (pick(behaviour) && Runs(behaviour))
            {
                picked.Add(new KeyValuePair<int, MonoBehaviour>(EngineHost.StartOrder == null ? 0 : EngineHost.StartOrder(behaviour), behaviour));
            }
        }
        picked.Sort((p, q) => p.Key != q.Key ? p.Key.CompareTo(q.Key) : p.Value.m_Serial.CompareTo(q.Value.m_Serial));
        return picked.ConvertAll(p => p.Value);
    }

    /// <summary>
    /// Calls a game method (none when method is null) letting its exceptions through unwrapped.
    /// </summary>
    internal static void Invoke(MethodInfo method, object target, object[] arguments) => method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);

    internal static void AwakeComponent(Component component)
    {
        if (!component.m_Awoken)
        {
            component.m_Awoken = true;
            Invoke((component as MonoBehaviour)?.m_Hooks.awake, component, null);
        }
    }

    /// <summary>
    /// Awake for each component not awoken yet, this object first, then its children, while each
    /// stays active in the hierarchy.
    /// </summary>
    internal static void Awaken(GameObject go)
    {
        foreach (Component component in go.m_Components.ToArray())
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            AwakeComponent(component);
        }
        foreach (Transform child in go.transform.m_Children.ToArray())
        {
            if (child.gameObject.activeInHierarchy)
            {
                Awaken(child.gameObject);
            }
        }
    }

    internal static void ActivationChanged(GameObject go, bool wasActive)
    {
        if (!wasActive && go.activeInHierarchy)
        {
            Awaken(go);
        }
        else if (wasActive && !go.activeInHierarchy)
        {
            coroutines.ForEach(c => c.m_Done |= !c.m_Owner.gameObject.activeInHierarchy);
            coroutines.RemoveAll(c => c.m_Done);
        }
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (!owner.gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        Coroutine coroutine = new Coroutine(owner, routine);
        coroutines.Add(coroutine);
        Step(coroutine);
        return coroutine;
    }

    /// <summary>
    /// Runs to the next yield: WaitForSeconds waits that much game time, a yielded IEnumerator runs
    /// nested first, anything else (null) waits for the next frame.
    /// </summary>
    static void Step(Coroutine coroutine)
    {
        coroutine.m_Frame = frame;
        while (!coroutine.m_Done && coroutine.m_Stack.Count > 0)
        {
            IEnumerator top = coroutine.m_Stack.Peek();
            if (!top.MoveNext())
            {
                coroutine.m_Stack.Pop();
            }
            else if (top.Current is IEnumerator nested)
            {
                coroutine.m_Stack.Push(nested);
            }
            else
            {
                coroutine.m_ResumeAt = top.Current is WaitForSeconds wait ? time + wait.m_Seconds : 0;
                return;
            }
        }
        coroutine.m_Done = true;
    }

    static void RunCoroutines()
    {
        foreach (Coroutine coroutine in coroutines.ToArray())
        {
            if (!coroutine.m_Done && coroutine.m_Frame != frame && time + 1E-06 >= coroutine.m_ResumeAt)
            {
                coroutine.m_Done = coroutine.m_Owner.m_Destroyed || !coroutine.m_Owner.gameObject.activeInHierarchy;
                Step(coroutine);
            }
        }
        coroutines.RemoveAll(c => c.m_Done);
    }

    static void ProcessDestroys()
    {
        while (pendingDestroy.Count > 0)
        {
            Object[] batch = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object obj in batch)
            {
                if (obj.m_Destroyed)
                {
                    continue;
                }
                if (obj is GameObject go)
                {
                    DestroyGameObject(go, true);
                }
                else if (obj is Component component)
                {
                    CallOnDestroy(component);
                    component.gameObject.m_Components.RemoveAt(IndexOfRef(component.gameObject.m_Components, component));
                    Forget(component);
                }
                obj.m_Destroyed = true;
            }
        }
    }

    static void DestroyGameObject(GameObject go, bool detach)
    {
        Array.ForEach(go.m_Components.ToArray(), CallOnDestroy);
        foreach (Transform child in go.transform.m_Children.ToArray())
        {
            DestroyGameObject(child.gameObject, false);
        }
        Transform parent = go.transform.m_Parent;
        if (detach && (object)parent != null)
        {
            parent.m_Children.RemoveAt(IndexOfRef(parent.m_Children, go.transform));
            go.transform.m_Parent = null;
        }
        objects.RemoveAt(IndexOfRef(objects, go));
        go.m_Components.ForEach(Forget);
        go.m_Destroyed = true;
    }

    /// <summary>
    /// Only behaviours that have been awoken get OnDestroy.
    /// </summary>
    static void CallOnDestroy(Component component)
    {
        if (component.m_Awoken)
        {
            Invoke((component as MonoBehaviour)?.m_Hooks.onDestroy, component, null);
        }
    }

    static void Forget(Component component)
    {
        if (component is MonoBehaviour behaviour)
        {
            behaviours.RemoveAt(IndexOfRef(behaviours, behaviour));
            coroutines.ForEach(c => c.m_Done |= ReferenceEquals(c.m_Owner, behaviour));
        }
        component.m_Destroyed = true;
    }

    internal static int IndexOfRef<T>(List<T> list, T item) where T : class => list.FindIndex(x => ReferenceEquals(x, item));

    /// <summary>
    /// Objects active in the hierarchy, and their components, of the type, in creation order.
    /// </summary>
    internal static List<Object> FindAll(Type type, bool firstOnly)
    {
        List<Object> found = new List<Object>();
        foreach (GameObject go in objects)
        {
            if (go.activeInHierarchy)
            {
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                found.AddRange(go.m_Components.FindAll(type.IsInstanceOfType));
                if (firstOnly && found.Count > 0)
                {
                    return found;
                }
            }
        }
        return found;
    }
}
