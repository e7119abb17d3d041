// Stand-in for UnityEngine's runtime services: Time, Input (fed by the host's typed commands), Screen,
// Application, SystemInfo, Debug, Resources (read from the Resources folder beside the build) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1;

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }

        internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1; }
    }

    /// <summary>
    /// Holds only eight of Unity's key codes, each with the same number Unity gives it.
    /// </summary>
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127, Menu = 319 }

    public static class Input
    {
        private static readonly Queue<KeyCode> queued = new Queue<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        /// The host's key command: the key goes down in the next frame and up in the one after.
        public static void PressKey(KeyCode key) => queued.Enqueue(key);

        internal static void BeginFrame()
        {
            up.Clear();
            up.UnionWith(down);
            down.Clear();
            while (queued.Count > 0) down.Add(queued.Dequeue());
        }

        internal static void Reset() { queued.Clear(); down.Clear(); up.Clear(); mousePosition = Vector3.zero; }

        /// <summary>
        /// Only GetKeyUp is offered; Unity's Input also has GetKey and GetKeyDown, which this stub
        /// lacks.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen;
        /// <summary>
        /// A fixed 1920 x 1080, where Unity reports the monitor's current mode; resolutions always
        /// lists just 1280 x 720 and this one.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };
        public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720 }, currentResolution };

        /// Also the host's window resize.
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static bool runInBackground;
        public static bool isEditor => false;

        /// The data folder: JIGSAW_DATA, or a folder under the user's home.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("JIGSAW_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".jigsaw-puzzle");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// JIGSAW_NETWORK=none stands for a machine without internet.
        public static NetworkReachability internetReachability =>
            Environment.GetEnvironmentVariable("JIGSAW_NETWORK") == "none" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;

        /// JIGSAW_LANGUAGE names the system language (English when unset).
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Environment.GetEnvironmentVariable("JIGSAW_LANGUAGE"), out SystemLanguage l) ? l : SystemLanguage.English;

        /// <summary>
        /// Only logs the URL, where Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineLoop.quitRequested = true;
        }

        /// <summary>
        /// The stack trace passed to listeners is always empty, where Unity fills it in.
        /// </summary>
        internal static void Log(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);
    }

    public static class SystemInfo
    {
        /// <summary>
        /// deviceModel and maxTextureSize are fixed values here, unlike Unity, which reads them
        /// from the hardware.
        /// </summary>
        public static string deviceModel => "PC";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int maxTextureSize => 8192;
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message?.ToString(), LogType.Log);
        public static void LogError(object message) => Application.Log(message?.ToString(), LogType.Error);
        public static void LogException(Exception e) => Application.Log(e.ToString(), LogType.Exception);
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
    }

    public static class Resources
    {
        /// Unity's Resources folder, copied beside the build output.
        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            string file = Find(path, type == typeof(Texture2D) ? new[] { ".png", ".jpg" } : new[] { ".txt", ".bytes", ".png", ".jpg", "" });
            if (file == null) return null;
            byte[] data = File.ReadAllBytes(file);
            if (type == typeof(Texture2D) || (type == typeof(Texture) && !file.EndsWith(".txt")))
            {
                var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(path) };
                tex.LoadImage(data);
                return tex;
            }
            return new TextAsset(data) { name = Path.GetFileName(path) };
        }

        private static string Find(string path, string[] endings)
        {
            foreach (string e in endings)
            {
                string f = Path.Combine(Folder, path + e);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        /// <summary>
        /// Frees nothing and returns an operation that is already done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true };
    }
}
