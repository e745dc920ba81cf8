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

        public void ResetValues()
        {
            PlayerPrefs.DeleteAll();
        }
    }
}
