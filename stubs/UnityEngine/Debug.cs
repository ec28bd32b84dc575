// Stand-in for the Unity engine's UnityEngine.Debug, Input and KeyCode: logs go to standard error, keys are the ones the host pressed for this frame.
using System;

namespace UnityEngine;

public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine(message);

    public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);

    public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

    public static void LogError(object message, Object context) => LogError(message);

    /// <summary>
    /// Pauses the editor in Unity; nothing here.
    /// </summary>
    public static void Break()
    {
    }
}

public static class Input
{
    public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
}

public enum KeyCode
{
    None = 0,
    Escape = 27
}
