// Stand-in for the Unity engine's runtime services (UnityEngine): Time on the real clock, Application
// paths, PlayerPrefs kept in one JSON file, Debug on standard output, Input (one finger, also the
// mouse) set by the host, Screen, SystemInfo and Resources (a registry that the start fills).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance(float realDelta)
        {
            unscaledDeltaTime = Math.Min(realDelta, 0.333f);
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum RuntimePlatform { IPhonePlayer, Android }
    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        /// <summary>
        /// Always Android here, whatever the host is; Unity reports the platform the player runs
        /// on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Fixed strings here; Unity reads these values from the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string productName { get { return "Airport"; } }
        public static string identifier { get { return "com.game.airport"; } }
        public static int targetFrameRate = 60;
        public static string persistentDataPath
        {
            get
            {
                // Comes from GAME_DATA_DIR, else ./PlayerData, and is created on each read; Unity
                // picks a per-application folder for the platform.
                string dir = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "./PlayerData");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string streamingAssetsPath { get { return Path.Combine(Path.GetDirectoryName(persistentDataPath), "StreamingAssets"); } }
        /// <summary>The URLs that the game opened, in order (no browser here).</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Does nothing here; in a Unity player it closes the application.
        /// </summary>
        public static void Quit() { }
        internal static void RaiseLog(string message, string stack, LogType type)
        {
            logMessageReceived?.Invoke(message, stack, type);
            logMessageReceivedThreaded?.Invoke(message, stack, type);
        }
    }

    public static class Debug
    {
        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            // Listeners get an empty stack trace here; Unity passes the call stack of the log.
            Application.RaiseLog(text, "", type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        /// <summary>
        /// Kept as long so GetInt's test holds after a reload too, since Json.NET reads JSON
        /// integers into object as long.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = (long)value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is long l ? (int)l : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        /// <summary>
        /// Only this call writes the file; Unity also saves PlayerPrefs when the application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
        /// <summary>Forgets what is in memory, so the next read loads the file (a new start).</summary>
        public static void Reload() { values = null; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>A finger, set by the host: SetMouse(held, position) once a frame. As on a phone, it is
    /// touch 0 (began, moved or stationary, then ended on the frame it lifts) and the mouse as well.</summary>
    public static class Input
    {
        private static bool held, wasHeld, nextHeld;
        private static Vector3 nextPosition;
        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled = true;
        public static int touchCount { get { return touches.Length; } }
        public static Touch[] touches { get; private set; } = new Touch[0];
        /// <summary>
        /// Only button 0 exists here; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }
        public static void SetMouse(bool buttonHeld, Vector3 position) { nextHeld = buttonHeld; nextPosition = position; }
        internal static void BeginFrame()
        {
            Vector3 last = mousePosition;
            wasHeld = held; held = nextHeld; mousePosition = nextPosition;
            TouchPhase phase = !wasHeld ? TouchPhase.Began : !held ? TouchPhase.Ended : mousePosition == last ? TouchPhase.Stationary : TouchPhase.Moved;
            touches = held || wasHeld ? new[] { new Touch { position = mousePosition, phase = phase } } : new Touch[0];
        }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 420f;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Phone"; } }
        public static string deviceUniqueIdentifier { get { return "device-" + Environment.MachineName; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>The start registers what the game loads by path (prefabs, text assets).</summary>
        public static void Register(string path, Object asset) { assets[path] = asset; }
        public static Object Load(string path) { Object o; return assets.TryGetValue(path, out o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static void UnloadAsset(Object asset) { }
    }
}
