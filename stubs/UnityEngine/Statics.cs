// Stand-in for the Unity engine (UnityEngine): Time, Screen, Input, Application, PlayerPrefs,
// Debug and the attributes the scripts use. Input is injected by the Player (UnityStandIn.Engine
// and UnityStandIn.Pointer); the log and the errors go to standard output, one line each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityStandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;

        public static float deltaTime => Engine.FrameTime * timeScale;

        public static float unscaledDeltaTime => Engine.FrameTime;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        D = 100,
        U = 117
    }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly List<Touch> s_Touches = new List<Touch>();

        public static Vector3 mousePosition { get; internal set; }

        public static int touchCount => s_Touches.Count;

        public static Touch GetTouch(int index) => s_Touches[index];

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);

        internal static void PressKey(KeyCode key) => s_Down.Add(key);

        internal static void SetTouch(Vector2? position)
        {
            s_Touches.Clear();
            if (position.HasValue)
            {
                s_Touches.Add(new Touch { position = position.Value });
                mousePosition = position.Value;
            }
        }

        internal static void EndFrame() => s_Down.Clear();

        internal static void Clear()
        {
            s_Down.Clear();
            s_Touches.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>Wi-Fi unless the Player says otherwise (`net none|mobile|wifi`).</summary>
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Saved data goes to a PlayerData folder under the working directory, whereas Unity picks
        /// a per-platform folder named after the company and product.
        /// </summary>
        internal static string s_PersistentDataPath = Path.GetFullPath("PlayerData");

        public static string persistentDataPath => s_PersistentDataPath;

        /// <summary>The project's Assets folder, as in the editor.</summary>
        public static string dataPath => Path.Combine(Engine.ProjectRoot, "Assets");

        public static string streamingAssetsPath => Path.Combine(Engine.ProjectRoot, "Assets", "StreamingAssets");
    }

    /// <summary>Kept in memory and written to PlayerPrefs.json under persistentDataPath on Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Values = new Dictionary<string, JsonElement>();

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            s_Values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                : new Dictionary<string, JsonElement>();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values));
        }

        public static bool HasKey(string key) => s_Values.ContainsKey(key);

        public static int GetInt(string key) =>
            s_Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : 0;

        public static float GetFloat(string key) =>
            s_Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : 0f;

        public static string GetString(string key) =>
            s_Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";

        public static void SetInt(string key, int value) => s_Values[key] = JsonSerializer.SerializeToElement(value);

        public static void SetFloat(string key, float value) => s_Values[key] = JsonSerializer.SerializeToElement(value);

        public static void SetString(string key, string value) => s_Values[key] = JsonSerializer.SerializeToElement(value);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogException(Exception e)
        {
            // Only the first stack-trace line is printed, whereas Unity logs the whole trace.
            string at = e.StackTrace == null ? "" : " " + e.StackTrace.Split('\n')[0].Trim();
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + at);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }

        public string menuItem { get; }
    }
}
