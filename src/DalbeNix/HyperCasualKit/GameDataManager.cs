using System.Collections.Generic;
using System.IO;
using DalbeNix.Core.DesignPatterns;
using UnityEngine;

namespace DalbeNix.HyperCasualKit
{
    /// <summary>
    /// The game's levels and its saved values.
    /// </summary>
    public class GameDataManager : Singleton<GameDataManager>
    {
        [SerializeField] private List<ScriptableObject> _levels = new List<ScriptableObject>();

        public List<ScriptableObject> Levels => _levels;

        /// <summary>
        /// Clears the saved values: the prefs, the data files (zones, vault) and the balances
        /// already loaded from them.
        /// </summary>
        public void ResetValues()
        {
            PlayerPrefs.DeleteAll();
            foreach (string file in Directory.GetFiles(Application.persistentDataPath, "*.json"))
                File.Delete(file);
            Vault.Vault.data.accounts.ForEach(account => account.Empty());
        }
    }
}
