// Stand-in for Unity's runtime services (UnityEngine): Time advanced by the frame, Input from the host's
// held keys and axes, Debug into Engine.Log, PlayerPrefs kept in a file, Application, SystemInfo from this
// machine, Screen, Resources loaded from the game's Resources folder, and LayerMask names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Time
    {
        static float s_DeltaTime, s_UnscaledDeltaTime;
        static bool s_InFixedStep;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        /// <summary>The frame's scaled seconds; inside FixedUpdate, the fixed step.</summary>
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        /// <summary>
        /// Stays the frame's accumulated time even inside a fixed step, unlike Unity, which returns
        /// fixedTime when read from FixedUpdate.
        /// </summary>
        public static float time { get; private set; }
        public static float fixedTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float seconds)
        {
            frameCount++;
            s_UnscaledDeltaTime = seconds;
            s_DeltaTime = seconds * timeScale;
            time += s_DeltaTime;
        }

        internal static void BeginFixedStep()
        {
            fixedTime += fixedDeltaTime;
            s_InFixedStep = true;
        }

        internal static void EndFixedStep() { s_InFixedStep = false; }

        internal static void Reset()
        {
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            time = fixedTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            s_InFixedStep = false;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PressedPending = new HashSet<KeyCode>(), s_ReleasedPending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>(), s_Released = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) { return s_Pressed.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Released.Contains(key); }

        /// <summary>
        /// An axis that was never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down && s_Held.Add(key)) s_PressedPending.Add(key);
            else if (!down && s_Held.Remove(key)) s_ReleasedPending.Add(key);
        }

        internal static void BeginFrame()
        {
            s_Pressed.Clear(); s_Pressed.UnionWith(s_PressedPending); s_PressedPending.Clear();
            s_Released.Clear(); s_Released.UnionWith(s_ReleasedPending); s_ReleasedPending.Clear();
        }

        internal static void Reset()
        {
            s_Held.Clear(); s_PressedPending.Clear(); s_ReleasedPending.Clear();
            s_Pressed.Clear(); s_Released.Clear(); s_Axes.Clear();
        }
    }

    public static class Debug
    {
        static void Write(string line)
        {
            Engine.Log.Add(line);
        }

        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Write("Warning: " + message); }
        public static void LogError(object message) { Write("Error: " + message); Console.Error.WriteLine("Error: " + message); }

        public static void LogException(Exception exception)
        {
            Write("Exception: " + exception.GetType().Name + ": " + exception.Message);
            Console.Error.WriteLine(exception);
        }
    }

    /// <summary>Kept in a text file (Engine.PlayerPrefsPath), written on every change so it survives a restart.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_LoadedPath;

        static string FilePath { get { return Engine.PlayerPrefsPath; } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null || s_LoadedPath != FilePath)
                {
                    s_Values = new Dictionary<string, object>();
                    s_LoadedPath = FilePath;
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] p = line.Split('\t');
                            if (p.Length != 3) continue;
                            if (p[1] == "int") s_Values[p[0]] = int.Parse(p[2], CultureInfo.InvariantCulture);
                            else s_Values[p[0]] = float.Parse(p[2], CultureInfo.InvariantCulture);
                        }
                }
                return s_Values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Unity keeps changes in memory until PlayerPrefs.Save or quit, whereas this stub
            // rewrites the whole file on each change.
            Save();
        }

        static void Save()
        {
            var lines = new List<string>();
            foreach (var kv in Values)
                lines.Add(kv.Key + "\t" + (kv.Value is int ? "int" : "float") + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(FilePath, lines);
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, WP8Player = 20
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>This machine's platform, as a desktop player.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always "Main", whatever is loaded, unlike Unity, which gives the name of the loaded
        /// level.
        /// </summary>
        public static string loadedLevelName { get { return "Main"; } }

        /// <summary>The game's data folder: where the program runs from.</summary>
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

        public static NetworkReachability internetReachability { get { return Engine.InternetReachability; } }

        /// <summary>
        /// Only writes a log line, unlike Unity, which opens the link in the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        /// <summary>
        /// Only writes a log line; unlike Unity, the program keeps running.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); }

        public static void CaptureScreenshot(string filename, int superSize = 0)
        {
            // Only writes a log line; unlike Unity, no image file is written.
            Debug.Log("Application.CaptureScreenshot: " + filename + " x" + superSize);
        }
    }

    /// <summary>This machine's values where it has them; "None" for the graphics device it hasn't.</summary>
    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static string graphicsDeviceVendor { get { return "None"; } }
        public static string graphicsDeviceVersion { get { return "None"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsPixelFillrate { get { return 0; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static int maxTextureSize { get { return 0; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }

        public static string processorType
        {
            get
            {
                const string cpuInfo = "/proc/cpuinfo";
                if (File.Exists(cpuInfo))
                    foreach (string line in File.ReadLines(cpuInfo))
                        if (line.StartsWith("model name"))
                            return line.Substring(line.IndexOf(':') + 1).Trim();
                return RuntimeInformation.ProcessArchitecture.ToString();
            }
        }

        /// <summary>In megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout = SleepTimeout.SystemSetting;

        /// <summary>
        /// The fullscreen argument is ignored in this stub, whereas Unity also switches full screen
        /// mode with it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Resources
    {
        /// <summary>The asset of that name in the Resources folder shipped beside the game, else null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(dir)) return null;
            // Only files at the folder's top level are compared by name without extension, so a
            // path with subfolders never matches, unlike Unity.
            foreach (string file in Directory.GetFiles(dir))
                if (Path.GetFileNameWithoutExtension(file) == path)
                {
                    // The asset is a new empty instance of T made by its constructor, carrying
                    // none of the file's content, unlike Unity, which loads the asset's data.
                    var asset = (T)Activator.CreateInstance(typeof(T), true);
                    asset.name = path;
                    return asset;
                }
            return null;
        }
    }

    public struct LayerMask
    {
        internal static readonly string[] s_Names = NewNames();

        static string[] NewNames()
        {
            var names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }
    }
}
