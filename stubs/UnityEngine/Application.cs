// Stand-in for the Unity engine's UnityEngine.Application, SystemLanguage, SystemInfo, Screen and Time, as the host sets them.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine;

public static class Application
{
    static string s_PersistentDataPath;

    /// <summary>
    /// Set by the host; by default a folder under the temp directory. Created when read.
    /// </summary>
    public static string persistentDataPath
    {
        get => Directory.CreateDirectory(s_PersistentDataPath ??= Path.Combine(Path.GetTempPath(), bundleIdentifier)).FullName;
        set => s_PersistentDataPath = value;
    }

    public static string bundleIdentifier => "com.example.digger";

    /// <summary>
    /// From the process UI culture: Chinese with Hant, TW, HK or MO is Traditional, other Chinese
    /// Simplified, anything else English.
    /// </summary>
    public static SystemLanguage systemLanguage
    {
        get
        {
            string culture = CultureInfo.CurrentUICulture.Name + "-";
            if (!culture.StartsWith("zh-", StringComparison.OrdinalIgnoreCase))
            {
                return SystemLanguage.English;
            }
            bool traditional = Array.Exists(new string[] { "-Hant-", "-TW-", "-HK-", "-MO-" }, tag => culture.IndexOf(tag, StringComparison.OrdinalIgnoreCase) >= 0);
            return traditional ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
        }
    }

    /// <summary>
    /// Frames per second of game time; 0 or less means 60.
    /// </summary>
    public static int targetFrameRate { get; set; } = -1;
}

public enum SystemLanguage
{
    Chinese,
    English,
    ChineseSimplified,
    ChineseTraditional,
    Unknown
}

public static class SystemInfo
{
    /// <summary>
    /// SHA-1 of the machine and user names in lower-case hex: stable on one machine.
    /// </summary>
    public static string deviceUniqueIdentifier => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
}

public static class Screen
{
    public static int width { get; private set; } = 1080;

    public static int height { get; private set; } = 1920;

    public static void SetResolution(int width, int height, bool fullscreen)
    {
        Screen.width = width;
        Screen.height = height;
    }
}

public static class Time
{
    /// <summary>
    /// Game time of this frame: timeScale / Application.targetFrameRate.
    /// </summary>
    public static float deltaTime => Engine.deltaTime;

    public static float time => (float)Engine.time;

    public static float timeScale { get; set; } = 1;
}
