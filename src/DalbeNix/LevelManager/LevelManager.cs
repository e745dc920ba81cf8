using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Events;
using DalbeNix.Core.DesignPatterns;
using DalbeNix.LevelManager.Levels;
using DalbeNix.LevelManager.Levels.LevelSequences;

namespace DalbeNix.LevelManager
{
	/// <summary>A level manager. Load and unload market levels. Access to the current level.</summary>
	[Singleton]
	public class LevelManager : Singleton<LevelManager>
	{
		#region Enums
		/// <summary>
		/// Chooses what happens to a scene the level sequence no longer uses: either disabled or
		/// removed.
		/// </summary>
		public enum ESceneSetupMode
		{
			DISABLE_UNUSED_SCENE,
			REMOVE_UNUSED_SCENE
		}
		#endregion

		#region Fields

		#region Inspector
		/// <summary>
		/// Inspector reference; GetLevelSequence returns null while it is unset.
		/// </summary>
		[SerializeField] private LevelSequence m_levelSequence;
		[SerializeField] private bool m_useCustomPrefabsParent;
		[Space]
		[SerializeField] private Transform m_prefabsParent;
		[Space]
		[SerializeField] private ESceneSetupMode m_sceneSetupMode;
		[SerializeField] private bool m_useOdinSerialization;
		[SerializeField] private bool m_allowSceneActivation = true;
		#endregion

		/// <summary>
		/// Counted by LoadedLevelDataCount and returned as is by GetAllLoadedLevelData, so callers
		/// share this same list.
		/// </summary>
		private List<LevelData> m_loadedLevels;
		/// <summary>
		/// One entry per pending load, carrying the callbacks that AddLevel receives together with
		/// the level data.
		/// </summary>
		private List<sLoadingLevelInfos> m_loadingLevelsInfo;
		private string m_dynamicABTestButtonName;
		/// <summary>Sequence index chosen on start; kept with the save once its level is active.</summary>
		private int m_levelIndex;
		private const string LEVEL_INDEX_SAVE_KEY = "LevelManager_LevelIndex";
		#endregion

		#region Properties
		/// <summary>Current active level</summary>
		public Level ActiveLevel => ActiveLevelData != null ? ActiveLevelData.Level : null;
		public Level CurrentLevel => ActiveLevel;
		/// <summary><see cref="Level"/> data associated with the current active level.</summary>
		public LevelData ActiveLevelData { get; private set; }
		public LevelSequence LevelSequence
        {
			get => m_levelSequence;
			// Internal setter, so only code in this assembly can swap the sequence; everyone else
			// reads it.
			internal set => m_levelSequence = value;
        }
		public int LoadedLevelDataCount => m_loadedLevels.Count;
		public bool UseOdinSerialization => m_useOdinSerialization;
		public bool AllowSceneActivation => m_allowSceneActivation;
		/// <summary>Raised each time a level has finished loading.</summary>
		public UnityEvent LevelLoadedEvent { get; } = new UnityEvent();

		/// <summary>
		/// When the custom parent option is off, the inspector parent is ignored and prefabs go
		/// under this manager's own transform.
		/// </summary>
		public Transform PrefabsTransform => m_useCustomPrefabsParent ? m_prefabsParent : transform;
		#endregion

		#region Methods
		/// <summary>
		/// Typed access to the active level; the type argument must derive from Level.
		/// </summary>
		public T GetActiveLevel<T>() where T : Level
		{
			if (ActiveLevel == null)
				return null;

			// Returns null both when there is no active level and when the active level is not of
			// type T.
			return ActiveLevel as T;
		}

		/// <summary>
		/// Typed access to the active level's data; the type argument must derive from LevelData.
		/// </summary>
		public T GetActiveLevelData<T>() where T : LevelData
		{
			if (ActiveLevelData == null)
				return null;

			// A loaded level of another LevelData type yields null rather than throwing a cast
			// exception.
			if (!(ActiveLevelData is T levelData))
				return null;

			return levelData;
		}

		/// <returns>A collection of level datas that have been loaded.</returns>
		public List<LevelData> GetAllLoadedLevelData() => m_loadedLevels;

		/// <returns>The level sequence containing this level manager.</returns>
		/// <remarks>Warning ! Result is NULL if this level manager aren't a part of a LevelSequence ! </remarks>
		public LevelSequence GetLevelSequence()
        {
			return m_levelSequence;
        }


		/// <param name="_index">The index of the level to get the data.</param>
		/// <returns>Returns the <see cref="LevelData"/> of the level contained at the defined index in LevelSequence</returns>
		public LevelData GetLoadedLevelDataAt(int _index)
		{
			// Matches on each loaded entry's own Index, not on its position in the list; null when
			// no loaded level has that index, and the first match wins if two share it.
			return m_loadedLevels.Find(x => x.Index == _index);
		}

