// Stand-in for Unity's Time, Application, Debug, LogType, PlayerPrefs, Resources, TextAsset and JsonUtility:
// only the members this game calls. Time is virtual (advanced by Engine.Frame); PlayerPrefs persist to a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // Nothing caps deltaTime here, while Unity limits it by Time.maximumDeltaTime, so a
            // long frame gives a larger step in this stub.
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
            frameCount++;
        }

        internal static void Reset() { deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The folder named by GAME_SAVE_DIR, else "save" under the working directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                var d = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                return Path.GetFullPath(string.IsNullOrEmpty(d) ? Path.Combine(Environment.CurrentDirectory, "save") : d);
            }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }
    }

    public static class Debug
    {
        /// <summary>
        /// These pass an empty stack trace to logMessageReceived, where Unity hands over the
        /// caller's stack trace.
        /// </summary>
        public static void Log(object message) { Write(LogType.Log, ToText(message), ""); }
        public static void LogWarning(object message) { Write(LogType.Warning, ToText(message), ""); }
        public static void LogError(object message) { Write(LogType.Error, ToText(message), ""); }

        static string ToText(object m) { return m == null ? "Null" : m is bool b ? (b ? "True" : "False") : m.ToString(); }

        /// <summary>One line on standard output, then Application.logMessageReceived.</summary>
        internal static void Write(LogType type, string message, string stackTrace)
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "WARNING: " : type == LogType.Exception ? "EXCEPTION: " : "ERROR: ";
            Console.Out.WriteLine(prefix + message + (type == LogType.Exception && stackTrace.Length > 0 ? "\n" + stackTrace : ""));
            Application.RaiseLog(message, stackTrace, type);
        }
    }

    /// <summary>Key/value store written through to playerprefs.json in Application.persistentDataPath.
    /// Int, float and string values keep their kind: a Get of another kind answers the default.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> s_Data;   // key -> [kind "i"/"f"/"s", value]
        static string s_File;

        static Dictionary<string, string[]> Data
        {
            get
            {
                if (s_Data != null) return s_Data;
                s_File = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                s_Data = File.Exists(s_File)
                    ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(s_File)) ?? new Dictionary<string, string[]>()
                    : new Dictionary<string, string[]>();
                return s_Data;
            }
        }

        static string Get(string key, string kind) { return Data.TryGetValue(key, out var v) && v[0] == kind ? v[1] : null; }
        /// <summary>
        /// Every set rewrites the whole file at once, where Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        static void Set(string key, string kind, string value) { Data[key] = new[] { kind, value }; Save(); }

        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, "i"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, "s") ?? defaultValue; }
        public static void SetInt(string key, int value) { Set(key, "i", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }

        public static void Save()
        {
            var d = Data;
            Directory.CreateDirectory(Path.GetDirectoryName(s_File));
            File.WriteAllText(s_File, JsonSerializer.Serialize(d));
        }

        internal static void ResetCache() { s_Data = null; s_File = null; }
    }

    public static class Resources
    {
        /// <summary>A registered prefab, else a blank placeholder asset (a named blank object for clips, sprites...).</summary>
        public static T Load<T>(string path) where T : Object { return Engine.LoadAsset(typeof(T), path, false) as T; }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            Engine.Defer(op.Finish);
            return op;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    /// <summary>Over System.Text.Json with public fields included.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// Public properties are filled too and private [SerializeField] fields are not, unlike
        /// JsonUtility, which works on serializable fields only.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_Options); }
    }
}
