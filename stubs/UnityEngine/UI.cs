// Stand-in for the Unity engine's UnityEngine.UI widgets (Graphic, Text, Image, Selectable, Button, Toggle, ToggleGroup, Slider, ScrollRect): plain state, events raised as Unity raises them.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Graphic : MonoBehaviour
{
    public Color color = Color.white;
}

public class Text : Graphic
{
    [SerializeField]
    string m_Text = "";

    public string text
    {
        get => m_Text;
        set => m_Text = value ?? "";
    }
}

public class Image : Graphic
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled
    }

    public Sprite sprite;
    public Type type;
    [SerializeField]
    float m_FillAmount = 1;

    /// <summary>
    /// Clamped to 0..1; it shows when type is Filled.
    /// </summary>
    public float fillAmount
    {
        get => m_FillAmount;
        set => m_FillAmount = Mathf.Clamp01(value);
    }
}

public class Selectable : MonoBehaviour
{
    public bool interactable = true;
    public Graphic targetGraphic;
}

/// <summary>
/// A click is onClick.Invoke(), done by the host when the button is active and interactable.
/// </summary>
public class Button : Selectable
{
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {
    }

    [SerializeField]
    ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

    public ButtonClickedEvent onClick
    {
        get => m_OnClick;
        set => m_OnClick = value;
    }
}

public class Toggle : Selectable
{
    [Serializable]
    public class ToggleEvent : UnityEvent<bool>
    {
    }

    public ToggleEvent onValueChanged = new ToggleEvent();
    [SerializeField]
    bool m_IsOn;
    [SerializeField]
    ToggleGroup m_Group;

    /// <summary>
    /// Raises onValueChanged only on a change. In a group that does not allow switching off, the
    /// toggle that is on stays on, and turning one on first turns the others off (each raising its
    /// own event).
    /// </summary>
    public bool isOn
    {
        get => m_IsOn;
        set
        {
            if (m_IsOn == value || (!value && m_Group != null && !m_Group.allowSwitchOff))
            {
                return;
            }
            m_IsOn = value;
            if (value && m_Group != null)
            {
                m_Group.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(value);
        }
    }

    public ToggleGroup group
    {
        get => m_Group;
        set => m_Group = value;
    }
}

/// <summary>
/// Its members are the toggles active in the hierarchy whose group is this one.
/// </summary>
public class ToggleGroup : MonoBehaviour
{
    public bool allowSwitchOff;

    internal void NotifyToggleOn(Toggle toggle)
    {
        bool allow = allowSwitchOff;
        allowSwitchOff = true;
        foreach (Toggle other in Object.FindObjectsOfType(typeof(Toggle)))
        {
            if (other != toggle && other.group == this)
            {
                other.isOn = false;
            }
        }
        allowSwitchOff = allow;
    }
}

public class Slider : Selectable
{
    [SerializeField]
    float m_Value;

    /// <summary>
    /// Clamped to the default range 0..1.
    /// </summary>
    public float value
    {
        get => m_Value;
        set => m_Value = Mathf.Clamp01(value);
    }
}

/// <summary>
/// The scroll position is plain state: normalized positions clamped to 0..1 (0 is left / bottom).
/// </summary>
public class ScrollRect : MonoBehaviour
{
    public RectTransform content;
    public bool horizontal = true;
    public bool vertical = true;
    public bool inertia = true;
    public Vector2 velocity;
    [SerializeField]
    Vector2 m_NormalizedPosition;

    public Vector2 normalizedPosition
    {
        get => m_NormalizedPosition;
        set => m_NormalizedPosition = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
    }

    public float horizontalNormalizedPosition
    {
        get => m_NormalizedPosition.x;
        set => m_NormalizedPosition.x = Mathf.Clamp01(value);
    }

    public float verticalNormalizedPosition
    {
        get => m_NormalizedPosition.y;
        set => m_NormalizedPosition.y = Mathf.Clamp01(value);
    }
}
