// Stand-in for the engine's runtime services: Time, Input, Screen, Application, PlayerPrefs (kept in
// a file under persistentDataPath), Debug (printed to the console), JsonUtility (handed on to
// System.Text.Json), WWW (local files only) and Handheld (vibration is logged).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public const float frameTime = 1f / 60f;
        static float scaledDelta;
        internal static bool inFixedStep;

        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : scaledDelta; }
        }

        internal static void BeginFrame()
        {
            // Each frame lasts exactly 1/60 s times timeScale in this stub (timeScale 0.5 gives
            // about 0.00833 s), where Unity measures the real time elapsed.
            scaledDelta = frameTime * timeScale;
            time += scaledDelta;
        }

        internal static void Reset()
        {
            time = 0;
            timeScale = 1;
            scaledDelta = 0;
        }
    }

    public static class Input
    {
        static bool pendingDown, pendingUp, down, up;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 ever reports a press in this stub; Unity reports the other mouse
            // buttons too.
            return button == 0 && down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        internal static void Press(Vector3 position)
        {
            mousePosition = position;
            pendingDown = true;
        }

        internal static void Release()
        {
            pendingUp = true;
        }

        internal static void BeginFrame()
        {
            down = pendingDown;
            up = pendingUp;
            pendingDown = pendingUp = false;
        }

        internal static void Reset()
        {
            pendingDown = pendingUp = down = up = false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here, where Unity gives the real screen or window size.
        /// </summary>
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        IPhonePlayer,
        Android,
        LinuxPlayer
    }

    public enum SystemLanguage
    {
        Chinese,
        Dutch,
        English,
        French,
        German,
        Italian,
        Japanese,
        Portuguese,
        Russian,
        Spanish,
        ChineseSimplified,
        ChineseTraditional,
        Unknown
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>A desktop player.</summary>
        public static RuntimePlatform platform
        {
            // Always LinuxPlayer in this stub, whatever machine runs it, where Unity reports the
            // platform actually running.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>From the process's culture, e.g. LANG=es_ES.UTF-8 gives Spanish.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "zh": return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "nl": return SystemLanguage.Dutch;
                    case "en": return SystemLanguage.English;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    case "ja": return SystemLanguage.Japanese;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>The folder StreamingAssets beside the program.</summary>
        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "racing-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
            Application.Report(message?.ToString(), "", LogType.Log);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
            Application.Report(message?.ToString(), "", LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
            Application.Report(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }
    }

    /// <summary>Saved ints and strings, kept between runs in a file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string filePath;

        static string FilePath
        {
            get { return filePath ??= Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Rewrites the whole file on every set in this stub, where Unity keeps changes in
            // memory until PlayerPrefs.Save or the application quits.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void DeleteAll()
        {
            values = new Dictionary<string, JsonElement>();
            File.WriteAllText(FilePath, "{}");
        }

        /// <summary>The saved keys and values as text, for the example's "prefs" command.</summary>
        public static IEnumerable<string> Describe()
        {
            return Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + " = " + p.Value);
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
        }
    }

    /// <summary>Reads a local file at once; no network. A failed read leaves no bytes and tells why in error.</summary>
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            try
            {
                bytes = File.ReadAllBytes(url);
            }
            catch (IOException e)
            {
                bytes = new byte[0];
                error = e.Message;
            }
        }

        public bool isDone
        {
            // Always true here because the read ends in the constructor, where Unity's WWW is done
            // only once the download completes.
            get { return true; }
        }

        public byte[] bytes { get; }

        public string error { get; }

        public void Dispose()
        {
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Debug.Log("Vibrate");
        }
    }
}
