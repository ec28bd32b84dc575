// Stand-in for the Unity engine's UnityEngine.Transform, RectTransform and RectTransformUtility: local and world pose with real math, and the hierarchy.
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// World = parent world * translate(localPosition) * rotate(localRotation) * scale(localScale).
/// </summary>
public class Transform : Component
{
    [SerializeField]
    internal Vector3 m_LocalPosition;
    [SerializeField]
    internal Quaternion m_LocalRotation = Quaternion.identity;
    [SerializeField]
    internal Vector3 m_LocalScale = Vector3.one;
    internal Transform m_Parent;
    internal readonly List<Transform> m_Children = new List<Transform>();

    public Vector3 localPosition
    {
        get => m_LocalPosition;
        set => m_LocalPosition = value;
    }

    public Quaternion localRotation
    {
        get => m_LocalRotation;
        set => m_LocalRotation = value;
    }

    public Vector3 localScale
    {
        get => m_LocalScale;
        set => m_LocalScale = value;
    }

    public Vector3 position
    {
        get => (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
        set => m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
        set => m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
    }

    public Vector3 up => rotation * Vector3.up;

    public Transform parent
    {
        get => m_Parent;
        set => SetParent(value, true);
    }

    public int childCount => m_Children.Count;

    public Transform GetChild(int index) => m_Children[index];

    /// <summary>
    /// Makes this the parent's last child; with worldPositionStays the world pose (and the world
    /// scale, per axis) is kept, otherwise the local values are.
    /// </summary>
    public void SetParent(Transform parent, bool worldPositionStays)
    {
        parent = parent == null ? null : parent;
        for (Transform p = parent; (object)p != null; p = p.m_Parent)
        {
            if ((object)p == this)
            {
                return;
            }
        }
        bool wasActive = gameObject.activeInHierarchy;
        Vector3 worldPosition = position;
        Quaternion worldRotation = rotation;
        Vector3 worldScale = lossyScale;
        m_Parent?.m_Children.RemoveAt(Engine.IndexOfRef(m_Parent.m_Children, this));
        m_Parent = parent;
        parent?.m_Children.Add(this);
        if (worldPositionStays)
        {
            position = worldPosition;
            rotation = worldRotation;
            m_LocalScale = Divide(worldScale, (object)parent == null ? Vector3.one : parent.lossyScale);
        }
        Engine.ActivationChanged(gameObject, wasActive);
    }

    public Vector3 TransformPoint(Vector3 position)
    {
        Vector3 inParent = m_LocalPosition + m_LocalRotation * Multiply(m_LocalScale, position);
        return (object)m_Parent == null ? inParent : m_Parent.TransformPoint(inParent);
    }

    public Vector3 InverseTransformPoint(Vector3 position)
    {
        Vector3 inParent = (object)m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
        return Divide(Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition), m_LocalScale);
    }

    /// <summary>
    /// Rotation and scale, no translation.
    /// </summary>
    public Vector3 TransformVector(Vector3 vector)
    {
        Vector3 inParent = m_LocalRotation * Multiply(m_LocalScale, vector);
        return (object)m_Parent == null ? inParent : m_Parent.TransformVector(inParent);
    }

    /// <summary>
    /// Turns the position about point, and the rotation, by angle degrees about the world axis.
    /// </summary>
    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        Quaternion turn = Quaternion.AngleAxis(angle, axis);
        position = point + turn * (position - point);
        rotation = turn * rotation;
    }

    internal Vector3 lossyScale => (object)m_Parent == null ? m_LocalScale : Multiply(m_Parent.lossyScale, m_LocalScale);

    /// <summary>
    /// Puts another transform (a RectTransform) in this one's place on its object.
    /// </summary>
    internal void ReplaceWith(Transform other)
    {
        other.m_LocalPosition = m_LocalPosition;
        other.m_LocalRotation = m_LocalRotation;
        other.m_LocalScale = m_LocalScale;
        other.m_Parent = m_Parent;
        if ((object)m_Parent != null)
        {
            m_Parent.m_Children[Engine.IndexOfRef(m_Parent.m_Children, this)] = other;
        }
        m_Children.ForEach(child => child.m_Parent = other);
        other.m_Children.AddRange(m_Children);
        m_Children.Clear();
        other.m_GameObject = m_GameObject;
        other.m_Serial = m_Serial;
        other.m_Awoken = m_Awoken;
        m_GameObject.m_Components[0] = other;
        m_Destroyed = true;
    }

    static Vector3 Multiply(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

    static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
}

/// <summary>
/// A UI transform; its size is plain state (anchors taken as coinciding, so size is sizeDelta).
/// </summary>
public class RectTransform : Transform
{
    public enum Axis
    {
        Horizontal,
        Vertical
    }

    [SerializeField]
    Vector2 m_SizeDelta = new Vector2(100, 100);

    public Vector2 sizeDelta
    {
        get => m_SizeDelta;
        set => m_SizeDelta = value;
    }

    public void SetSizeWithCurrentAnchors(Axis axis, float size) => m_SizeDelta[(int)axis] = size;
}

public static class RectTransformUtility
{
    /// <summary>
    /// Screen-space overlay canvas: world space is screen pixels, so the point is simply brought
    /// into the rect's local space (the camera is not used).
    /// </summary>
    public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
    {
        localPoint = rect.InverseTransformPoint(screenPoint);
        return true;
    }
}
