// Stand-in for the Unity engine's platform services that the scripts use: Screen, Input (touches as
// the host sets them for a frame; a touch also moves the mouse, as the engine simulates it),
// PlayerPrefs (kept in a file), Resources (text and PNG sprites from the Resources folder beside
// the build, and the prefabs the host registers), JsonUtility, Application, Debug and SortingLayer.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Until SetResolution is called, width and height read 0, whereas Unity reports the real
        /// window size.
        /// </summary>
        public static int width { get; private set; }
        public static int height { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>
    /// Only two phases exist here; Unity also has Moved, Stationary and Canceled.
    /// </summary>
    public enum TouchPhase { Began, Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];

        public static Touch[] touches { get { return current; } }
        public static Vector3 mousePosition { get; private set; }

        public static Touch GetTouch(int index) { return current[index]; }
        /// <summary>
        /// Only button 0 can report, and only from the first touch that the host set; Unity reads
        /// the real mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && current.Length > 0 && current[0].phase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && current.Length > 0 && current[0].phase == TouchPhase.Ended; }

        internal static void set(TouchPhase phase, Vector2 position)
        {
            current = new[] { new Touch { phase = phase, position = position } };
            mousePosition = position;
        }

        internal static void clear() { current = new Touch[0]; }
    }

    /// <summary>
    /// Kept in a JSON file under the user's home, or where PLAYERPREFS_PATH points; every change
    /// is written at once, so the next start remembers it.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string path
        {
            get
            {
                return Environment.GetEnvironmentVariable("PLAYERPREFS_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".playerprefs.json");
            }
        }

        static Dictionary<string, string> all
        {
            get
            {
                if (values == null)
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                return values;
            }
        }

        internal static void reload() { values = null; }

        static string get(string key, char type)
        {
            return all.TryGetValue(key, out var value) && value[0] == type ? value.Substring(2) : null;
        }

        static void set(string key, char type, string value)
        {
            all[key] = type + ":" + value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            var value = get(key, 'i');
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            var value = get(key, 'f');
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "") { return get(key, 's') ?? defaultValue; }
        public static void SetInt(string key, int value) { set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { set(key, 's', value); }
        public static bool HasKey(string key) { return all.ContainsKey(key); }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(all));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        static string root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(GameObject))
                return Host.prefabs.TryGetValue(path, out var prefab) ? prefab : null;
            if (systemTypeInstance == typeof(TextAsset))
            {
                foreach (var extension in new[] { ".txt", ".json" })
                    if (File.Exists(Path.Combine(root, path + extension)))
                        return new TextAsset(File.ReadAllText(Path.Combine(root, path + extension)));
                return null;
            }
            var png = Path.Combine(root, path + ".png");
            if (systemTypeInstance != typeof(Sprite) || !File.Exists(png)) return null;
            // The PNG header's IHDR chunk holds the width and height; 100 pixels make a unit.
            var header = File.ReadAllBytes(png).AsSpan();
            return new Sprite(Path.GetFileName(path), BinaryPrimitives.ReadInt32BigEndian(header.Slice(16)) / 100f, BinaryPrimitives.ReadInt32BigEndian(header.Slice(20)) / 100f);
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also fills public settable properties and skips private fields, whereas
        /// Unity's JsonUtility fills only serializable fields.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true }); }
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

    public enum SystemLanguage { English, Russian, Unknown }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// A fixed value, unlike Unity, which reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>From the LANG environment variable: ru and en are known, anything else is Unknown.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("ru") ? SystemLanguage.Russian : lang.StartsWith("en") ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    /// <summary>One sorting layer, whose value is its id.</summary>
    public static class SortingLayer
    {
        public static int GetLayerValueFromID(int id) { return id; }
    }
}
