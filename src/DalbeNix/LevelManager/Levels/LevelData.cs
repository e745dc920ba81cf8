/*
 * Describes a level as an asset. The ScriptableObject holds an identifier and a reference to the
 * level object it spawned. The public LoadLevel and UnloadLevel forward unchanged to the abstract
 * Load and Unload, so callers use the public pair and subclasses decide how loading works and when
 * the callbacks fire.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace DalbeNix.LevelManager.Levels
{
    public abstract class LevelData : ScriptableObject
    {
        #region FIELDS

        /// <summary>
        /// When false, SceneLevelData replaces m_id with the scene name on every load.
        /// </summary>
        [SerializeField] protected bool   m_useCustomID;
        [SerializeField] protected string m_id;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Stays null until a subclass assigns it after the level object exists.
        /// </summary>
        public Level  Level { get; protected set; }
        public string Id    => m_id;
        /// <summary>Index within the level sequence, set by the LevelManager when it loads the level.</summary>
        public int    Index { get; internal set; }

        #endregion

        #region METHODS

        public void LoadLevel(
            [Optional] Action<float> _onProgressLoadCallback,
            [Optional] Action        _onFinishLoadCallback,
            bool                     _autoActive = true)
            => Load(_onProgressLoadCallback, _onFinishLoadCallback, _autoActive);

        public void UnloadLevel([Optional] Action<string> _onFinishUnloadCallback) => Unload(_onFinishUnloadCallback);

        protected abstract void
            Load([Optional] Action<float> _onProgressLoadCallback, [Optional] Action _onFinishLoadCallback,
                 bool                     _autoActive = true);

        protected abstract void Unload([Optional] Action<string> _onFinishUnloadCallback);

        #endregion
    }
}
