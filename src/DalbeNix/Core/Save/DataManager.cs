using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DalbeNix.Core.Save {
    public enum SaveType {
        Json
    }

    /// <summary>
    /// Loads save data by name from a file under Application.persistentDataPath and writes it back
    /// there on Save. A name with no file yet gets fresh data.
    /// </summary>
    public static class DataManager {
        private static readonly Dictionary<string, Action> saves = new Dictionary<string, Action>();

        public static T Get<T>(SaveType type, string name)
            where T: SaveData<T> {
            T data = ScriptableObject.CreateInstance<T>();
            string path = Path.Combine(Application.persistentDataPath, name + "." + type.ToString().ToLower());
            SaveManager<T>.LoadTo(data, path);
            SaveData.InvokeLoaded();
            saves[name] = () => SaveManager<T>.Save(data, path);
            return data;
        }

        public static void Save(SaveType type, string name) {
            saves[name]();
        }
    }
}
