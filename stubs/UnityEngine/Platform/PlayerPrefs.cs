// Stand-in for Unity's PlayerPrefs (headless: kept in Engine.DataFolder/playerprefs.json, written on each change).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string storeFolder;

        static string FilePath => Path.Combine(Engine.DataFolder, "playerprefs.json");

        // Loaded lazily, and again when the host points Engine.DataFolder elsewhere.
        static Store Prefs
        {
            get
            {
                if (store != null && storeFolder == Engine.DataFolder) return store;
                storeFolder = Engine.DataFolder;
                store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                return store;
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(storeFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static int GetInt(string key, int defaultValue = 0) => Prefs.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Prefs.ints.ContainsKey(key) || Prefs.strings.ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            Prefs.strings.Remove(key);
            Prefs.ints[key] = value;
            // Written to disk on every change in this stub, while Unity keeps changes in memory
            // until PlayerPrefs.Save or the application quits.
            Write();
        }

        public static void SetString(string key, string value)
        {
            Prefs.ints.Remove(key);
            Prefs.strings[key] = value;
            Write();
        }

        public static void DeleteKey(string key)
        {
            Prefs.ints.Remove(key);
            Prefs.strings.Remove(key);
            Write();
        }

        public static void DeleteAll()
        {
            Prefs.ints.Clear();
            Prefs.strings.Clear();
            Write();
        }
    }
}
