// Stand-in for UnityEngine Application, RuntimePlatform, NetworkReachability, Input, KeyCode, Debug, Screen, SystemInfo, PlayerPrefs and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>GAME_DATA_PATH, else ./data (created on first use).</summary>
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                string path = Path.GetFullPath(string.IsNullOrEmpty(env) ? "data" : env);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>GAME_PLATFORM (IPhonePlayer or Android), default Android.</summary>
        public static RuntimePlatform platform =>
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.Android;

        /// <summary>
        /// These are fixed values, so this stub always reports a mobile player; Unity reports
        /// whether the code actually runs in the editor and on a mobile device.
        /// </summary>
        public static bool isEditor => false;

        public static bool isMobilePlatform => true;

        public static string identifier => "com.example.partydash";

        public static string installerName => platform == RuntimePlatform.Android ? "com.android.vending" : null;

        public static string version => "1.0";

        internal static string Proxy
        {
            get
            {
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                return string.IsNullOrEmpty(proxy) ? Environment.GetEnvironmentVariable("HTTP_PROXY") : proxy;
            }
        }

        /// <summary>
        /// The result depends only on whether a proxy variable is set, not on any network, while
        /// Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability =>
            string.IsNullOrEmpty(Proxy) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// The address is recorded and logged but not opened, whereas Unity opens it in the system
        /// browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Engine.OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>
        /// This only logs and the program keeps running; Unity closes the player outside the
        /// editor.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        LeftArrow = 276,
        RightArrow = 275,
        UpArrow = 273,
        DownArrow = 274
    }

    public class Input
    {
        /// <summary>
        /// An axis the host has not set reads 0 here, while Unity throws for an axis name not set
        /// up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => Engine.s_Axes.TryGetValue(axisName, out float v) ? v : 0f;

        /// <summary>True during the one frame after Engine.PressKey(key).</summary>
        public static bool GetKeyDown(KeyCode key) => Engine.s_KeysDown.Contains(key);
    }

    public class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);

        /// <summary>
        /// The context object is dropped, while Unity uses it to select that object in the editor
        /// when the message is clicked.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarning(object message) => Console.Out.WriteLine("WARNING: " + message);

        public static void LogWarning(object message, Object context) => LogWarning(message);

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogError(object message) => Console.Out.WriteLine("ERROR: " + message);

        public static void LogError(object message, Object context) => LogError(message);

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception) => Engine.LogException(exception);
    }

    public class Screen
    {
        /// <summary>
        /// The portrait size and the texture limit are fixed, while Unity reports the actual
        /// display and device.
        /// </summary>
        public static int width => 1080;

        public static int height => 1920;
    }

    public class SystemInfo
    {
        public static int maxTextureSize => 4096;
    }

    /// <summary>A dictionary kept in PlayerPrefs.json under Application.persistentDataPath, loaded on first use, written by Save().</summary>
    public class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> s_Values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, JsonElement>();
                    if (File.Exists(FilePath))
                    {
                        try
                        {
                            s_Values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath));
                        }
                        catch (Exception e)
                        {
                            Debug.LogWarning("PlayerPrefs: unreadable " + FilePath + ": " + e.Message);
                        }
                    }
                }
                return s_Values;
            }
        }

        internal static void Reload() => s_Values = null;

        public static void SetInt(string key, int value) => Values[key] = JsonSerializer.SerializeToElement(value);

        public static void SetFloat(string key, float value) => Values[key] = JsonSerializer.SerializeToElement(value);

        public static void SetString(string key, string value) => Values[key] = JsonSerializer.SerializeToElement(value ?? "");

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void DeleteAll() => Values.Clear();

        /// <summary>
        /// Nothing reaches the file except through this call, while Unity also writes preferences
        /// when the application quits.
        /// </summary>
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    /// <summary>FromJson fills public and [SerializeField] fields by exact name; missing nested objects and arrays come out empty, not null.</summary>
    public static class JsonUtility
    {
        private static readonly JsonDocumentOptions s_Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            using (JsonDocument doc = JsonDocument.Parse(json, s_Options))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                return Read(doc.RootElement, type, 0);
            }
        }

        private static object Read(JsonElement e, Type t, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                return null;
            }
            if (e.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : IsComposite(t) ? Fill(Object.NewInstance(t), depth) : null;
            }
            if (t == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (t == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.True;
            }
            if (t.IsEnum)
            {
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (t.IsArray || IsList(t))
            {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        items.Add(Read(item, element, depth + 1));
                    }
                }
                IList result = t.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    if (t.IsArray)
                    {
                        result[i] = items[i];
                    }
                    else
                    {
                        result.Add(items[i]);
                    }
                }
                return result;
            }
            object obj = Object.NewInstance(t);
            if (e.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    FieldInfo f = FindField(t, p.Name);
                    if (f != null)
                    {
                        f.SetValue(obj, Read(p.Value, f.FieldType, depth + 1));
                    }
                }
            }
            return Fill(obj, depth);
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        private static bool IsComposite(Type t) => !t.IsPrimitive && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && (t.IsArray || IsList(t) || t.IsDefined(typeof(SerializableAttribute), false));

        private static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
                    {
                        yield return f;
                    }
                }
            }
        }

        private static FieldInfo FindField(Type t, string name)
        {
            foreach (FieldInfo f in Fields(t))
            {
                if (f.Name == name)
                {
                    return f;
                }
            }
            return null;
        }

        // Unity's serializer never leaves serializable objects or arrays null.
        private static object Fill(object obj, int depth)
        {
            if (depth > 7)
            {
                return obj;
            }
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (f.GetValue(obj) == null && IsComposite(f.FieldType))
                {
                    Type ft = f.FieldType;
                    f.SetValue(obj, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Fill(Object.NewInstance(ft), depth + 1));
                }
            }
            return obj;
        }
    }
}
