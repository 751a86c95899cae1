// Stand-in for the UnityEngine services: Application, Debug, Time, Random, PlayerPrefs, Resources,
// QualitySettings, WWW and the yield instructions. Settings come from environment variables:
// GAME_DATA_DIR (PlayerPrefs and the stores of the other stand-ins) and GAME_SEED (random seed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Application
    {
        private static LogCallback logCallback;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>The folder that holds PlayerPrefs and the stand-ins' stores (GAME_DATA_DIR).</summary>
        public static string dataFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string loadedLevelName { get; internal set; }

        public static int loadedLevel { get; internal set; }

        public static NetworkReachability internetReachability
        {
            // Always reports a local-network connection, whereas Unity reports the device's actual
            // reachability, including NotReachable.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void LoadLevel(string name)
        {
            PlayerLoop.RequestLoad(name);
        }

        public static void OpenURL(string url)
        {
            // Only prints the address through Screen.Print, whereas Unity opens it in the system
            // browser.
            Screen.Print("Open URL: " + url);
        }

        public static SystemLanguage systemLanguage
        {
            // Always English here, whereas Unity reports the operating system's language.
            get { return SystemLanguage.English; }
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            logCallback = handler;
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            Console.Error.WriteLine(type + ": " + condition);
            LogCallback handler = logCallback;
            if (handler == null)
                return;
            try
            {
                handler(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception in the log callback: " + e);
            }
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            PlayerLoop.quitRequested = true;
        }

        public static int targetFrameRate { get; set; }

        public static bool runInBackground { get; set; }

        public static RuntimePlatform platform
        {
            // Fixed to LinuxPlayer whatever machine this runs on.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        /// <summary>The licence check: this build is not a genuine one, so it answers false.</summary>
        public static bool genuine
        {
            get { return false; }
        }

        internal static void Reset()
        {
            logCallback = null;
            loadedLevelName = null;
            loadedLevel = -1;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            // Always true, unlike Unity, where it is true only in the editor and in development
            // builds.
            get { return true; }
        }

        public static void Log(object message)
        {
            Application.Log(message + "", "", LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Log(message + "", "", LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Log(message + "", "", LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            while (exception is System.Reflection.TargetInvocationException && exception.InnerException != null)
                exception = exception.InnerException;
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
    }

    public sealed class Time
    {
        /// <summary>
        /// These times move only when Advance is called, by the step it is given, and not with the
        /// wall clock; in Unity realtimeSinceStartup reads real elapsed time.
        /// </summary>
        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        public static float unscaledTime
        {
            get { return realtimeSinceStartup; }
        }

        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float step)
        {
            deltaTime = step * timeScale;
            time += deltaTime;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
        }
    }

    public sealed class Random
    {
        private static System.Random generator = Create();

        private static System.Random Create()
        {
            string seed = Environment.GetEnvironmentVariable("GAME_SEED");
            // A GAME_SEED that parses as an int makes every run draw the same sequence; without
            // one, each run draws a different sequence.
            return int.TryParse(seed, out int value) ? new System.Random(value) : new System.Random();
        }

        internal static void Reset()
        {
            generator = Create();
        }

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }

        /// <summary>An int in [min, max); min when they are equal.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }

        public static float value
        {
            get { return (float)generator.NextDouble(); }
        }
    }

    /// <summary>
    /// A store of strings by key in a file of the data folder, one key, tab, value a line; read again
    /// when the data folder changes.
    /// </summary>
    internal class KeyValueFile
    {
        private readonly string fileName;
        private Dictionary<string, string> values;
        private string loadedFrom;

        internal KeyValueFile(string fileName)
        {
            this.fileName = fileName;
        }

        private string FilePath
        {
            get { return Path.Combine(Application.dataFolder, fileName); }
        }

        public Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = new Dictionary<string, string>();
                    loadedFrom = path;
                    if (File.Exists(path))
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                                values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                }
                return values;
            }
        }

        public void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                    b.Append(s[i]);
            }
            return b.ToString();
        }
    }

    /// <summary>Player settings kept in a file of the data folder, written on every change.</summary>
    public sealed class PlayerPrefs
    {
        private static readonly KeyValueFile store = new KeyValueFile("playerprefs.txt");

        private static Dictionary<string, string> Values
        {
            get { return store.Values; }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
                Save();
        }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            // Every set or delete rewrites the whole file at once, while Unity keeps changes in
            // memory until Save is called or the player quits.
            Save();
        }

        public static void Save()
        {
            store.Save();
        }
    }

    /// <summary>Loads from the Resources folder beside the program: text files as TextAsset, images as blank textures.</summary>
    public sealed class Resources
    {
        private static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".xml", ".bytes" };

        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.GetDirectoryName(Path.Combine(folder, path));
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
                return null;
            foreach (string file in Directory.GetFiles(dir, name + ".*").OrderBy(f => f))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (textExtensions.Contains(ext) && typeof(T).IsAssignableFrom(typeof(TextAsset)))
                    return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = name };
                if (!textExtensions.Contains(ext) && typeof(T).IsAssignableFrom(typeof(Texture2D)))
                    return (T)(Object)new Texture2D { name = name };
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Returns an empty operation and frees nothing, unlike Unity, which unloads assets
            // that are no longer referenced.
            return new AsyncOperation();
        }
    }

    /// <summary>
    /// Has none of Unity's members, such as isDone or progress.
    /// </summary>
    public class AsyncOperation
    {
    }

    /// <summary>The quality level, kept by the player across starts as the engine does.</summary>
    public sealed class QualitySettings
    {
        private const string Key = "UnityGraphicsQuality";

        public static int GetQualityLevel()
        {
            return PlayerPrefs.GetInt(Key, 3);
        }

        public static void SetQualityLevel(int index)
        {
            PlayerPrefs.SetInt(Key, index);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            // applyExpensiveChanges is ignored; the level is only stored.
            PlayerPrefs.SetInt(Key, index);
        }
    }

    public sealed class TextAsset : Object
    {
        private readonly string content;

        public TextAsset(string text)
        {
            content = text;
        }

        public string text
        {
            get { return content; }
        }
    }

    public class Texture : Object
    {
    }

    /// <summary>A blank texture: the art is not here.</summary>
    public sealed class Texture2D : Texture
    {
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class Font : Object
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    /// <summary>A web request through HttpClient, or a file:// read; a coroutine yielding it resumes when it is done.</summary>
    public sealed class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        private readonly Task<string> request;

        public WWW(string url)
        {
            Uri address = new Uri(url);
            request = address.IsFile ? Task.FromResult(File.ReadAllText(address.LocalPath)) : client.GetStringAsync(address);
        }

        public bool isDone
        {
            get { return request.IsCompleted; }
        }

        public string text
        {
            get { return request.IsCompletedSuccessfully ? request.Result : ""; }
        }

        public string error
        {
            get { return request.IsFaulted ? request.Exception.InnerException.Message : null; }
        }
    }
}
