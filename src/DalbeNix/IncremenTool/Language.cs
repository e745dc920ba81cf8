using System.Collections.Generic;

namespace DalbeNix.IncremenTool {
    /// <summary>
    /// Player-facing texts by key; a key with no text is shown as it is.
    /// </summary>
    public static class Language {
        private static readonly Dictionary<string, string> texts = new Dictionary<string, string> {
            { "MayoStatMaxLevel", "MAX" }
        };

        public static string Translate(string key) => texts.TryGetValue(key, out var text) ? text : key;
    }
}