		/// <summary>Chooses the level to start with: the one kept with the save, else the first.</summary>
		public void ChooseLevelOnStart() => m_levelIndex = PlayerPrefs.GetInt(LEVEL_INDEX_SAVE_KEY, 0);

		/// <summary>Loads the chosen level unless it is already loaded or loading.</summary>
		public void TryLoadLastLevel()
		{
			if (GetLoadedLevelDataAt(m_levelIndex) != null || m_loadingLevelsInfo.Exists(x => x._index == m_levelIndex))
				return;

			LoadLevel(m_levelIndex);
		}

		/// <summary>Load the level prefab. But don't make it the active level.
		/// <br></br><br></br>See <see cref="LevelData.ActiveLevel"/> to make a level the active one.
		/// </summary>
		/// <param name="_index">The index of the level to load.</param>
		/// <param name="_onStartLoad">Event fired when the loading start.</param>
		/// <param name="_onProgressLoad">Event fired when the loading progresses. (Percentage [0..1])</param>
		/// <param name="_onFinishLoad">Event fired when the loading is done.</param>
		/// <param name="_autoUnload">Will unload automatically the level when changing scene.</param>
		/// <param name="_autoActive">Automatically active the loaded level ?</param>
		public void LoadLevel(
			int _index, 
			[Optional] Action _onStartLoad, 
			[Optional] Action<float> _onProgressLoad, 
			[Optional] Action _onFinishLoad, 
			bool _autoUnload = true,
			bool _autoActive = true)
		{
			var levelData = m_levelSequence.GetLevel(_index);
			// Past the end of a sequence that does not wrap: there is no level to load.
			if (levelData == null)
				return;

			levelData.Index = _index;
			LoadLevel(levelData, _onStartLoad, _onProgressLoad, _onFinishLoad, _autoUnload, _autoActive);
		}

		/// <summary>Load the level prefab. But don't make it the active level. <br></br><br></br>See <see cref="LevelData.ActiveLevel"/>
		/// to make a level the active one. Maintained for retro-compatibility. Same as <see cref="LoadLevel"/>
		/// </summary>
		/// <param name="_index">The index of the level to load.</param>
		/// <param name="_onStartLoad">Event fired when the loading start.</param>
		/// <param name="_onProgressLoad">Event fired when the loading progresses. (Percentage [0..1])</param>
		/// <param name="_onFinishLoad">Event fired when the loading is done.</param>
		public static void SLoadLevel(
			int _index,
			[Optional] Action _onStartLoad,
			[Optional] Action<float> _onProgressLoad, 
			[Optional] Action _onFinishLoad, 
			bool _autoUnload = true,
			bool _autoActive = true)
			=> Instance.LoadLevel(_index, _onStartLoad, _onProgressLoad, _onFinishLoad, _autoUnload, _autoActive);

		/// <summary>Load the level prefab. But don't make it the active level.
		/// <br>See <see cref="LevelData.ActiveLevel"/> to make a level the active one.</br>
		/// </summary>
		/// <param name="_levelData">The level data to load.</param>
		/// <param name="_onStartLoad">Event fired when the loading start.</param>
		/// <param name="_onProgressLoad">Event fired when the loading progresses. (Percentage [0..1])</param>
		/// <param name="_onFinishLoad">Event fired when the loading is done.</param>
		/// <param name="_autoUnload">Will unload automatically the level when changing scene.</param>
		/// <param name="_autoActive">Automatically active the loaded level ?</param>
		public void LoadLevel(
			LevelData _levelData,
			[Optional] Action _onStartLoad, 
			[Optional] Action<float> _onProgressLoad, 
			[Optional] Action _onFinishLoad, 
			bool _autoUnload = true,
			bool _autoActive = true)
		{
			var loadingLevelInfos = new sLoadingLevelInfos(_levelData.Index, _autoActive, _onStartLoad, _onProgressLoad, _onFinishLoad);
			m_loadingLevelsInfo.Add(loadingLevelInfos);
			_onStartLoad?.Invoke();
			_levelData.LoadLevel(_onProgressLoad, () => AddLevel(loadingLevelInfos, _levelData), _autoActive);
		}

		/// <summary>Load the level prefab. But don't make it the active level.
		/// <br>See <see cref="LevelData.ActiveLevel"/> to make a level the active one.</br>
		/// Maintained for retro-compatibility. Same as <see cref="LoadLevel"/>
		/// </summary>
		/// <param name="_levelData">The level to load.</param>
		/// <param name="_onStartLoad">Event fired when the loading start.</param>
		/// <param name="_onProgressLoad">Event fired when the loading progresses. (Percentage [0..1])</param>
		/// <param name="_onFinishLoad">Event fired when the loading is done.</param>
		public static void SLoadLevel(
			LevelData _levelData,
			[Optional] Action _onStartLoad, 
			[Optional] Action<float> _onProgressLoad,
			[Optional] Action _onFinishLoad,
			bool _autoUnload = true)
			=> Instance.LoadLevel(_levelData, _onStartLoad, _onProgressLoad, _onFinishLoad, _autoUnload);

