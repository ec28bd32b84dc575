// Stand-in for the Unity engine's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable): a Java class name resolves to the loaded C# class of the same full name, run by reflection.
using System;
using System.Reflection;

namespace UnityEngine;

public delegate void AndroidJavaRunnable();

/// <summary>
/// Wraps an object (for a class, just its type). A call runs the member of that name (exact, else
/// ignoring case) whose parameters take the arguments; AndroidJavaObject arguments are passed as the
/// objects they wrap, and AndroidJavaObject results are wrapped.
/// </summary>
public class AndroidJavaObject
{
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;

    internal Type m_Type;
    internal object m_Object;

    internal AndroidJavaObject(object instance)
    {
        m_Object = instance;
        m_Type = instance.GetType();
    }

    protected AndroidJavaObject(string className)
    {
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            m_Type ??= assembly.GetType(className);
        }
        if (m_Type == null)
        {
            throw new TypeLoadException("java.lang.ClassNotFoundException: " + className);
        }
    }

    public void Call(string methodName, params object[] args) => Run(m_Object, methodName, args);

    public T Call<T>(string methodName, params object[] args) => Result<T>(Run(m_Object, methodName, args));

    public void CallStatic(string methodName, params object[] args) => Run(null, methodName, args);

    public T CallStatic<T>(string methodName, params object[] args) => Result<T>(Run(null, methodName, args));

    /// <summary>
    /// A static field or property.
    /// </summary>
    public T GetStatic<T>(string fieldName)
    {
        FieldInfo field = m_Type.GetField(fieldName, Members);
        PropertyInfo property = field == null ? m_Type.GetProperty(fieldName, Members) : null;
        if (field == null && property == null)
        {
            throw new MissingFieldException(m_Type.FullName, fieldName);
        }
        return Result<T>(field != null ? field.GetValue(null) : property.GetValue(null));
    }

    object Run(object target, string methodName, object[] args)
    {
        object[] values = Array.ConvertAll(args ?? new object[0], arg => arg is AndroidJavaObject wrapped ? wrapped.m_Object : arg);
        MethodInfo method = Find(methodName, values, StringComparison.Ordinal) ?? Find(methodName, values, StringComparison.OrdinalIgnoreCase);
        if (method == null)
        {
            throw new MissingMethodException(m_Type.FullName, methodName);
        }
        return method.Invoke(method.IsStatic ? null : target, BindingFlags.DoNotWrapExceptions, null, values, null);
    }

    MethodInfo Find(string methodName, object[] values, StringComparison comparison)
    {
        return Array.Find(m_Type.GetMethods(Members), method =>
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (!string.Equals(method.Name, methodName, comparison) || parameters.Length != values.Length)
            {
                return false;
            }
            for (int i = 0; i < values.Length; i++)
            {
                Type p = parameters[i].ParameterType;
                if (values[i] == null ? p.IsValueType : !p.IsInstanceOfType(values[i]))
                {
                    return false;
                }
            }
            return true;
        });
    }

    static T Result<T>(object value)
    {
        if (typeof(T) == typeof(AndroidJavaObject))
        {
            return value == null ? default(T) : (T)(object)new AndroidJavaObject(value);
        }
        return value == null || value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T));
    }
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) : base(className)
    {
    }
}
