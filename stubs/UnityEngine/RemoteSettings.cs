// Stand-in for Unity's RemoteSettings: there is no remote server. Values are local, kept as text in
// PlayerPrefs under their key (set by the game or the host); ForceUpdate has nothing to fetch.
using System.Globalization;

namespace UnityEngine
{
    public static partial class RemoteSettings
    {
        public static bool HasKey(string key) => PlayerPrefs.HasKey(key);

        public static void SetBool(string key, bool value) => PlayerPrefs.SetString(key, value.ToString());
        public static void SetInt(string key, int value) => PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);

        // A stored text that does not parse as the asked type throws (FormatException).
        public static bool GetBool(string key, bool defaultValue) => HasKey(key) ? bool.Parse(PlayerPrefs.GetString(key, "")) : defaultValue;
        public static int GetInt(string key, int defaultValue) => HasKey(key) ? int.Parse(PlayerPrefs.GetString(key, ""), CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue) => HasKey(key) ? float.Parse(PlayerPrefs.GetString(key, ""), CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue) => PlayerPrefs.GetString(key, defaultValue);

        public static void ForceUpdate() { }
    }
}
