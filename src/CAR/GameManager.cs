/*
 * Runs the level-loading flow as a singleton. Start hooks OnLevelLoaded to the level manager's
 * loaded event, marks a first session and calls LoadLevel, which ignores calls while
 * m_levelIsLoading is set. On a first session, Init runs after 1.5 s and EndLoadingFirstLevel
 * after 2 s; later loads run Init at once. Init picks and loads the last level, reads the saved
 * index and starts the ambiance sound. OnLevelLoaded starts a delayed reload when that index is
 * past the level list.
 */
using System;
using System.Linq;
using DG.Tweening;
using DalbeNix;
using DalbeNix.Core;
using DalbeNix.Core.DesignPatterns;
using Command = DalbeNix.Orion.Orion.Command;
using DalbeNix.Core.Debugger;
using DalbeNix.Core.Save;
using DalbeNix.HyperCasualKit;
using DalbeNix.LevelManager;
using DalbeNix.LevelManager.Levels.Scenes;
using DalbeNix.AudioManager;
using UnityEngine;
using UnityEngine.Events;

namespace CAR
{
    public class GameManager : Singleton<GameManager>
    {
        [SerializeField]
        private ScriptableSaveData m_saveData = null;
        /// <summary>
        /// Set by LoadLevel. Cleared by Init and, on a first session, cleared again in
        /// EndLoadingFirstLevel's fade callback.
        /// </summary>
        private bool m_levelIsLoading = false;
        /// <summary>
        /// Copy of the saved index taken by Init, which OnLevelLoaded checks against the level
        /// count.
        /// </summary>
        private int m_levelIndex = 1;
        /// <summary>
        /// Selects LoadLevel's delayed path. Start and an out-of-range index set it; Init and the
        /// fade callback clear it.
        /// </summary>
        private bool m_isFirstLevelSession = true;

        /// <summary>
        /// Raised when the game starts and when its gameplay goes on again.
        /// </summary>
        public static event Action OnStartAndOngoingStateEnter;
        public static float SpinDuration = 1f;

        public EGameState gameState;
        public GameState CurrentGameState { get; private set; } = GameState.InGame;
        public EGameplayState GameplayState { get; private set; } = EGameplayState.Ongoing;
        public bool GameIsEnded { get; private set; }
        public DalbeNix.LevelManager.Levels.Level CurrentLevel => LevelManager.Instance.CurrentLevel;
        /// <summary>
        /// Searches the scene on every read; nothing is cached.
        /// </summary>
        public StationsManager CarsManager => FindObjectOfType<StationsManager>();

        //----------------------------------------------
        #region In Game
        //----------------------------------------------

        [Command("Reset Game", category = "Game")]
        private void ResetGame()
        {
            GameDataManager.Instance.ResetValues();
            m_saveData.LevelIndex = 1;
            m_saveData.RandomizeLevels = true;
            // The loaded level goes first, so level 1 loads afresh.
            LevelManager.Instance.UnloadAllLevels(LoadLevel);
        }

        private void Init()
        {
            m_levelIsLoading = false;
            m_isFirstLevelSession = false;
            LevelManager.Instance.ChooseLevelOnStart();
            LevelManager.Instance.TryLoadLastLevel();

            m_levelIndex = m_saveData.LevelIndex;

            AudioManager.I.Play("Ambiance");
        }

        private void LoadLevel()
        {
            if (m_levelIsLoading == true)
                return; // Avoid multiple call

            m_levelIsLoading = true;

            if (m_isFirstLevelSession == true)
            {
                Invoke(nameof(Init), 1.5f);

                // Init at 1.5 s already clears both flags, and this later fade callback clears
                // them again.
                Invoke(nameof(EndLoadingFirstLevel), 2.0f);
            }
            else
            {
                Init();
            }
        }

        private void OnLevelLoaded()
        {
            Logger.LogMessage($"Load level {m_saveData.LevelIndex}");
            LevelManager.Instance.CurrentLevel.LevelLoaded();
            OnStartAndOngoingStateEnter?.Invoke();

            // Level indices start at 1, so an index equal to the level count is still in range:
            // only an index past the levels loads again.
            if (m_levelIndex > GameDataManager.Instance.Levels.Count)
            {
                m_levelIndex = m_saveData.LevelIndex;
                m_isFirstLevelSession = true;

                // With the session flag now set, the reload takes the delayed path, but LoadLevel
                // returns if m_levelIsLoading is still set at that moment.
                Invoke(nameof(LoadLevel), 0.5f);
            }
        }

        /// <summary>
        /// In order to avoid flash at the first start of the game. 
        /// </summary>
        private void EndLoadingFirstLevel()
        {
            FadeImage.Instance.Using((fadeInTween) =>
            {
                m_levelIsLoading = false;
                m_isFirstLevelSession = false;
            });
        }

        #endregion

        //----------------------------------------------
        #region Unity Methods
        //----------------------------------------------

        private void Start()
        {
            m_isFirstLevelSession = true;
            // Subscribed before LoadLevel so that no level can finish loading before OnLevelLoaded
            // is listening.
            LevelManager.Instance.LevelLoadedEvent.AddListener(OnLevelLoaded);
            LoadLevel();
        }

        #endregion
    }
}
