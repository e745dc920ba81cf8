using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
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
		#endregion

		#region Properties
		/// <summary>Current active level</summary>
		public Level ActiveLevel => default;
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
			bool _autoActive = true) { }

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
			bool _autoActive = true) { }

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
			bool _autoUnload = true) { }

		/// <summary>Unload all loaded level from <see cref="LoadLevel(int, Action, Action{float}, Action, bool, bool)"/></summary>
		/// <param name="_index">The index of the level to unload</param>
		public void Unload(int _index, Action<string> _onFinishUnload)
		{

		}

		/// <summary>Unload all loaded level from <see cref="LoadLevel(int, Action, Action{float}, Action, bool, bool)"/></summary>
		/// <param name="_index">The index of the level to unload</param>
		public void SUnload(int _index, Action<string> _onFinishUnload) { }

		/// <summary>Unload all loaded level from <see cref="LoadLevel(LevelData, Action, Action{float}, Action, bool, bool)"/></summary>
		/// <param name="_levelData">Level data</param>
		public void Unload(LevelData _levelData, Action<string> _onFinishUnload)
		{

		}

		/// <summary>Unload all loaded level from <see cref="LoadLevel(LevelData, Action, Action{float}, Action, bool, bool)"/></summary>
		/// <param name="_levelData">Level data</param>
		public static void SUnload(LevelData _levelData, Action<string> _onFinishUnload) { }

		/// <summary>Unload all level prefabs load by the level manager.</summary>
		public void UnloadAllLevels(Action _onFinishUnload)
		{
		}

		/// <summary>
		/// Registers a level whose load has finished, using the request details captured in the
		/// infos struct.
		/// </summary>
		private void AddLevel(sLoadingLevelInfos loadingLevelInfos, [Optional] LevelData p_levelData)
		{
		}

		#endregion

		#region Main Methods
		/// <summary>
		/// Runs through the Singleton base, so it is declared as an override of the base Awake.
		/// </summary>
		protected override void Awake()
		{
		}

		/// <summary>
		/// Overrides the Singleton base teardown for this manager.
		/// </summary>
		protected override void OnDestroy()
		{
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
