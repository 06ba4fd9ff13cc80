// Stand-in for UnityEngine's Application, PlayerPrefs, Debug, Input, Touch, KeyCode and Screen (Unity is not on this machine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// This is a fixed value here, and isEditor is always false, so calling code always takes
        /// its Android, non-editor path; Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>UNITY_PERSISTENT_DATA_PATH when set, else ~/.local/share/busgame.</summary>
        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                return string.IsNullOrEmpty(env)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "busgame") : env;
            }
        }
        /// <summary>
        /// Only logs the URL, while Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        /// <summary>Set by Quit: the player (the host) ends the program; Engine.Reset clears it.</summary>
        public static bool HasQuit { get; internal set; }
        /// <summary>Sends OnApplicationQuit to every script that has woken.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            HasQuit = true;
            foreach (var mb in Engine.behaviours.ToArray()) if (mb.awoken && !mb.destroyed) Engine.Call(mb, "OnApplicationQuit", null);
        }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return Load(); }
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Load(); }
        /// <summary>
        /// The level index or name is ignored and only a new AsyncOperation is queued on
        /// Engine.loads, while Unity loads that scene additively.
        /// </summary>
        static AsyncOperation Load() { var op = new AsyncOperation(); Engine.loads.Add(op); return op; }
    }

    /// <summary>Preferences kept in memory and in playerprefs.txt under persistentDataPath (written on each Set and on Save).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values { get { if (values == null) Load(); return values; } }
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        internal static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var p = line.Split('\t');
                if (p.Length != 3) continue;
                string k = Unescape(p[1]), v = Unescape(p[2]);
                if (p[0] == "i") values[k] = int.Parse(v, CultureInfo.InvariantCulture);
                else if (p[0] == "f") values[k] = float.Parse(v, CultureInfo.InvariantCulture);
                else values[k] = v;
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var sb = new StringBuilder();
            foreach (var kv in Values)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(t).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
    }

    /// <summary>Logging to stdout as "[t=12.34] message".</summary>
    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            Console.WriteLine("[t=" + Time.time.ToString("F2", CultureInfo.InvariantCulture) + "] " + prefix + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        /// <summary>
        /// DrawLine and DrawRay do nothing here, while Unity draws these lines in the editor's
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
    }

    /// <summary>
    /// Unity also has Stationary and Canceled phases, so touches here can only report these three.
    /// </summary>
    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    /// <summary>Keys, touches and acceleration, set by the host (Press, SetKey, SetTouches, SetAcceleration).</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<KeyCode> queuedDown = new List<KeyCode>(), queuedUp = new List<KeyCode>();
        static Touch[] touches = new Touch[0];
        static Vector3 accel;

        public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 acceleration { get { return accel; } }

        /// <summary>GetKeyDown(key) is true during the next frame (and GetKeyUp the frame after).</summary>
        public static void Press(KeyCode key) { queuedDown.Add(key); }
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld && !held.Contains(key)) { held.Add(key); queuedDown.Add(key); }
            else if (!isHeld && held.Remove(key)) queuedUp.Add(key);
        }
        public static void SetAcceleration(Vector3 a) { accel = a; }
        public static void SetTouches(params Touch[] t) { touches = t ?? new Touch[0]; }

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            up.UnionWith(queuedUp); queuedUp.Clear();
            foreach (var k in queuedDown) { down.Add(k); if (!held.Contains(k)) queuedUp.Add(k); }
            queuedDown.Clear();
        }
        internal static void Clear()
        {
            held.Clear(); down.Clear(); up.Clear(); queuedDown.Clear(); queuedUp.Clear();
            touches = new Touch[0]; accel = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 here whatever the host display is, while Unity reports the current
        /// screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }
}
