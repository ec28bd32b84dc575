// Stand-in for the Unity engine's math types: Vector2, Vector3, Quaternion (Euler order Z, then X, then Y), Mathf, Color, Random, AnimationCurve and Keyframe.
using System;
using System.Globalization;

namespace UnityEngine;

[Serializable]
public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 zero => new Vector2(0, 0);

    public float this[int index]
    {
        get => index == 0 ? x : index == 1 ? y : throw new IndexOutOfRangeException("Invalid Vector2 index!");
        set => this = index == 0 ? new Vector2(value, y) : index == 1 ? new Vector2(x, value) : throw new IndexOutOfRangeException("Invalid Vector2 index!");
    }

    public float sqrMagnitude => x * x + y * y;

    public float magnitude => (float)Math.Sqrt(sqrMagnitude);

    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
}

[Serializable]
public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public Vector3(float x, float y) : this(x, y, 0)
    {
    }

    public static Vector3 zero => new Vector3(0, 0, 0);

    public static Vector3 one => new Vector3(1, 1, 1);

    public static Vector3 up => new Vector3(0, 1, 0);

    public static Vector3 right => new Vector3(1, 0, 0);

    public static Vector3 forward => new Vector3(0, 0, 1);

    public float sqrMagnitude => x * x + y * y + z * z;

    public float magnitude => (float)Math.Sqrt(sqrMagnitude);

    public Vector3 normalized => magnitude > 1E-05f ? this / magnitude : zero;

    public void Normalize() => this = normalized;

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    /// <summary>
    /// Internal in this stub, while Unity's Vector3.Cross is public, so only code in this assembly
    /// can call it.
    /// </summary>
    internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);

    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public static Vector3 operator *(float d, Vector3 a) => a * d;

    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

[Serializable]
public struct Quaternion
{
    const double Deg2Rad = Math.PI / 180.0;

    public float x;
    public float y;
    public float z;
    public float w;

    public Quaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        Vector3 n = axis.normalized;
        float s = (float)Math.Sin(angle * Deg2Rad / 2);
        return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(angle * Deg2Rad / 2));
    }

    /// <summary>
    /// Rotates z degrees about Z, then x about X, then y about Y (world axes).
    /// </summary>
    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

    public static Quaternion Inverse(Quaternion q)
    {
        float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
        return n == 0 ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    /// <summary>
    /// Angles in [0, 360) such that Euler(eulerAngles) is this rotation.
    /// </summary>
    public Vector3 eulerAngles
    {
        get
        {
            double m00 = 1 - 2 * (y * y + z * z), m02 = 2 * (x * z + w * y), m10 = 2 * (x * y + w * z);
            double m11 = 1 - 2 * (x * x + z * z), m12 = 2 * (y * z - w * x), m20 = 2 * (x * z - w * y), m22 = 1 - 2 * (x * x + y * y);
            double sinX = Math.Max(-1.0, Math.Min(1.0, -m12));
            bool gimbal = Math.Abs(sinX) >= 0.999999;
            double ey = gimbal ? Math.Atan2(-m20, m00) : Math.Atan2(m02, m22);
            double ez = gimbal ? 0 : Math.Atan2(m10, m11);
            return new Vector3(Degrees(Math.Asin(sinX)), Degrees(ey), Degrees(ez));
        }
    }

    static float Degrees(double radians)
    {
        double degrees = (radians / Deg2Rad % 360.0 + 360.0) % 360.0;
        return degrees >= 359.99995 ? 0 : (float)degrees;
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 u = new Vector3(q.x, q.y, q.z);
        Vector3 t = 2 * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
}

public static class Mathf
{
    public const float Infinity = float.PositiveInfinity;

    public static float Abs(float f) => Math.Abs(f);

    public static float Min(float a, float b) => a < b ? a : b;

    public static int Min(int a, int b) => a < b ? a : b;

    public static float Max(float a, float b) => a > b ? a : b;

    public static int Max(int a, int b) => a > b ? a : b;

    /// <summary>
    /// The largest value, or 0 for none.
    /// </summary>
    public static float Max(params float[] values)
    {
        float max = values.Length > 0 ? values[0] : 0;
        foreach (float value in values)
        {
            max = Max(max, value);
        }
        return max;
    }

    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

    public static float Clamp01(float value) => Clamp(value, 0, 1);

    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

    public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0;

    /// <summary>
    /// Equal within a relative 1e-6 (or a tiny absolute amount near zero).
    /// </summary>
    public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);

    public static float Ceil(float f) => (float)Math.Ceiling(f);

    public static float Floor(float f) => (float)Math.Floor(f);

    public static int CeilToInt(float f) => (int)Math.Ceiling(f);

    public static int FloorToInt(float f) => (int)Math.Floor(f);

    /// <summary>
    /// Halves round to even, as Math.Round does.
    /// </summary>
    public static int RoundToInt(float f) => (int)Math.Round(f);
}

[Serializable]
public struct Color
{
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public Color(float r, float g, float b) : this(r, g, b, 1)
    {
    }

    public static Color white => new Color(1, 1, 1);

    public static Color red => new Color(1, 0, 0);

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public static class Random
{
    /// <summary>
    /// The seed drives a System.Random, so the same seed gives other numbers here than in Unity,
    /// whose generator is not System.Random. Every Range call draws from that same generator.
    /// </summary>
    public static void InitState(int seed) => Engine.random = new System.Random(seed);

    /// <summary>
    /// max is excluded; min comes back when the two are equal.
    /// </summary>
    public static int Range(int minInclusive, int maxExclusive)
    {
        if (minInclusive == maxExclusive)
        {
            return minInclusive;
        }
        return minInclusive < maxExclusive ? Engine.random.Next(minInclusive, maxExclusive) : maxExclusive + 1 + Engine.random.Next(minInclusive - maxExclusive);
    }

    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)Engine.random.NextDouble() * (maxInclusive - minInclusive);
}

[Serializable]
public struct Keyframe
{
    public float time;
    public float value;
    public float inTangent;
    public float outTangent;

    public Keyframe(float time, float value) : this(time, value, 0, 0)
    {
    }

    public Keyframe(float time, float value, float inTangent, float outTangent)
    {
        this.time = time;
        this.value = value;
        this.inTangent = inTangent;
        this.outTangent = outTangent;
    }
}

/// <summary>
/// Cubic Hermite between keys by their tangents, held flat before the first key and after the last.
/// </summary>
[Serializable]
public class AnimationCurve
{
    [SerializeField]
    Keyframe[] m_Keys;

    public AnimationCurve(params Keyframe[] keys)
    {
        m_Keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
        Array.Sort(m_Keys, (p, q) => p.time.CompareTo(q.time));
    }

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
    {
        float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0;
        return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, slope), new Keyframe(timeEnd, valueEnd, slope, 0));
    }

    public float Evaluate(float time)
    {
        int last = m_Keys.Length - 1;
        if (last < 0 || time <= m_Keys[0].time || time >= m_Keys[last].time)
        {
            return last < 0 ? 0 : time <= m_Keys[0].time ? m_Keys[0].value : m_Keys[last].value;
        }
        int i = 0;
        while (time >= m_Keys[i + 1].time)
        {
            i++;
        }
        Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
        float dt = k1.time - k0.time, s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
        return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * dt * k0.outTangent + (3 * s2 - 2 * s3) * k1.value + (s3 - s2) * dt * k1.inTangent;
    }
}
