using System;
using UnityEngine;

namespace DalbeNix.Core.Save {
    /// <summary>
    /// Tells its listeners each time save data has been loaded.
    /// </summary>
    public abstract class SaveData : ScriptableObject {
        private static event Action loaded;

        public static void RegisterToLoaded(Action action) => loaded += action;
        public static void UnregisterToLoaded(Action action) => loaded -= action;

        internal static void InvokeLoaded() => loaded?.Invoke();
    }
}
