using UnityEngine;

namespace DalbeNix.Core.Save
{
    /// <summary>
    /// The game's progress, kept between sessions: the level reached (from 1) and whether levels
    /// are drawn at random.
    /// </summary>
    [CreateAssetMenu]
    public class ScriptableSaveData : ScriptableObject
    {
        public int LevelIndex
        {
            get => PlayerPrefs.GetInt(nameof(LevelIndex), 1);
            set => PlayerPrefs.SetInt(nameof(LevelIndex), value);
        }

        public bool RandomizeLevels
        {
            get => PlayerPrefs.GetInt(nameof(RandomizeLevels), 0) == 1;
            set => PlayerPrefs.SetInt(nameof(RandomizeLevels), value ? 1 : 0);
        }
    }
}
