// Stand-in for Unity's SceneManager. Scenes are not written: a scene of the build list (set by the
// host with EngineLoop.SetBuildScenes) loads as an empty scene on a later frame, then sceneLoaded is
// raised, where the host builds its content (objects made during that event belong to the new
// scene). Unloading destroys the scene's objects. A Single load unloads every other scene first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static string[] s_buildScenes = new string[0];
        // Each pending operation runs once a later frame comes; it returns false to wait longer.
        static readonly List<(int frame, Func<bool> run)> s_pending = new List<(int, Func<bool>)>();

        static SceneManager()
        {
            EngineLoop.OnFrame += RunPending;
            EngineLoop.OnReset += () =>
            {
                s_buildScenes = new string[0];
                s_pending.Clear();
                sceneLoaded = null;
                sceneUnloaded = null;
            };
        }

        public static Scene GetActiveScene() => EngineLoop.ActiveScene;

        public static Scene GetSceneByName(string name) => EngineLoop.LoadedScenes.FirstOrDefault(s => s.name == name);
        public static Scene GetSceneByPath(string scenePath) => EngineLoop.LoadedScenes.FirstOrDefault(s => s.path == scenePath);
        public static Scene GetSceneByBuildIndex(int buildIndex) => EngineLoop.LoadedScenes.FirstOrDefault(s => s.buildIndex == buildIndex);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
            => Load(Array.FindIndex(s_buildScenes, p => p == sceneName || Path.GetFileNameWithoutExtension(p) == sceneName), sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => LoadSceneAsync(sceneName, parameters.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneBuildIndex, null, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneParameters parameters) => Load(sceneBuildIndex, null, parameters.loadSceneMode);

        public static AsyncOperation UnloadSceneAsync(string sceneName)
            => Unload(EngineLoop.LoadedScenes.FirstOrDefault(s => s.name == sceneName || s.path == sceneName));
        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) => UnloadSceneAsync(sceneName);
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex, UnloadSceneOptions options) => UnloadSceneAsync(sceneBuildIndex);

        static AsyncOperation Load(int buildIndex, string sceneName, LoadSceneMode mode)
        {
            if (buildIndex < 0 || buildIndex >= s_buildScenes.Length)
            {
                Debug.LogError(sceneName != null
                    ? $"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings."
                    : $"Cannot load scene: invalid build index {buildIndex}.");
                return null;
            }

            var operation = new AsyncOperation();
            string path = s_buildScenes[buildIndex];
            s_pending.Add((Time.frameCount, () =>
            {
                if (!operation.allowSceneActivation)
                {
                    operation.progress = 0.9f;
                    return false;
                }
                if (mode == LoadSceneMode.Single)
                    foreach (Scene old in EngineLoop.LoadedScenes) Destroy(old);

                Scene scene = EngineLoop.CreateScene(Path.GetFileNameWithoutExtension(path), path, buildIndex);
                Scene active = EngineLoop.ActiveScene;
                // During sceneLoaded the new scene is the active one, even for an Additive load,
                // so GetActiveScene inside a handler returns it. Unity keeps the previous active
                // scene for additive loads. Afterwards the old scene is made active again, unless
                // a handler changed the active scene or the old scene is no longer loaded.
                EngineLoop.SetActiveScene(scene);
                try { sceneLoaded?.Invoke(scene, mode); }
                catch (Exception e) { EngineLoop.Report(e); }
                if (mode == LoadSceneMode.Additive && EngineLoop.ActiveScene == scene && active.isLoaded) EngineLoop.SetActiveScene(active);
                operation.Complete();
                return true;
            }));
            return operation;
        }

        static AsyncOperation Unload(Scene scene)
        {
            // Any valid scene is unloaded here, even the last loaded one, which leaves no scene
            // loaded. Unity instead refuses to unload the last loaded scene and returns null.
            if (!scene.IsValid()) return null;

            var operation = new AsyncOperation();
            s_pending.Add((Time.frameCount, () =>
            {
                Destroy(scene);
                operation.Complete();
                return true;
            }));
            return operation;
        }

        static void Destroy(Scene scene)
        {
            EngineLoop.DestroyScene(scene);
            try { sceneUnloaded?.Invoke(scene); }
            catch (Exception e) { EngineLoop.Report(e); }
        }

        static void RunPending()
        {
            foreach (var pending in s_pending.ToArray())
                if (pending.frame < Time.frameCount && pending.run())
                    s_pending.Remove(pending);
        }
    }
}