		/// <summary>Unload all loaded level from <see cref="LoadLevel(int, Action, Action{float}, Action, bool, bool)"/></summary>
		/// <param name="_index">The index of the level to unload</param>
		public void Unload(int _index, Action<string> _onFinishUnload)
			=> Unload(GetLoadedLevelDataAt(_index), _onFinishUnload);

		/// <summary>Unload all loaded level from <see cref="LoadLevel(int, Action, Action{float}, Action, bool, bool)"/></summary>
		/// <param name="_index">The index of the level to unload</param>
		public void SUnload(int _index, Action<string> _onFinishUnload) => Instance.Unload(_index, _onFinishUnload);

		/// <summary>Unload all loaded level from <see cref="LoadLevel(LevelData, Action, Action{float}, Action, bool, bool)"/></summary>
		/// <param name="_levelData">Level data</param>
		public void Unload(LevelData _levelData, Action<string> _onFinishUnload)
		{
			m_loadedLevels.Remove(_levelData);
			if (ActiveLevelData == _levelData)
				ActiveLevelData = null;

			_levelData.UnloadLevel(_onFinishUnload);
		}

		/// <summary>Unload all loaded level from <see cref="LoadLevel(LevelData, Action, Action{float}, Action, bool, bool)"/></summary>
		/// <param name="_levelData">Level data</param>
		public static void SUnload(LevelData _levelData, Action<string> _onFinishUnload) => Instance.Unload(_levelData, _onFinishUnload);

		/// <summary>Unload all level prefabs load by the level manager.</summary>
		public void UnloadAllLevels(Action _onFinishUnload)
		{
			var levels = new List<LevelData>(m_loadedLevels);
			int remaining = levels.Count;
			if (remaining == 0)
				_onFinishUnload?.Invoke();

			foreach (var levelData in levels)
				Unload(levelData, _ => { if (--remaining == 0) _onFinishUnload?.Invoke(); });
		}

		/// <summary>
		/// Registers a level whose load has finished, using the request details captured in the
		/// infos struct.
		/// </summary>
		private void AddLevel(sLoadingLevelInfos loadingLevelInfos, [Optional] LevelData p_levelData)
		{
			m_loadingLevelsInfo.Remove(loadingLevelInfos);
			m_loadedLevels.Add(p_levelData);

			if (loadingLevelInfos._autoActive)
			{
				var previous = ActiveLevelData;
				ActiveLevelData = p_levelData;
				PlayerPrefs.SetInt(LEVEL_INDEX_SAVE_KEY, loadingLevelInfos._index);
				// The level it replaces is no longer used by the sequence.
				if (previous != null && previous != p_levelData)
				{
					if (m_sceneSetupMode == ESceneSetupMode.REMOVE_UNUSED_SCENE)
						Unload(previous, null);
					else
						previous.Level.SetActive(false);
				}
			}

			loadingLevelInfos._onFinishLoad?.Invoke();
			LevelLoadedEvent.Invoke();
		}

		#endregion

		#region Main Methods
		/// <summary>
		/// Runs through the Singleton base, so it is declared as an override of the base Awake.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			m_loadedLevels = new List<LevelData>();
			m_loadingLevelsInfo = new List<sLoadingLevelInfos>();
		}

		/// <summary>
		/// Overrides the Singleton base teardown for this manager.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		#endregion
		#region Types
		/// <summary>
		/// Snapshot of one LoadLevel request: the level index, whether to make it active, and its
		/// start, progress and finish callbacks.
		/// </summary>
		public struct sLoadingLevelInfos
		{
			/// <summary>
			/// Index within the level sequence, as matched by GetLoadedLevelDataAt.
			/// </summary>
			public int _index;
			/// <summary>
			/// When true the level becomes the active one once loaded, instead of needing
			/// LevelData.ActiveLevel.
			/// </summary>
			public bool _autoActive;
			public Action _onStartLoad;
			/// <summary>
			/// Receives load progress as a fraction from 0 to 1.
			/// </summary>
			public Action<float> _onProgressLoad;
			public Action _onFinishLoad;
			public sLoadingLevelInfos(
				int index,
				bool autoActive,
				Action onStartLoad,
				Action<float> onProgressLoad,
				Action onFinishLoad)
			{
				_index = index;
				_autoActive = autoActive;
				_onStartLoad = onStartLoad;
				_onProgressLoad = onProgressLoad;
				_onFinishLoad = onFinishLoad;
			}
		}
		#endregion
	}
}
