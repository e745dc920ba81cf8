using UnityEngine;

namespace DalbeNix.IncremenTool {
    /// <summary>
    /// A stat bought level by level: its value grows by valueIncrement and the next level's cost by
    /// costIncrement per level, up to maxLevel.
    /// </summary>
    [CreateAssetMenu(fileName = "New Stat", menuName = "IncremenTool/New Stat")]
    public class IncrementalStat : ScriptableObject {
        public float baseValue;
        public float valueIncrement;
        public float baseCost;
        public float costIncrement;
        public int maxLevel;

        [field: SerializeField] public int CurrentLevel { get; set; }

        public bool IsMaxLevel => CurrentLevel >= maxLevel;

        public int RoundedValue(int level) => Mathf.RoundToInt(baseValue + valueIncrement * level);

        /// <summary>
        /// What the next level costs from the current one.
        /// </summary>
        public float GetRelativeCost() => baseCost + costIncrement * CurrentLevel;
    }
}
