using UnityEngine;

namespace DalbeNix.LevelManager.Levels
{
    /// <summary>
    /// Scene-side handle of a level, filled in by its LevelData once the scene has loaded.
    /// </summary>
    public abstract class Level : MonoBehaviour
    {
        #region PROPERTIES

        public LevelData   LevelData      { get; internal set; }
        public GameObject[] RootGameObjects { get; internal set; }
        public bool        IsActivated    { get; private set; }

        #endregion

        #region METHODS

        /// <summary>
        /// Only records the flag; overrides decide what activating actually does.
        /// </summary>
        public virtual void SetActive(bool value) => IsActivated = value;

        /// <summary>
        /// Called by the game once the level's loading is reported; overrides start the level.
        /// </summary>
        public virtual void LevelLoaded() { }

        #endregion
    }
}
