// Stand-in for UnityEngine.PlayerPrefs: one JSON file (playerprefs.json) in Application.persistentDataPath, written on every change and on Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's PlayerPrefs, this offers no GetFloat, SetFloat, HasKey or DeleteKey; float
    /// entries in the file are loaded and written back, but they cannot be read or set.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        // Reloads when the data folder changes (tests point GAME_DATA_DIR at a fresh folder).
        static Dictionary<string, object> Data()
        {
            string path = FilePath;
            if (path == loadedFrom) return values;
            loadedFrom = path;
            values = new Dictionary<string, object>();
            if (!File.Exists(path)) return values;
            try
            {
                var root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
                foreach (var section in new[] { "int", "float", "string" })
                    if (root?[section] is JsonObject o)
                        foreach (var kv in o)
                            values[kv.Key] = section == "int" ? kv.Value.GetValue<int>() : section == "float" ? kv.Value.GetValue<float>() : (object)kv.Value.GetValue<string>();
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message); }
            return values;
        }

        static void Write()
        {
            var root = new JsonObject { ["int"] = new JsonObject(), ["float"] = new JsonObject(), ["string"] = new JsonObject() };
            foreach (var kv in values)
            {
                string section = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                root[section][kv.Key] = kv.Value is int i ? JsonValue.Create(i) : kv.Value is float f ? JsonValue.Create(f) : JsonValue.Create((string)kv.Value);
            }
            File.WriteAllText(loadedFrom, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate) return Data().TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        static void Set(string key, object value)
        {
            lock (gate) { Data()[key] = value; Write(); }
        }

        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void DeleteAll() { lock (gate) { Data().Clear(); Write(); } }
        /// <summary>
        /// Unity's Save writes out changes held in memory; here each set has already written the
        /// file, so this only reloads if the data folder changed, then rewrites the file.
        /// </summary>
        public static void Save() { lock (gate) { Data(); Write(); } }
    }
}
