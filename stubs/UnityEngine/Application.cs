// Stand-ins for Unity's Application, PlayerPrefs, Screen, Input, Time, Debug, Resources, WWW, GUILayout and Random
// (UnityEngine). The host sets the paths, the screen and the input; Time comes from the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = string.Empty;
        public static string streamingAssetsPath { get; set; } = string.Empty;
        /// <summary>The desktop player's.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>Stands in for the device's browser: logs the address.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static void DeleteAll() { prefs.Clear(); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }

    public static class Input
    {
        static readonly bool[] buttons = new bool[3];
        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButton(int button) { return buttons[button]; }
        /// <summary>Host side: a mouse button goes down or up.</summary>
        public static void SetMouseButton(int button, bool down) { buttons[button] = down; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return time; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class Resources
    {
        /// <summary>Host side: the Resources folder (by default Resources next to the program).</summary>
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The file at folder/path.* as an object named after it; null where none.</summary>
        public static Object Load(string path)
        {
            string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir) || Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Length == 0) return null;
            return new GameObject(Path.GetFileName(path), true);
        }
    }

    /// <summary>Loads an address: file:// reads the file, http:// gets it (the frame waits for the answer).</summary>
    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://"))
                {
                    string path = url.Substring("file://".Length);
                    if (File.Exists(path)) bytes = File.ReadAllBytes(path);
                    else error = "Couldn't open file " + path;
                }
                else if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    using (HttpResponseMessage answer = client.GetAsync(url).GetAwaiter().GetResult())
                    {
                        if (answer.IsSuccessStatusCode) bytes = answer.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        else error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
                    }
                }
                else error = "Unsupported URL";
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            if (error != null) bytes = new byte[0];
            isDone = true;
        }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public string error { get; private set; }
        /// <summary>The load is read whole when made: nothing is left to release.</summary>
        public void Dispose() { }
    }

    public static class GUILayout
    {
        /// <summary>Host side: this frame's labels.</summary>
        public static readonly List<string> labels = new List<string>();
        public static void Label(string text) { labels.Add(text); }
    }

    public static class Random { }
}
