/*
 * A serializable handle to a scene, storing its build index, name and path as separate fields. It
 * wraps SceneManager lookups, async loads, fire-and-forget loads and unloads, with one overload
 * set per key. Each method uses only the field its name refers to, so results depend on that one
 * field being filled in correctly.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DalbeNix.LevelManager
{
    [Serializable]
    public class SceneReference : ISerializationCallbackReceiver
    {
        #region FIELDS

        [SerializeField] private int sceneBuildIndex;
        [SerializeField] private string sceneName;
        [SerializeField] private string scenePath;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// A negative index means the scene is not in build settings. Index 0 is valid and is the
        /// first scene in the list.
        /// </summary>
        public bool   IsRegisteredInBuildSettings => sceneBuildIndex >= 0;
        public int    SceneBuildIndex             => sceneBuildIndex;
        public string SceneName                   => sceneName;
        public string ScenePath
        {
            get => scenePath;
            set => scenePath = value;
        }
        /// <summary>
        /// Resolves by name, so it finds only a scene that is already loaded. If none matches,
        /// SceneManager returns a Scene whose IsValid() is false.
        /// </summary>
        public Scene Scene => GetSceneByName();

        #endregion

        #region METHODS

        public Scene GetSceneByName() => SceneManager.GetSceneByName(sceneName);
        public Scene GetSceneByPath() => SceneManager.GetSceneByPath(scenePath);
        public Scene GetSceneByBuildInex() => SceneManager.GetSceneByBuildIndex(sceneBuildIndex);

        public AsyncOperation LoadSceneByNameAsynch(LoadSceneMode p_mode = LoadSceneMode.Single) 
            => SceneManager.LoadSceneAsync(sceneName, p_mode);
        public AsyncOperation LoadSceneByNameAsynch(LoadSceneParameters p_parameters)
            => SceneManager.LoadSceneAsync(sceneName, p_parameters);
        /// <summary>
        /// SceneLevelData loads through this path form. A full path such as
        /// Assets/Scenes/Forest.unity tells apart scenes that share a name.
        /// </summary>
        public AsyncOperation LoadSceneByPathAsynch(LoadSceneMode p_mode = LoadSceneMode.Single)
            => SceneManager.LoadSceneAsync(scenePath, p_mode);
        public AsyncOperation LoadSceneByPathAsynch(LoadSceneParameters p_parameters)
            => SceneManager.LoadSceneAsync(scenePath, p_parameters);
        /// <summary>
        /// Build-index loads only work when IsRegisteredInBuildSettings is true.
        /// </summary>
        public AsyncOperation LoadSceneByBuildIndexAsync(LoadSceneMode p_mode = LoadSceneMode.Single)
            => SceneManager.LoadSceneAsync(sceneBuildIndex, p_mode);
        public AsyncOperation LoadSceneByBuildIndexAsync(LoadSceneParameters p_parameters)
            => SceneManager.LoadSceneAsync(sceneBuildIndex, p_parameters);

        /// <summary>
        /// These start an async load but discard the AsyncOperation, so the caller cannot track
        /// progress or completion.
        /// </summary>
        public void LoadSceneByName(LoadSceneMode p_mode = LoadSceneMode.Single)
            => SceneManager.LoadSceneAsync(sceneName, p_mode);
        public void LoadSceneByPath(LoadSceneMode p_mode = LoadSceneMode.Single)
            => SceneManager.LoadSceneAsync(scenePath, p_mode);
        public void LoadSceneByBuildIndex(LoadSceneMode p_mode = LoadSceneMode.Single)
            => SceneManager.LoadSceneAsync(sceneBuildIndex, p_mode);
        
        /// <summary>
        /// If the scene cannot be unloaded, for example when it is not loaded, SceneManager returns
        /// null instead of an operation.
        /// </summary>
        public AsyncOperation UnloadSceneByNameAsynch()
            => SceneManager.UnloadSceneAsync(sceneName);
        public AsyncOperation UnloadSceneByNameAsynch(UnloadSceneOptions p_options)
            => SceneManager.UnloadSceneAsync(sceneName, p_options);
        public AsyncOperation UnloadSceneByPathAsynch()
            => SceneManager.UnloadSceneAsync(scenePath);
        public AsyncOperation UnloadSceneByPathAsynch(UnloadSceneOptions p_options)
            => SceneManager.UnloadSceneAsync(scenePath, p_options);
        public AsyncOperation UnloadSceneByBuildIndexAsync()
            => SceneManager.UnloadSceneAsync(sceneBuildIndex);
        public AsyncOperation UnloadSceneByBuildIndexAsync(UnloadSceneOptions p_options)
            => SceneManager.UnloadSceneAsync(sceneBuildIndex, p_options);

        public void OnAfterDeserialize()
        {
        }

        public void OnBeforeSerialize()
        {
        }

        #endregion
    }
}
