using System.Collections.Generic;
using DalbeNix.LevelManager.Levels.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DalbeNix.LevelManager.Levels.LevelSequences
{
    /// <summary>
    /// Determines the order in which levels are played and which level to load.
    /// </summary>
    public abstract class LevelSequence : ScriptableObject
    {
        /// <summary>
        /// Returns a LevelData according to the determined order.
        /// </summary>
        /// <param name="_index">LevelSequence index.</param>
        /// <returns>The LevelData.</returns>
        public abstract LevelData GetLevel(int _index);

        /// <summary>
        /// Returns a list of SceneLevelData.
        /// </summary>
        /// <returns>SceneLevelData.</returns>
        public abstract List<SceneLevelData> GetSceneLevelsData();
    }
}
