// Stand-in for Unity's PlayerPrefs: kept in memory and written (at the end of each frame and on
// Save) to PlayerPrefs.json under Application.persistentDataPath. EngineLoop.Reset wipes them.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> s_prefs;
        static bool s_dirty;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (s_prefs != null) return s_prefs;
                s_prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (KeyValuePair<string, JsonNode> kv in JsonNode.Parse(File.ReadAllText(FilePath)).AsObject())
                    {
                        string v = (string)kv.Value;
                        s_prefs[kv.Key] = v[0] == 'i' ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture)
                            : v[0] == 'f' ? float.Parse(v.Substring(2), CultureInfo.InvariantCulture) : (object)v.Substring(2);
                    }
                return s_prefs;
            }
        }

        static void Set(string key, object value) { Prefs[key] = value; s_dirty = true; }
        static T Get<T>(string key, T defaultValue) => Prefs.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => s_dirty |= Prefs.Remove(key);
        public static void DeleteAll() { Prefs.Clear(); s_dirty = true; }
        public static void Save() => Flush();

        internal static void Flush()
        {
            if (!s_dirty || s_prefs == null) return;
            s_dirty = false;
            var json = new JsonObject();
            foreach (KeyValuePair<string, object> kv in s_prefs)
                json[kv.Key] = (kv.Value is int ? "i:" : kv.Value is float ? "f:" : "s:") + string.Format(CultureInfo.InvariantCulture, "{0}", kv.Value);
            File.WriteAllText(FilePath, json.ToJsonString());
        }

        internal static void Unload() { s_prefs = null; s_dirty = false; }

        // Fresh prefs: forget them and delete the file (and the whole folder if it is the default one).
        internal static void Clear()
        {
            Unload();
            if (Application.s_persistentDataPath == Application.s_defaultPath && Directory.Exists(Application.s_defaultPath))
                Directory.Delete(Application.s_defaultPath, true);
            else if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }
}
