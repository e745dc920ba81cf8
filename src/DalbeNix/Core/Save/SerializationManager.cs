using System;
using System.IO;
using UnityEngine;

namespace DalbeNix.Core.Save {
    /// <summary>
    /// Writes a data asset to a file as its type name on the first line and its JSON after it,
    /// and reads it back into a new instance of that type.
    /// </summary>
    public static class SerializationManager {
        public enum ExistingFileResolveMode {
            Replace
        }

        public static void Save(string path, object saveData) {
            File.WriteAllText(path, saveData.GetType().AssemblyQualifiedName + "\n" + JsonUtility.ToJson(saveData));
        }

        public static object Load(string path) {
            string[] parts = File.ReadAllText(path).Split('\n', 2);
            ScriptableObject data = ScriptableObject.CreateInstance(Type.GetType(parts[0]));
            JsonUtility.FromJsonOverwrite(parts[1], data);
            return data;
        }
    }
}
