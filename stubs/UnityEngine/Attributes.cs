// Stand-in for the Unity engine's script attributes SerializeField and RequireComponent.
using System;

namespace UnityEngine;

/// <summary>
/// Makes a non-public field serialized: Instantiate copies it.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute
{
}

/// <summary>
/// AddComponent adds the required component first when the object lacks it.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
    public Type m_Type0;

    public RequireComponent(Type requiredComponent)
    {
        m_Type0 = requiredComponent;
    }
}
