// Stand-in for Unity's engine (UnityEngine): Application, Debug, PlayerPrefs kept in a file, Resources read from the Resources/ folder beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
        German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static string productName = "Swarm";
        public static string identifier = "com.example.swarm";
        public static event Action quitting;

        /// <summary>The machine's language, unless the GAME_LANGUAGE setting names a SystemLanguage.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string set = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
                if (!string.IsNullOrEmpty(set) && Enum.TryParse(set, true, out SystemLanguage named)) return named;
                CultureInfo c = CultureInfo.CurrentUICulture;
                if (c.Name.StartsWith("zh")) return c.Name.Contains("Hant") || c.Name.EndsWith("TW") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                while (c.Parent != null && c.Parent != c && c.Parent != CultureInfo.InvariantCulture) c = c.Parent;
                return Enum.TryParse(c.EnglishName, out SystemLanguage lang) ? lang : c == CultureInfo.InvariantCulture ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }

        /// <summary>Where saves live: GAME_DATA_PATH, else a folder of the user's.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            Engine.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            quitting?.Invoke();
        }

        /// <summary>
        /// Only prints the address, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[Browser] opened " + url); }

        static readonly List<string> s_Screenshots = new List<string>();

        /// <summary>There is no renderer: the screenshot is a blank PNG at the screen's size, written once the frame is rendered.</summary>
        public static void CaptureScreenshot(string filename) { s_Screenshots.Add(filename); }

        internal static void EndFrame()
        {
            foreach (string filename in s_Screenshots)
            {
                string path = Path.Combine(persistentDataPath, filename);
                File.WriteAllBytes(path, Png.Encode(Screen.width, Screen.height, new byte[Screen.width * Screen.height * 4]));
                Console.WriteLine("[Screenshot] wrote " + path + " (" + Screen.width + "x" + Screen.height + ")");
            }
            s_Screenshots.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, JsonElement> Values { get { if (s_Values == null) Load(); return s_Values; } }

        /// <summary>Reads the saved file again, as a new start of the program does.</summary>
        public static void Load()
        {
            s_Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
        }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetFloat(string key, float value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        /// <summary>
        /// Re-encodes the text as UTF-8, so a binary file does not come back byte for byte, unlike
        /// Unity's TextAsset.bytes.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object
        {
            string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
                ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : LoadFile(file, typeof(T)) as T;
        }

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            string dir = Path.Combine(Root, folder);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).Select(f => LoadFile(f, typeof(T)) as T).Where(a => a != null).ToArray();
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which frees the asset.
        /// </summary>
        public static void UnloadAsset(Object asset) { }

        static Object LoadFile(string file, Type type)
        {
            string text = File.ReadAllText(file);
            Object asset;
            // Only these two kinds load here; a .json file asked for as a TextAsset, or a texture
            // or prefab, gives null, while Unity loads those.
            if (Path.GetExtension(file) == ".json" && typeof(ScriptableObject).IsAssignableFrom(type)) asset = (Object)JsonUtility.FromJson(text, type);
            else if (Path.GetExtension(file) != ".json" && type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(text);
            else return null;
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }
    }
}
