// Stand-in for Unity's static engine classes (the engine is not available here): Time, Debug,
// Application, PlayerPrefs, JsonUtility, Input, SystemInfo, Screen, Cursor, Handheld and their enums.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's static classes on top of Host. Advance adds one frame's scaled time.
    /// Log calls print to the console and raise logMessageReceivedThreaded with a Unity-style stack
    /// trace. PlayerPrefs are kept in a JSON file under persistentDataPath, and JsonUtility maps
    /// public and [SerializeField] fields through System.Text.Json. Display settings that scripts
    /// set are only logged.
    /// </summary>
    public static class Time
    {
        internal static double now; // kept in double so that sums of frame times stay exact enough

        public static float time { get { return (float)now; } }
        public static float deltaTime { get; private set; }
        static float scale = 1f;
        public static float timeScale { get { return scale; } set { scale = value; Shown.Log("Time.timeScale", value); } }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            now += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            now = 0;
            deltaTime = 0f;
            scale = 1f;
            frameCount = 0;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static bool isDebugBuild { get { return Host.IsDebugBuild; } }

        public static void Log(object message) { Write(LogType.Log, "Log", message); }
        public static void LogWarning(object message) { Write(LogType.Warning, "LogWarning", message); }
        public static void LogError(object message) { Write(LogType.Error, "LogError", message); }

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            Console.WriteLine("[Error] " + condition + Environment.NewLine + exception.StackTrace);
            Application.Raise(condition, exception.StackTrace ?? "", LogType.Exception);
        }

        public static void Break() { } // no editor to pause

        static void Write(LogType type, string method, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine((type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : "[Error] ") + text);
            // Unity's format: "UnityEngine.Debug:Log(Object)", then "Class:Method()" for each caller.
            var trace = new StringBuilder("UnityEngine.Debug:" + method + "(Object)\n");
            foreach (var frame in new StackTrace(2, false).GetFrames())
            {
                var m = frame.GetMethod();
                if (m != null && m.DeclaringType != null) trace.Append(m.DeclaringType.FullName).Append(':').Append(m.Name).Append("()\n");
            }
            Application.Raise(text, trace.ToString(), type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceivedThreaded;

        public static string persistentDataPath { get { return Host.PersistentDataPath; } }
        public static bool isEditor { get { return false; } }
        static int frameRate = -1;
        static bool background;
        public static int targetFrameRate { get { return frameRate; } set { frameRate = value; Shown.Log("Application.targetFrameRate", value); } }
        public static bool runInBackground { get { return background; } set { background = value; Shown.Log("Application.runInBackground", value); } }

        // Asks the host to end; scripts hear OnApplicationQuit and PlayerPrefs are written, as in Unity.
        public static void Quit()
        {
            if (Host.QuitRequested) return;
            Host.QuitRequested = true;
            foreach (var c in Host.components.ToArray())
                if (c.awoken && !c.destroyed) Host.Call(c, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Unity opens the URL with the system's handler; this stub only logs it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            try { logMessageReceivedThreaded?.Invoke(condition, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("[Error] log handler: " + e); }
        }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.json: read when first needed (again when that path
    // changes), written on Save and on Application.Quit.
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
        };
        static Store store;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Store Prefs
        {
            get
            {
                var path = FilePath;
                if (store != null && path == loadedFrom) return store;
                loadedFrom = path;
                store = new Store();
                try { if (File.Exists(path)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options); }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message); }
                return store;
            }
        }

        // Unsaved values are lost, as when the process ends (Host.Reset).
        internal static void Forget() { store = null; loadedFrom = null; }

        public static bool HasKey(string key) { var s = Prefs; return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { var s = Prefs; s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key); }
        public static void SetInt(string key, int value) { DeleteKey(key); Prefs.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Prefs.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); Prefs.strings[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Prefs.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Prefs.strings.TryGetValue(key, out var v) ? v : defaultValue; }

        public static void Save()
        {
            var path = FilePath;
            var json = JsonSerializer.Serialize(Prefs, options);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json);
        }
    }

    // Unity's mapping: public fields and [SerializeField] fields, no properties.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions compact = Options(false), pretty = Options(true);

        static JsonSerializerOptions Options(bool indented)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(UnityFields);
            return new JsonSerializerOptions
            {
                WriteIndented = indented, IncludeFields = true, TypeInfoResolver = resolver,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
            };
        }

        static void UnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
                if (info.Properties[i].AttributeProvider is PropertyInfo || info.Properties[i].AttributeProvider is FieldInfo f && f.IsDefined(typeof(NonSerializedAttribute), false))
                    info.Properties.RemoveAt(i);
            for (var t = info.Type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsDefined(typeof(SerializeField), true))
                    {
                        var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                        p.Get = f.GetValue;
                        p.Set = f.SetValue;
                        info.Properties.Add(p);
                    }
            if (info.CreateObject == null && !info.Type.IsAbstract) info.CreateObject = () => Activator.CreateInstance(info.Type, true);
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact); }
        public static T FromJson<T>(string json) { return string.IsNullOrEmpty(json) ? default(T) : JsonSerializer.Deserialize<T>(json, compact); }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return Host.KeyPressed(key); }
        /// <summary>
        /// In Unity, GetKeyDown is true only in the frame a key goes down and GetKeyUp only in the
        /// frame it comes up; here both return the same held state as GetKey.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return Host.KeyPressed(key); }
        public static bool GetKeyUp(KeyCode key) { return Host.KeyPressed(key); }
        public static Vector3 mousePosition { get { return Host.MousePosition; } }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277,
        Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
    }

    public enum BatteryStatus { Unknown = 0, Charging = 1, Discharging = 2, NotCharging = 3, Full = 4 }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Host.DeviceUniqueIdentifier; } }
        public static float batteryLevel { get { return StandInPhone.BatteryLevel; } }
        public static BatteryStatus batteryStatus { get { return StandInPhone.BatteryStatus; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // The stand-in's screen: a setting that the player would show is logged when a script sets it.
    static class Shown
    {
        internal static void Log(string setting, object value) { Debug.Log(setting + " = " + value); }
    }

    public static class Screen
    {
        /// <summary>
        /// Unity reports the real screen or window size; this stub always reports 1920 by 1080.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        static int sleep = SleepTimeout.SystemSetting;
        public static int sleepTimeout { get { return sleep; } set { sleep = value; Shown.Log("Screen.sleepTimeout", value); } }
    }

    public static class Cursor
    {
        static bool shown = true;
        public static bool visible { get { return shown; } set { shown = value; Shown.Log("Cursor.visible", value); } }
    }

    public static class Handheld
    {
        /// <summary>
        /// Unity makes the device vibrate; this stub only logs the call.
        /// </summary>
        public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
    }
}
