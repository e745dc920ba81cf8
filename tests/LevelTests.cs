/*
 * Tests the level manager, scene references, remote config and render settings on a simulated
 * engine loop. Each test builds its objects with private fields written through TestUtil by name.
 * It then advances time with EngineLoop.Run or Step and asserts on the scene and component state
 * that results. Host must run before any scene loads, because its sceneLoaded handler is what puts
 * a level component into each loaded scene. The level fixtures use build indices 1 and 2 to match
 * the build list Host registers, where Main takes index 0.
 */
using System.Collections.Generic;
using System.Reflection;
using DalbeNix.LevelManager;
using DalbeNix.LevelManager.Levels.LevelSequences;
using DalbeNix.LevelManager.Levels.Scenes;
using DalbeNix.RemoteConfigs;
using DalbeNix.RenderSettings;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests
{
    // Build list and host: each loaded scene gets a SceneLevel on a root object, as its content.
    static void Host()
    {
        EngineLoop.Reset();
        // The order of these paths fixes the build indices that Reference and Levels hard-code:
        // Main 0, Level1 1, Level2 2.
        EngineLoop.SetBuildScenes("Assets/Scenes/Main.unity", "Assets/Scenes/Level1.unity", "Assets/Scenes/Level2.unity");
        SceneManager.sceneLoaded += (scene, mode) => new GameObject("Level").AddComponent<TestLevel>();
    }

    /// <summary>
    /// Writes the reference's three private fields directly, so name, path and index need not agree
    /// with the build list, as the missing-scene test shows with index -1.
    /// </summary>
    static SceneReference Reference(string name, int index)
    {
        var reference = new SceneReference();
        TestUtil.Set(reference, "sceneName", name);
        TestUtil.Set(reference, "scenePath", $"Assets/Scenes/{name}.unity");
        TestUtil.Set(reference, "sceneBuildIndex", index);
        return reference;
    }

    /// <summary>
    /// Two fresh level assets pointing at Level1 and Level2; i + 1 skips build index 0, which
    /// belongs to Main.
    /// </summary>
    static SceneLevelData[] Levels()
    {
        var levels = new SceneLevelData[2];
        for (int i = 0; i < 2; i++)
        {
            levels[i] = ScriptableObject.CreateInstance<SceneLevelData>();
            TestUtil.Set(levels[i], "m_sceneReference", Reference("Level" + (i + 1), i + 1));
        }
        return levels;
    }

    /// <summary>
    /// Puts the given levels into a new sequence and hands it to a new LevelManager; loop decides
    /// whether loading past the last level wraps to the start. Under REMOVE_UNUSED_SCENE the tests
    /// expect the previous level scene to unload when the next one loads.
    /// </summary>
    static LevelManager Manager(SceneLevelData[] levels, bool loop = false)
    {
        var sequence = ScriptableObject.CreateInstance<SceneLevelSequence>();
        TestUtil.Set(sequence, "m_levels", new List<SceneLevelData>(levels));
        TestUtil.Set(sequence, "m_loop", loop);
        var manager = new GameObject("LevelManager").AddComponent<LevelManager>();
        TestUtil.Set(manager, "m_levelSequence", sequence);
        TestUtil.Set(manager, "m_sceneSetupMode", LevelManager.ESceneSetupMode.REMOVE_UNUSED_SCENE);
        return manager;
    }

    [Fact]
    public void LevelsLoadInSequenceAndRestartFromTheSavedOne()
    {
        Host();
        var levels = Levels();
        var manager = Manager(levels);
        int loaded = 0;
        manager.LevelLoadedEvent.AddListener(() => loaded++);

        // Another scene that loads first does not set up the level.
        SceneManager.LoadSceneAsync("Main", LoadSceneMode.Additive);
        // With no saved level yet, choosing and loading is expected to settle on the first level.
        manager.ChooseLevelOnStart();
        manager.TryLoadLastLevel();
        EngineLoop.Run(0.1f);
        Assert.Empty(EngineLoop.Exceptions);
        // Exactly one load event: Main finishing its load first must not count as a level load.
        Assert.Equal(1, loaded);
        Assert.Same(levels[0], manager.ActiveLevelData);
        Assert.True(manager.CurrentLevel.IsActivated);
        Assert.Equal(manager.CurrentLevel.gameObject.scene, SceneManager.GetSceneByName("Level1"));

        // From the first level, Index + 1 must reach levels[1], as the next assert checks.
        manager.LoadLevel(manager.ActiveLevelData.Index + 1);
        EngineLoop.Run(0.1f);
        Assert.Equal(2, loaded);
        Assert.Same(levels[1], manager.ActiveLevelData);
        Assert.False(SceneManager.GetSceneByName("Level1").IsValid());

        // Restart: the level scene and the manager are gone, the save stays.
        SceneManager.UnloadSceneAsync("Level2");
        Object.Destroy(manager.gameObject);
        EngineLoop.Run(0.1f);
        // New assets and a new manager, so only the saved progress carries over into the restart.
        var restarted = Manager(Levels());
        restarted.ChooseLevelOnStart();
        restarted.TryLoadLastLevel();
        // The second request must not load the level again: afterwards only one level is loaded
        // and it is Level2.
        restarted.TryLoadLastLevel();
        EngineLoop.Run(0.1f);
        Assert.Equal(1, restarted.ActiveLevelData.Index);
        Assert.Single(restarted.GetAllLoadedLevelData());
        Assert.True(SceneManager.GetSceneByName("Level2").isLoaded);
    }

    [Fact]
    public void PastTheEndASequenceStopsOrWraps()
    {
        Host();
        var stops = Manager(Levels());
        // Index 2 is one past the end of a two-level sequence; without loop nothing becomes active
        // and no level scene loads.
        stops.LoadLevel(2);
        EngineLoop.Run(0.1f);
        Assert.Null(stops.ActiveLevelData);
        Assert.False(SceneManager.GetSceneByName("Level1").IsValid());

        Object.Destroy(stops.gameObject);
        // Object.Destroy is deferred to the end of the frame, so one step lets the old manager go
        // before the next one is built.
        EngineLoop.Step(0.02f);
        var wraps = Manager(Levels(), loop: true);
        // With loop on, index 2 brings back the first level's scene while the active data reports
        // Index 2.
        wraps.LoadLevel(2);
        EngineLoop.Run(0.1f);
        Assert.Equal(2, wraps.ActiveLevelData.Index);
        Assert.True(SceneManager.GetSceneByName("Level1").isLoaded);
    }

    [Fact]
    public void SceneReferenceLoadsAndUnloadsByNamePathAndIndex()
    {
        Host();
        var reference = Reference("Level2", 2);
        // Loading by name and then finding by path must reach the same scene; its root object is
        // the one Host's handler added.
        reference.LoadSceneByNameAsynch(LoadSceneMode.Additive);
        EngineLoop.Step(0.02f);
        Assert.True(reference.GetSceneByPath().isLoaded);
        Assert.NotNull(reference.Scene.GetRootGameObjects()[0].GetComponent<SceneLevel>());

        // Unloading by path and then finding by build index, and in the second pass loading by
        // index and unloading by name, shows all three keys address one scene.
        var unload = reference.UnloadSceneByPathAsynch();
        EngineLoop.Step(0.02f);
        Assert.True(unload.isDone);
        Assert.False(reference.GetSceneByBuildInex().IsValid());

        reference.LoadSceneByBuildIndexAsync(LoadSceneMode.Additive);
        EngineLoop.Step(0.02f);
        reference.UnloadSceneByNameAsynch();
        EngineLoop.Step(0.02f);
        Assert.False(reference.Scene.IsValid());
    }

    [Fact]
    public void AMissingSceneNameLoadsNothing()
    {
        Host();
        int loads = 0;
        SceneManager.sceneLoaded += (scene, mode) => loads++;
        // A name that is not in the build list makes the load return null instead of an operation,
        // and no sceneLoaded event fires.
        Assert.Null(Reference("Missing", -1).LoadSceneByNameAsynch(LoadSceneMode.Additive));
        EngineLoop.Step(0.02f);
        Assert.Equal(0, loads);
    }

    /// <summary>
    /// Restores the static fields the tests change, so each test starts from 120 and 10 as its
    /// baseline values.
    /// </summary>
    static void Defaults()
    {
        RemoteSettingsKey.autoAdsEnable = false;
        RemoteSettingsKey.autoAdsEvery = 120;
        RemoteSettingsKey.checkAdsAvailablityEvery = 10f;
    }

    // Inactive until the test has set its fields and fetched values.
    static RemoteConfigMaster Master()
    {
        Defaults();
        var go = new GameObject("RemoteConfigMaster");
        go.SetActive(false);
        var master = go.AddComponent<RemoteConfigMaster>();
        // With initializeAtStart set, activation alone triggers the fetch and apply; the tests
        // make no explicit call.
        TestUtil.Set(master, "initializeAtStart", true);
        return master;
    }

    [Fact]
    public void RemoteConfigAppliesFetchedValuesAtStart()
    {
        EngineLoop.Reset();
        // Stored values are strings that get converted to each field's type: "30" to int, "2.5" to
        // float.
        RemoteSettings.SetString("autoAdsEvery", "30");
        RemoteSettings.SetString("checkAdsAvailablityEvery", "2.5");
        var master = Master();
        int fetched = 0;
        // Registered before activation, so the callback fires exactly once when the fetch
        // completes in the first step.
        master.WhenRemoteConfigFetched(() => fetched++);
        master.gameObject.SetActive(true);
        EngineLoop.Step(0.02f);

        Assert.Equal(1, fetched);
        Assert.Equal(30, RemoteSettingsKey.autoAdsEvery);
        Assert.Equal(2.5f, RemoteSettingsKey.checkAdsAvailablityEvery);
        // autoAdsEnable had no stored value, so its field value false is expected to be written
        // back; reading it with a default of true therefore gives false.
        Assert.False(RemoteSettings.GetBool("autoAdsEnable", true));
    }

    [Fact]
    public void RemoteConfigResetsToItsSavedValue()
    {
        EngineLoop.Reset();
        Defaults();
        RemoteSettings.SetInt("autoAdsEvery", 60);
        // The type name comes from Type.ToString, as in System.Int32, and the target is the static
        // field autoAdsEvery.
        var config = new RemoteConfig("autoAdsEvery", typeof(int).ToString(), "60", typeof(RemoteSettingsKey).GetField("autoAdsEvery"));
        // SetValue changes only the field; the stored 60 stays, and the reset brings it back and
        // returns true.
        config.SetValue("45");
        Assert.Equal(45, RemoteSettingsKey.autoAdsEvery);
        Assert.True(config.ResetToPlayerPrefValue());
        Assert.Equal(60, RemoteSettingsKey.autoAdsEvery);

        // A string field that is still null takes its saved value too.
        RemoteSettings.SetString("text", "saved");
        // s_text is private and static, hence the NonPublic lookup; its default value is passed as
        // null.
        var text = new RemoteConfig("text", typeof(string).ToString(), null, typeof(LevelTests).GetField(nameof(s_text), BindingFlags.Static | BindingFlags.NonPublic));
        Assert.True(text.ResetToPlayerPrefValue());
        Assert.Equal("saved", s_text);
    }

    static string s_text;

    [Fact]
    public void AConfigValueThatDoesNotConvertKeepsTheField()
    {
        EngineLoop.Reset();
        // A stored value that cannot be parsed as an int.
        RemoteSettings.SetString("autoAdsEvery", "often");
        var master = Master();
        master.gameObject.SetActive(true);
        EngineLoop.Step(0.02f);

        // The field keeps its Defaults value of 120, and the stored key is deleted rather than
        // kept.
        Assert.Equal(120, RemoteSettingsKey.autoAdsEvery);
        Assert.False(RemoteSettings.HasKey("autoAdsEvery"));
    }

    [Fact]
    public void RenderSettingAppliesItsPresetAtStart()
    {
        EngineLoop.Reset();
        var data = ScriptableObject.CreateInstance<RenderSettingData>();
        // Only ambient mode, sky color and reflection bounces are set; the fog asserts below check
        // the values that result for fields left at their defaults.
        var environment = new RenderSettingData.Environment { ambientMode = UnityEngine.Rendering.AmbientMode.Flat, ambientSkyColor = Color.red, reflectionBounces = 2 };
        TestUtil.Set(data, "environment", environment);
        var go = new GameObject("RenderSetting");
        go.SetActive(false);
        var setting = go.AddComponent<RenderSetting>();
        TestUtil.Set(setting, "renderSettingsData", data);
        // Set while the object is inactive, so the preset is applied on activation during the
        // first step.
        TestUtil.Set(setting, "applyAtStart", true);
        go.SetActive(true);
        EngineLoop.Step(0.02f);

        Assert.Equal(UnityEngine.Rendering.AmbientMode.Flat, RenderSettings.ambientMode);
        Assert.Equal(Color.red, RenderSettings.ambientSkyColor);
        Assert.Equal(2, RenderSettings.reflectionBounces);
        Assert.Equal(FogMode.Exponential, RenderSettings.fogMode);
        Assert.Equal(0.005f, RenderSettings.fogDensity);
    }
}
