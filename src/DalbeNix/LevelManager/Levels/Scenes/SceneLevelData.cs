/*
 * Loads and unloads a Unity scene additively as a level. A ScriptableObject cannot run coroutines,
 * so each operation is polled every frame through a nested singleton runner. During a load,
 * OnSceneLoaded finds the SceneLevel among the scene's root objects and links it to this asset. It
 * then runs the creation hook and the optional deserialization hook, and activates the level.
 * After that, polling unsubscribes and fires the finish callback. Unload runs the destroy and
 * optional serialization hooks before unloading. The operation and the finish callback live in
 * shared fields, so a second Load issued before the first completes replaces them.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using DalbeNix.LevelManager;
using DalbeNix.LevelManager.Levels;
using DalbeNix.Core.DesignPatterns;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace DalbeNix.LevelManager.Levels.Scenes
{
    [CreateAssetMenu(fileName = "NewSceneLevelData", menuName = "LevelData/SceneLevelData")]
    public class SceneLevelData : LevelData
    {
        #region FIELDS

        [SerializeField] private SceneReference m_sceneReference;
        private                  AsyncOperation m_asyncOperation;
        private                  Action         m_onFinishLoadCallback;
        private                  bool           m_autoActive;

        #endregion

        #region PROPERTIES

        public SceneReference SceneReference => m_sceneReference;

        #endregion

        #region METHODS

        private IEnumerator CheckLoadProgression(Action<float> _onProgressLoadCallback)
        {
            // Waits one frame before each check, so the first check never runs synchronously
            // inside Load.
            yield return null;

            // While allowSceneActivation is false, Unity holds progress at 0.9 and isDone stays
            // false, so polling goes on until activation is allowed. On completion, progress is
            // reported once more so listeners see the final value before the finish callback runs.
            if (m_asyncOperation.isDone)
            {
                // The handler is removed only here, after the whole operation is done, not when
                // the scene event arrives.
                SceneManager.sceneLoaded -= OnSceneLoaded;
                _onProgressLoadCallback?.Invoke(m_asyncOperation.progress);
                m_onFinishLoadCallback?.Invoke();
                m_asyncOperation = null;
                yield break;
            }

            _onProgressLoadCallback?.Invoke(m_asyncOperation.progress);
            // Each poll starts a fresh coroutine instead of looping, and reports progress exactly
            // once per frame.
            Coroutine.Start(CheckLoadProgression(_onProgressLoadCallback));
        }

        /// <summary>
        /// Reads the referenced scene by name; another scene loaded while subscribed is skipped.
        /// </summary>
        private void OnSceneLoaded(Scene newScene, LoadSceneMode loadSceneMode)
        {
            var scene           = m_sceneReference.Scene;
            if (newScene != scene) return;
            var rootGameObjects = scene.GetRootGameObjects();

            // With no custom id, a scene named Forest gives Id "Forest".
            if (m_useCustomID == false) m_id = scene.name;

            var onCreateComponent = rootGameObjects.GetComponent<IOnCreateComponent>();

            // Init and get the LevelData
            var level = onCreateComponent.GetComponent<SceneLevel>();
            // Both directions are linked before OnLevelCreated and the hooks run, so overrides can
            // already read level.LevelData and this asset's Level.
            level.LevelData       = this;
            level.RootGameObjects = rootGameObjects;
            Level                 = level;

            OnLevelCreated(level);

            // Manage UnityCallback
            onCreateComponent.TryCreate();

            if (LevelManager.Instance.UseOdinSerialization)
            {
                // Manage Serialization
                onCreateComponent.TryDeserialize();
            }

            // Activation is the last step. With _autoActive false, IsActivated stays false until
            // SetActive(true) is called.
            level.SetActive(m_autoActive);
        }

        private IEnumerator CheckUnloadProgression(Action<string> _onFinishUnloadCallback)
        {
            yield return null;

            if (m_asyncOperation.isDone)
            {
                // Cleared first: the callback may load the level again.
                m_asyncOperation = null;
                // The callback receives the id, which was set from the scene name during load
                // unless a custom id is used.
                _onFinishUnloadCallback?.Invoke(m_id);
                yield break;
            }

            Coroutine.Start(CheckUnloadProgression(_onFinishUnloadCallback));
        }

        #endregion

        #region VIRTUAL METHODS

        /// <summary>
        /// Subclass hook that runs after the level is linked to this asset and before TryCreate.
        /// </summary>
        protected virtual void OnLevelCreated(Level level) { }

        protected virtual void OnLevelCreatedDelayed(Level level) { }

        /// <summary>
        /// Runs a coroutine on the shared runner, since a ScriptableObject cannot start it itself.
        /// </summary>
        protected void StartCoroutine(IEnumerator routine) => Coroutine.Start(routine);

        protected override void Load([Optional] Action<float> _onProgressLoadCallback,
                                     [Optional] Action        _onFinishLoadCallback, bool _autoActive = true)
        {
            // These are stored in fields because OnSceneLoaded and the polling coroutine read them
            // in later frames.
            m_autoActive           = _autoActive;
            m_onFinishLoadCallback = _onFinishLoadCallback;

            // Subscribing before the load starts ensures the sceneLoaded event for this scene
            // cannot be missed.
            SceneManager.sceneLoaded += OnSceneLoaded;

            // Loads by path in additive mode, so scenes that are already open stay loaded.
            var operation = m_sceneReference.LoadSceneByPathAsynch(LoadSceneMode.Additive);
            // When the manager disallows activation, the scene is not activated, and OnSceneLoaded
            // does not fire until the flag is set to true.
            operation.allowSceneActivation =  LevelManager.Instance.AllowSceneActivation;
            m_asyncOperation               =  operation;

            Coroutine.Start(CheckLoadProgression(_onProgressLoadCallback));
        }

        protected override void Unload([Optional] Action<string> _onFinishUnloadCallback)
        {
            // Hooks run before UnloadSceneAsync, while the scene's objects still exist, so destroy
            // and serialize work on live state.
            var scene = m_sceneReference.Scene;
            var onDestroyComponent = scene.GetRootGameObjects().GetComponent<IOnDestroyComponent>();

            // Manage UnityCallback
            onDestroyComponent.TryDestroy();

            if (LevelManager.Instance.UseOdinSerialization)
            {
                // Manage Serialization
                onDestroyComponent.TrySerialize();
            }

            m_asyncOperation = SceneManager.UnloadSceneAsync(scene.path);
            m_asyncOperation.allowSceneActivation = LevelManager.Instance.AllowSceneActivation;

            Coroutine.Start(CheckUnloadProgression(_onFinishUnloadCallback));
        }

        protected virtual void Awake()
        {
        }

        #endregion

        #region NESTED

        [Singleton(autoInitialize: true, dontDestroyOnLoad: true)]
        private class Coroutine : Singleton<Coroutine>
        {
            #region METHODS

            /// <summary>
            /// All polls from every SceneLevelData instance run on this one shared MonoBehaviour.
            /// </summary>
            public static void Start(IEnumerator coroutine) => Singleton.StartCoroutine(coroutine);

            private void Start()
            {
            }

            #endregion
        }

        #endregion
    }
}
