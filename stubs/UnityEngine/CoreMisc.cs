// Stand-in for Unity's Time, Debug, Application, PlayerPrefs, Screen, Input, Camera and the
// inspector attributes. Time runs on Engine's simulated clock; Application.persistentDataPath is
// the folder named by PROFIX_DATA (default: "save" under the current directory), where PlayerPrefs
// keeps its file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PROFIX_DATA");
                path = Path.GetFullPath(string.IsNullOrEmpty(path) ? "save" : path);
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    /// <summary>Kept as "key=value" lines in PlayerPrefs.txt under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? File.ReadAllLines(FilePath).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1))
                : new Dictionary<string, string>();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Load().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            var prefs = Load();
            prefs[key] = value.ToString();
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Screen
    {
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    /// <summary>The host presses keys for one frame with PressKey.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static void PressKey(KeyCode key) { down.Add(key); }

        internal static void EndFrame() { down.Clear(); }
    }

    /// <summary>The keys the gesture table maps, and the one InputHandler gives its not-recognised gesture.</summary>
    public enum KeyCode
    {
        Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, A
    }

    /// <summary>An orthographic camera at its transform's position: orthographicSize world units
    /// above and below the screen's centre.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 d = (p - transform.position) * PixelsPerUnit;
            return new Vector3(d.x + Screen.width / 2f, d.y + Screen.height / 2f, p.z - transform.position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var d = new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f) / PixelsPerUnit;
            return new Vector3(transform.position.x + d.x, transform.position.y + d.y, transform.position.z + p.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type m_Type0;

        public RequireComponent(Type type) { m_Type0 = type; }
    }
}
