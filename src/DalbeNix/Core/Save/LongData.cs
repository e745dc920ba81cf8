using UnityEngine;

namespace DalbeNix.Core.Save
{
    /// <summary>
    /// Values kept between sessions, by key.
    /// </summary>
    public static class LongData
    {
        public static int Get(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);

        public static void Set(string key, int value) => PlayerPrefs.SetInt(key, value);
    }
}
