// Stand-in for UnityEngine.PlayerPrefs: the saved settings, kept in memory and written to
// <Folder>/PlayerPrefs.json on Save(); read back from there at first use. Each value keeps its
// type: asking for a key stored under another type gives the default, as in the engine.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
        private static string folder = System.AppContext.BaseDirectory;
        private static Store store;

        /// <summary>Not a Unity API: the folder of the saved file (beside the program unless set); setting it drops what was not saved and reads from there at next use.</summary>
        public static string Folder
        {
            get => folder;
            set
            {
                folder = value;
                store = null;
            }
        }

        private static string FilePath => Path.Combine(folder, "PlayerPrefs.json");

        private static Store Values
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue) => Values.Ints.TryGetValue(key, out int value) ? value : defaultValue;
        public static float GetFloat(string key, float defaultValue) => Values.Floats.TryGetValue(key, out float value) ? value : defaultValue;
        public static string GetString(string key, string defaultValue) => Values.Strings.TryGetValue(key, out string value) ? value : defaultValue;
        public static string GetString(string key) => GetString(key, "");

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            Values.Ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            DeleteKey(key);
            Values.Floats[key] = value;
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            Values.Strings[key] = value;
        }

        public static bool HasKey(string key) => Values.Ints.ContainsKey(key) || Values.Floats.ContainsKey(key) || Values.Strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Values.Ints.Remove(key);
            Values.Floats.Remove(key);
            Values.Strings.Remove(key);
        }

        public static void DeleteAll() => store = new Store();

        public static void Save()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, options));
        }
    }
}
