// Stand-in for the Unity engine: input, application, screen, files (WWW), PlayerPrefs and the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }

    /// <summary>The host sets the state with the Set* hooks before each frame; Down/Up compare with the end of the previous frame.</summary>
    public static class Input
    {
        static Vector3 mouse;
        static readonly bool[] buttons = new bool[3];
        static readonly bool[] buttonsBefore = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysBefore = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];

        /// <summary>Screen pixels of the 540x960 screen, origin bottom-left.</summary>
        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && buttons[button];
        public static bool GetMouseButtonDown(int button) => GetMouseButton(button) && !buttonsBefore[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && !buttons[button] && buttonsBefore[button];
        public static bool GetKeyUp(KeyCode key) => !keys.Contains(key) && keysBefore.Contains(key);
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static int touchCount => touchList.Length;

        // Stand-in hooks for the host.
        public static void SetMousePosition(Vector3 position) => mouse = position;

        public static void SetMouseButton(int button, bool held)
        {
            if (button < 0 || button > 2) throw new ArgumentException("Invalid mouse button index.");
            buttons[button] = held;
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held) keys.Add(key); else keys.Remove(key);
        }

        public static void SetTouches(Touch[] touches) => touchList = touches == null ? new Touch[0] : (Touch[])touches.Clone();

        internal static void EndFrame()
        {
            Array.Copy(buttons, buttonsBefore, buttons.Length);
            keysBefore.Clear();
            keysBefore.UnionWith(keys);
        }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, Android = 11 }

    public static class Application
    {
        static string data;

        /// <summary>A float string on purpose: the save code parses it as a float.</summary>
        public static string version => "1.0";

        /// <summary>The repo's Assets folder (beside Game.sln) unless SetDataPath gave another.</summary>
        public static string dataPath => data ??= FindAssets();
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        /// <summary>
        /// Always WindowsPlayer in this stub, while Unity reports the platform the player actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;

        /// <summary>Opens nothing: prints "open URL".</summary>
        public static void OpenURL(string url) => Console.WriteLine("open " + url);

        /// <summary>
        /// Only sets isQuitRequested for the host to read, while Unity's Quit closes the player.
        /// </summary>
        public static void Quit() => isQuitRequested = true;

        // Stand-in hooks for the host.
        public static bool isQuitRequested { get; set; }
        public static void SetDataPath(string path) => data = path;

        static string FindAssets()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
                    return Path.Combine(dir.FullName, "Assets").Replace('\\', '/');
            return Path.Combine(AppContext.BaseDirectory, "Assets").Replace('\\', '/');
        }
    }

    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class SystemInfo
    {
        /// <summary>The stand-in plays the Windows player.</summary>
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Windows;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 540;
        public static int height { get; private set; } = 960;

        /// <summary>
        /// The fullscreen argument is ignored and the size changes at once, while Unity applies a
        /// new resolution when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Handheld
    {
        /// <summary>No device: does nothing.</summary>
        public static void Vibrate() { }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// A plain static string here, not the system clipboard that Unity's property reads and
        /// writes.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    /// <summary>Reads a file:// url from disk at once.</summary>
    public class WWW
    {
        public WWW(string url)
        {
            if (string.IsNullOrEmpty(url)) { error = "URL is empty"; return; }
            // Only file urls are read here, and any other scheme ends in an error, while Unity's
            // WWW also fetches http and https.
            if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { error = "Unsupported URL: " + url; return; }
            string path = url.Substring("file://".Length);
            if (!File.Exists(path)) { error = "Cannot open file: " + path; return; }
            text = File.ReadAllText(path, Encoding.UTF8);
        }

        public string error { get; }
        public string text { get; } = "";
    }

    /// <summary>Kept in a file (FilePath), read on first use and rewritten after each change.</summary>
    public static class PlayerPrefs
    {
        static string path = Path.Combine(Path.GetTempPath(), "playerprefs.txt");
        static Dictionary<string, (char kind, string value)> prefs;

        // Stand-in hook for the host.
        public static string FilePath { get => path; set { path = value; prefs = null; } }

        static Dictionary<string, (char kind, string value)> Prefs => prefs ??= Load();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's', out var v) ? v : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }

        static void Save()
        {
            var sb = new StringBuilder();
            foreach (var p in Prefs) sb.Append(p.Value.kind).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(p.Value.value)).Append('\n');
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }

        static bool Get(string key, char kind, out string value)
        {
            value = null;
            if (!Prefs.TryGetValue(key, out var entry) || entry.kind != kind) return false;
            value = entry.value;
            return true;
        }

        static void Set(string key, char kind, string value)
        {
            Prefs[key] = (kind, value);
            Save();
        }

        static Dictionary<string, (char kind, string value)> Load()
        {
            var result = new Dictionary<string, (char kind, string value)>();
            if (!File.Exists(path)) return result;
            foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
            {
                var parts = line.Split('\t');
                if (parts.Length == 3 && parts[0].Length == 1) result[Unescape(parts[1])] = (parts[0][0], Unescape(parts[2]));
            }
            return result;
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    /// <summary>Writes to standard error, as Unity's console.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message == null ? "Null" : message.ToString());
        /// <summary>
        /// Prints exactly as Log does, with no error level or stack trace, unlike Unity's console.
        /// </summary>
        public static void LogError(object message) => Log(message);
    }
}
