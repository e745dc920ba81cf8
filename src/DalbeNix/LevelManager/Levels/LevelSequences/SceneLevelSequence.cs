using System.Collections.Generic;
using DalbeNix.LevelManager.Levels.Scenes;
using UnityEngine;

namespace DalbeNix.LevelManager.Levels.LevelSequences
{
    /// <summary>
    /// Plays its scene levels in list order; past the end it either starts over or has no level.
    /// </summary>
    [CreateAssetMenu(fileName = "NewSceneLevelSequence", menuName = "LevelData/SceneLevelSequence")]
    public class SceneLevelSequence : LevelSequence
    {
        [SerializeField] private List<SceneLevelData> m_levels = new List<SceneLevelData>();
        [SerializeField] private bool m_loop;

        public override LevelData GetLevel(int _index)
        {
            if (m_loop)
                return m_levels[_index % m_levels.Count];

            return _index < m_levels.Count ? m_levels[_index] : null;
        }

        public override List<SceneLevelData> GetSceneLevelsData() => m_levels;
    }
}
