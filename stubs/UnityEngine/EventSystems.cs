// Stand-in for the Unity engine's UnityEngine.EventSystems: EventTrigger with its entries, EventTriggerType and BaseEventData (the host fires the entries).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems;

public enum EventTriggerType
{
    PointerDown,
    PointerUp,
    Drag
}

public class BaseEventData
{
}

/// <summary>
/// Callbacks per pointer event; the host invokes the callbacks of the entries that match.
/// </summary>
public class EventTrigger : MonoBehaviour
{
    [Serializable]
    public class TriggerEvent : UnityEvent<BaseEventData>
    {
    }

    [Serializable]
    public class Entry
    {
        public EventTriggerType eventID;
        public TriggerEvent callback = new TriggerEvent();
    }

    [SerializeField]
    List<Entry> m_Delegates;

    public List<Entry> triggers
    {
        get => m_Delegates ??= new List<Entry>();
        set => m_Delegates = value;
    }
}
