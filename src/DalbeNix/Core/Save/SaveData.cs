using System.IO;
using UnityEngine;

namespace DalbeNix.Core.Save {
    /// <summary>
    /// Data asset saved as a file under Application.persistentDataPath, named after its type.
    /// Load resets the data when no file exists yet.
    /// </summary>
    public abstract class SaveData<T> : SaveData
        where T: SaveData<T> {
        protected virtual string FilePath => Path.Combine(Application.persistentDataPath, typeof(T).Name + ".save");

        public void Save(bool inEditor = false) {
            OnBeforeSave();
            SaveManager<T>.Save(this, FilePath);
            OnAfterSave();
        }

        public void Load(bool inEditor = false) {
            OnBeforeLoad();
            if (SaveManager<T>.LoadTo(this, FilePath))
                ResetData();
            OnAfterLoad();
            InvokeLoaded();
        }

        public void DeleteFile() {
            SaveManager<T>.DeleteSaveFile(FilePath);
        }

        protected virtual void OnBeforeLoad() { }
        protected virtual void OnAfterLoad() { }
        protected virtual void OnBeforeSave() { }
        protected virtual void OnAfterSave() { }
        protected virtual void ResetData() { }
    }
}
