// Stand-in for Unity's Time, Input, KeyCode, Screen, SleepTimeout, Application, SystemLanguage, Debug,
// LayerMask and PlayerPrefs (a JSON file under persistentDataPath). The host (Host.cs) drives time and input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double scaled, unscaled;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float realtimeSinceStartup { get { return (float)unscaled; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
    }

    public enum KeyCode
    {
        Escape = 27, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        BackQuote = 96, Q = 113, X = 120, Z = 122, Mouse0 = 323,
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        /// <summary>
        /// This is always the whole screen, unlike Unity, where the safe area can be smaller on
        /// devices with cut-outs.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// The fullscreen argument is ignored.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
        internal static void Reset() { SetResolution(1280, 720, true); sleepTimeout = SleepTimeout.SystemSetting; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23 }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = "";
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only Korean, Japanese or English is ever reported, taken from the LANG variable;
                // Unity reports the device language from its full list.
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("ko") ? SystemLanguage.Korean : lang.StartsWith("ja") ? SystemLanguage.Japanese : SystemLanguage.English;
            }
        }
        public static void Quit() { Host.QuitRequested = true; }
        /// <summary>
        /// Nothing is opened; the URL is only printed and kept in Host.LastOpenedUrl.
        /// </summary>
        public static void OpenURL(string url) { Host.Print("OpenURL: " + url); Host.LastOpenedUrl = url; }
    }

    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        public static void Log(object message) { Host.Print(Text(message)); }
        public static void LogWarning(object message) { Host.Print("Warning: " + Text(message)); }
        public static void LogError(object message) { Host.Print("Error: " + Text(message)); }
    }

    public struct LayerMask
    {
        // Built-in layers, then each new name gets the next free user layer (8 and up), as project settings would.
        static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };
        public static int NameToLayer(string layerName)
        {
            int layer;
            if (layerName == null) return -1;
            // An unknown name gets a new layer number here, unlike Unity, which returns -1 for a
            // name not set in the project.
            if (!_layers.TryGetValue(layerName, out layer)) _layers[layerName] = layer = Math.Max(8, _layers.Values.Max() + 1);
            return layer;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> _data = new Dictionary<string, object>();
        static bool _changed;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            _data = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                : new Dictionary<string, object>();
            _changed = false;
        }
        // Unity also writes them out when the application quits (Host.Reset ends a run the same way).
        internal static void SaveIfChanged() { if (_changed) Save(); }
        public static void Save()
        {
            if (Application.persistentDataPath == "") return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(_data));
            _changed = false;
        }

        static void Put(string key, object value) { _data[key] = value; _changed = true; }
        public static int GetInt(string key, int defaultValue = 0) { object v; return _data.TryGetValue(key, out v) && v is long l ? (int)l : defaultValue; }
        public static void SetInt(string key, int value) { Put(key, (long)value); }
        public static bool HasKey(string key) { return _data.ContainsKey(key); }
        public static void DeleteKey(string key) { _changed |= _data.Remove(key); }
    }
}
