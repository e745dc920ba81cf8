using System.Collections.Generic;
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
        /// Clears the saved values: the prefs and the vault's balances.
        /// </summary>
        public void ResetValues()
        {
            PlayerPrefs.DeleteAll();
            Vault.Vault.data.accounts.ForEach(account => account.Empty());
            Vault.Vault.Save();
        }
    }
}
