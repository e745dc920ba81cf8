/*
 * Stores and restores SaveData<T> objects through SerializationManager and treats a missing file
 * as no save. LoadTo copies a loaded save into an existing instance. DeleteSaveFile removes the
 * file and logs errors instead of throwing them.
 */
#pragma warning disable CS0649
using System.IO;
using UnityEngine;

namespace DalbeNix.Core.Save {
    public static class SaveManager<T>
        where T: SaveData<T> {
        public static void Save(SaveData<T> data, string filePath, SerializationManager.ExistingFileResolveMode fileResolveMode = SerializationManager.ExistingFileResolveMode.Replace) {
            SerializationManager.Save(filePath, data);
        }

        /// <summary>
        /// Returns null when no file exists at the path.
        /// </summary>
        public static SaveData<T> Load(string filePath) {
            if (File.Exists(filePath)) {
                return (SaveData<T>) SerializationManager.Load(filePath);
            }

            return null;
        }

        public static bool LoadTo(SaveData<T> data, string filePath) {
            // This is checked before loading. True means nothing was read, and data keeps its
            // current values.
            bool wasCreated = !File.Exists(filePath);

            SaveData<T> save = Load(filePath);

            if (save != null) {
                // Serializing the loaded save and overwriting data field by field keeps the
                // caller's instance and any references to it.
                using (StringReader stringReader = new StringReader(JsonUtility.ToJson(save))) {
                    JsonUtility.FromJsonOverwrite(stringReader.ReadToEnd(), data);
                }
            }

            return wasCreated;
        }

        public static void DeleteSaveFile(string filePath) {
            try {
                File.Delete(filePath);
            } catch (System.Exception exception) {
                Debug.LogError($"Save file at '{filePath}' not found!");
                Debug.LogException(exception);
            }
        }
    }
}
