// Stand-in for the Unity engine's drawing types (Camera, Renderer, SpriteRenderer, LineRenderer, Material, Texture, Sprite, Mesh, MeshFilter, Shader, Gizmos): nothing is drawn, state is kept.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// An orthographic camera looking down its local +Z and filling the host's Screen.
/// </summary>
public class Camera : Behaviour
{
    public float orthographicSize = 5;

    /// <summary>
    /// Pixels from the bottom-left corner of the screen; z is the distance in front of the camera.
    /// </summary>
    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 view = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        float halfWidth = orthographicSize * Screen.width / Screen.height;
        return new Vector3((view.x / halfWidth + 1) * 0.5f * Screen.width, (view.y / orthographicSize + 1) * 0.5f * Screen.height, view.z);
    }
}

public class Renderer : Component
{
    public bool enabled = true;
    [SerializeField]
    Material m_Material;
    bool m_OwnMaterial;

    /// <summary>
    /// The first read gives this renderer its own copy of the shared material (a new white one if
    /// there is none), so changing it changes no other renderer.
    /// </summary>
    public Material material
    {
        get
        {
            if (!m_OwnMaterial)
            {
                m_Material = m_Material != null ? Instantiate(m_Material) : new Material();
                m_OwnMaterial = true;
            }
            return m_Material;
        }
        set
        {
            m_Material = value;
            m_OwnMaterial = true;
        }
    }
}

public class SpriteRenderer : Renderer
{
    public Sprite sprite;
    public Color color = Color.white;
}

public class LineRenderer : Renderer
{
    [SerializeField]
    Vector3[] m_Positions = new Vector3[2];

    public int positionCount
    {
        get => m_Positions.Length;
        set => Array.Resize(ref m_Positions, Math.Max(0, value));
    }

    /// <summary>
    /// An index outside positionCount is ignored.
    /// </summary>
    public void SetPosition(int index, Vector3 position)
    {
        if (index >= 0 && index < m_Positions.Length)
        {
            m_Positions[index] = position;
        }
    }

    public Vector3 GetPosition(int index) => m_Positions[index];
}

public class Material : Object
{
    public Color color = Color.white;
    public Texture mainTexture;
}

public class Texture : Object
{
    public int width;
    public int height;
}

public class Texture2D : Texture
{
    public Texture2D(int width, int height)
    {
        this.width = width;
        this.height = height;
    }
}

public class Sprite : Object
{
}

public class Mesh : Object
{
    public Vector3[] vertices = new Vector3[0];

    public int vertexCount => vertices.Length;
}

public class MeshFilter : Component
{
    public Mesh mesh;
}

/// <summary>
/// Global keywords and floats are kept so the host and tests can read them.
/// </summary>
public class Shader : Object
{
    internal static readonly HashSet<string> s_Keywords = new HashSet<string>();
    internal static readonly Dictionary<string, float> s_Floats = new Dictionary<string, float>();

    public static void EnableKeyword(string keyword) => s_Keywords.Add(keyword);

    public static void DisableKeyword(string keyword) => s_Keywords.Remove(keyword);

    public static bool IsKeywordEnabled(string keyword) => s_Keywords.Contains(keyword);

    public static void SetGlobalFloat(string name, float value) => s_Floats[name] = value;

    public static float GetGlobalFloat(string name) => s_Floats.TryGetValue(name, out float value) ? value : 0;
}

public static class Gizmos
{
    public static Color color { get; set; } = Color.white;

    public static void DrawWireCube(Vector3 center, Vector3 size)
    {
    }
}
