/*
 * Builds each menu screen from runtime prefabs whose private fields are filled through TestUtil.
 * Each screen is shown with a MenuManager, then the simulated clock is advanced with
 * EngineLoop.Run and text, gauges, scales and visibility are checked at chosen moments. Objects
 * whose fields must be in place before their startup code runs are created inactive, filled, then
 * activated. Every test begins with EngineLoop.Reset, so objects and time from an earlier test do
 * not carry over. The default show and hide transitions last 0.1 s each, which is why most tests
 * run 0.2 s after Show, a click or Back before checking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalbeNix.AudioManager;
using DalbeNix.LevelManager;
using DalbeNix.LevelManager.Levels.LevelSequences;
using DalbeNix.LevelManager.Levels.Scenes;
using DalbeNix.Menus;
using DalbeNix.Menus.Animations;
using DalbeNix.Menus.Transitions;
using DalbeNix.Menus.Utils;
using DalbeNix.Vault;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    /// <summary>
    /// Creates an animation-settings asset of type T, sets its _duration, then sets each named
    /// field in order; a pair that also names "_duration" would overwrite the duration argument.
    /// </summary>
    static T Settings<T>(float duration, params (string, object)[] fields) where T : AnimationSettings
    {
        var settings = ScriptableObject.CreateInstance<T>();
        TestUtil.Set(settings, "_duration", duration);
        foreach (var (field, value) in fields) TestUtil.Set(settings, field, value);
        return settings;
    }

    /// <summary>
    /// A scale animation from 1 to 1 only takes time: used as a transition, it delays show and hide
    /// by the given duration without resizing the menu.
    /// </summary>
    static ScaleSettings Still(float duration) => Settings<ScaleSettings>(duration, ("_from", 1f), ("_to", 1f));

    // As the scene holds it: the menu prefabs, and show and hide transitions of 0.1 s.
    static MenuManager Manager(params GameObject[] prefabs)
    {
        var go = new GameObject("MenuManager");
        // The object stays inactive until its fields are set, so the manager's Awake, run on
        // SetActive(true), already sees the prefab list and both transitions.
        go.SetActive(false);
        var manager = go.AddComponent<MenuManager>();
        manager.UseScreenSpaceCamera = false;
        TestUtil.Set(manager, "_menusPrefabs", new List<GameObject>(prefabs));
        // Each default transition, in and out, gets its own AnimationTransition wrapping a 0.1 s
        // still scale.
        foreach (string field in new[] { "_defaultTransitionIn", "_defaultTransitionOut" })
        {
            var transition = ScriptableObject.CreateInstance<AnimationTransition>();
            TestUtil.Set(transition, "_animation", Still(0.1f));
            TestUtil.Set(manager, field, transition);
        }
        go.SetActive(true);
        return manager;
    }

    /// <summary>
    /// The prefab root carries a RectTransform and the menu component T, and is named after T, e.g.
    /// "MenuStart".
    /// </summary>
    static GameObject Prefab<T>() where T : Menu => EngineLoop.CreatePrefab(typeof(T).Name, typeof(RectTransform), typeof(T));

    // A part under the prefab (its other components first), set in the menu's field when one is named.
    static C Part<C>(GameObject prefab, string field, params Type[] before) where C : Component
    {
        // RectTransform comes first, then the extra types, then C, and Distinct drops repeats.
        // Part<RectTransform> therefore builds a single RectTransform, and
        // Part<InputDownOverGraphic>(…, typeof(Image)) gives RectTransform, Image,
        // InputDownOverGraphic.
        var types = new[] { typeof(RectTransform) }.Concat(before).Append(typeof(C)).Distinct().ToArray();
        // The part is named after the field, or after the type when the field is null, as for the
        // UiCollect part.
        C part = EngineLoop.CreatePrefab(field ?? typeof(C).Name, types).GetComponent<C>();
        part.transform.SetParent(prefab.transform);
        // With a null field the part is only parented under the prefab and not assigned to any
        // menu field.
        if (field != null) TestUtil.Set(prefab.GetComponent<Menu>(), field, part);
        return part;
    }

    /// <summary>
    /// Reads the menu's private field as a Component and invokes the onClick of the Button on that
    /// same object, as a user's click would; the field's object must carry a Button.
    /// </summary>
    static void Click(Menu menu, string field) => TestUtil.Get<Component>(menu, field).GetComponent<Button>().onClick.Invoke();

    // Three scene levels in the build, each scene getting its SceneLevel as content; the first is loaded.
    static LevelManager Levels()
    {
        // Registers the three scene paths in build order, so their build indices 0, 1 and 2 match
        // the sceneBuildIndex values set below.
        EngineLoop.SetBuildScenes("Assets/Scenes/Level1.unity", "Assets/Scenes/Level2.unity", "Assets/Scenes/Level3.unity");
        // Every scene loaded from here on, reloads included, gets a new "Level" object holding a
        // TestLevel; the handler is not removed here.
        SceneManager.sceneLoaded += (scene, mode) => new GameObject("Level").AddComponent<TestLevel>();
        var levels = new List<SceneLevelData>();
        for (int i = 0; i < 3; i++)
        {
            var reference = new SceneReference();
            // Name, path and build index of each reference agree: for i = 1 they are "Level2",
            // "Assets/Scenes/Level2.unity" and 1.
            foreach (var (field, value) in new (string, object)[] { ("sceneName", $"Level{i + 1}"), ("scenePath", $"Assets/Scenes/Level{i + 1}.unity"), ("sceneBuildIndex", i) })
                TestUtil.Set(reference, field, value);
            levels.Add(ScriptableObject.CreateInstance<SceneLevelData>());
            TestUtil.Set(levels[i], "m_sceneReference", reference);
        }
        var sequence = ScriptableObject.CreateInstance<SceneLevelSequence>();
        TestUtil.Set(sequence, "m_levels", levels);
        var manager = new GameObject("LevelManager").AddComponent<LevelManager>();
        TestUtil.Set(manager, "m_levelSequence", sequence);
        TestUtil.Set(manager, "m_sceneSetupMode", LevelManager.ESceneSetupMode.REMOVE_UNUSED_SCENE);
        // Loads level index 0, then advances 0.1 s so the load is under way before the caller
        // reads CurrentLevel.
        manager.LoadLevel(0);
        EngineLoop.Run(0.1f);
        return manager;
    }

    // An audio manager whose "SFX" channel holds that sound; returns the channel's source.
    static AudioSource Sound(string name)
    {
        var data = ScriptableObject.CreateInstance<AudioData>();
        data.name = name;
        // A one-second mono clip: 44100 samples at 44100 Hz.
        data.clip = AudioClip.Create(name, 44100, 1, 44100, false);
        data.channel = Channels.GetWithName("SFX");
        var go = new GameObject("AudioManager");
        // Built inactive so channelsData is in place when the AudioManager starts; the source
        // returned is the first AudioSource found under its object.
        go.SetActive(false);
        go.AddComponent<AudioManager>().channelsData = new List<AudioManager.ChannelData>
            { new AudioManager.ChannelData { name = "SFX", maxAudioSources = 1, audioDataList = new List<AudioData> { data } } };
        go.SetActive(true);
        return go.GetComponentInChildren<AudioSource>();
    }

    [Fact]
    public void CurrencyInfoCountsUpAndBouncesAndCountsACollectOnceItsIconsFlewFromTheWorldPoint()
    {
        EngineLoop.Reset();
        // The MainCamera tag lets the world point given to Refresh be projected onto the screen.
        new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
        GameObject prefab = Prefab<MenuCurrencyInfo>();
        Part<TextMeshProUGUI>(prefab, "_valueText");
        Part<RectTransform>(prefab, "_bounceTransform");
        // The curve rises from 0 to 1 at its middle and falls back to 0. The bounce therefore
        // peaks half-way and ends at the starting scale, which the later check for a scale of 1
        // relies on.
        var bump = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        TestUtil.Set(prefab.GetComponent<Menu>(), "_bouncerAnimation", Settings<BounceSettings>(0.2f, ("_amount", 0.5f), ("_curve", bump)));
        Part<RectTransform>(prefab, "_collectStart");
        Part<RectTransform>(prefab, "_collectTarget").position = new Vector3(100f, 1800f, 0f);
        Part<UiCollect>(prefab, null, typeof(Canvas));
        var coin = ScriptableObject.CreateInstance<UiCollectData>();
        // Collect step 10 and duration 0.3 s: a gain of 30 is sent as 30 / 10 = 3 icons.
        foreach (var (field, value) in new (string, object)[] { ("_prefab", EngineLoop.CreatePrefab("Coin", typeof(RectTransform), typeof(UiCollectObject))), ("_collectStep", 10), ("_duration", 0.3f) })
            TestUtil.Set(coin, field, value);
        TestUtil.Set(prefab.GetComponent<Menu>(), "_collectData", coin);

        MenuCurrencyInfo menu = Manager(prefab).Show<MenuCurrencyInfo>();
        Assert.Same(menu, MenuCurrencyInfo.Instance);
        TMP_Text text = TestUtil.Get<TMP_Text>(menu, "_valueText");
        RectTransform bouncer = TestUtil.Get<RectTransform>(menu, "_bounceTransform");
        // SetInstantly sets 10 with no animation, so the count toward 50 starts from a known
        // number.
        menu.SetInstantly(10f);
        menu.Refresh(50f);
        EngineLoop.Run(0.25f);
        // 0.25 s in, the text shows a whole number strictly between the old and new values.
        Assert.InRange(int.Parse(text.text), 11, 49);
        EngineLoop.Run(0.3f);
        Assert.Equal("50", text.text);
        // By 0.55 s the count has reached 50 and the bouncer is still enlarged past 1.1; another
        // 0.3 s brings it back to 1 to three decimals.
        Assert.True(bouncer.localScale.x > 1.1f);
        EngineLoop.Run(0.3f);
        Assert.Equal(1f, bouncer.localScale.x, 3);

        menu.Refresh(80f, new Vector3(0f, 0f, 10f));
        Vector3 start = TestUtil.Get<RectTransform>(menu, "_collectStart").position;
        // The world point (0, 0, 10) lies straight ahead of the default camera, so it projects to
        // the screen centre, (540, 960), where the collect starts.
        Assert.Equal((540f, 960f), ((float)Math.Round(start.x), (float)Math.Round(start.y)));
        EngineLoop.Run(0.1f);
        // 80 − 50 = 30 at a step of 10 gives the three icons; inactive ones are counted too.
        Assert.Equal(3, menu.GetComponentsInChildren<UiCollectObject>(true).Length);
        // The value stays at 50 while the icons fly and reaches 80 only once they arrive, within
        // the next second.
        Assert.Equal("50", text.text);
        EngineLoop.Run(1f);
        Assert.Equal("80", text.text);
    }

    [Fact]
    public void StartScreenHidesOnItsButtonOrOnAPressAsItsInputTypeSays()
    {
        EngineLoop.Reset();
        GameObject prefab = Prefab<MenuStart>();
        Part<Button>(prefab, "_button");
        Part<InputDownOverGraphic>(prefab, "_inputDown", typeof(Image));
        MenuManager manager = Manager(prefab);
        MenuStart menu = manager.Show<MenuStart>();
        // hidden counts OnHideEnd calls, one per completed hide.
        int hidden = 0;
        menu.events.OnHideEnd.AddListener(() => hidden++);
        EngineLoop.Run(0.2f);
        Assert.Same(menu, MenuStart.Instance);

        // Before _inputType is changed, holding the mouse down leaves the menu open; the button
        // click is what hides it.
        EngineLoop.SetMouse(Vector3.zero, true);
        EngineLoop.Run(0.2f);
        Assert.True(menu.IsOpen);
        Click(menu, "_button");
        EngineLoop.Run(0.2f);
        Assert.False(menu.gameObject.activeSelf);
        Assert.Equal(1, hidden);

        // Switched to OnDown, the button click leaves the menu open and a mouse press hides it,
        // giving the second hide end.
        TestUtil.Set(menu, "_inputType", MenuStart.EInputType.OnDown);
        // The mouse is released first, so the later SetMouse(…, true) is a new press.
        EngineLoop.SetMouse(Vector3.zero, false);
        // Shows the same instance again; menu and its listener still refer to it.
        manager.Show<MenuStart>();
        EngineLoop.Run(0.2f);
        Click(menu, "_button");
        EngineLoop.Run(0.2f);
        Assert.True(menu.IsOpen);
        EngineLoop.SetMouse(Vector3.zero, true);
        EngineLoop.Run(0.2f);
        Assert.Equal(2, hidden);
    }

    [Fact]
    public void DefeatRetriesTheLevelVictoryLoadsTheNextOne()
    {
        EngineLoop.Reset();
        GameObject defeat = Prefab<MenuDefeat>(), victory = Prefab<MenuVictory>();
        Part<MenuButton>(defeat, "_button", typeof(Button));
        Part<MenuButton>(victory, "_button", typeof(Button));
        MenuManager manager = Manager(defeat, victory);
        LevelManager levels = Levels();

        // The level current before the retry; after the retry, Unity's == null shows that it was
        // destroyed.
        var played = levels.CurrentLevel;
        MenuDefeat lost = manager.Show<MenuDefeat>();
        EngineLoop.Run(0.2f);
        Click(lost, "_button");
        EngineLoop.Run(0.3f);
        Assert.Equal(Menu.States.Hidden, lost.State);
        // Retrying reloads level 0: a new, activated level with index 0 is current.
        Assert.True(played == null);
        Assert.Equal(0, levels.ActiveLevelData.Index);
        Assert.True(levels.CurrentLevel.IsActivated);

        MenuVictory won = manager.Show<MenuVictory>();
        EngineLoop.Run(0.2f);
        Click(won, "_button");
        EngineLoop.Run(0.3f);
        Assert.Equal(Menu.States.Hidden, won.State);
        // The victory button moves on to level index 1.
        Assert.Equal(1, levels.ActiveLevelData.Index);
    }

    [Fact]
    public void LevelProgressShowsItsLevelAndFillsItsGaugeAndInGameHidesOnBack()
    {
        EngineLoop.Reset();
        GameObject progress = Prefab<MenuLevelProgress>(), inGame = Prefab<InGameMenu>();
        Part<TextMeshProUGUI>(progress, "_levelInfoText");
        Part<Image>(progress, "_fillMask");
        // With the format "Level {0}", Setup(3) writes "Level 3".
        TestUtil.Set(progress.GetComponent<Menu>(), "_levelStringFormat", "Level {0}");
        Part<VaultDrawer>(inGame, "_vaultDrawer");
        MenuManager manager = Manager(progress, inGame);

        MenuLevelProgress bar = manager.Show<MenuLevelProgress>();
        bar.Setup(3);
        Assert.Equal("Level 3", TestUtil.Get<TMP_Text>(bar, "_levelInfoText").text);
        Image fill = TestUtil.Get<Image>(bar, "_fillMask");
        bar.Refresh(0.6f);
        EngineLoop.Run(0.07f);
        // 0.07 s into the gauge animation toward 0.6, the fill is part-way; by 0.17 s it is 0.6 to
        // three decimals.
        Assert.InRange(fill.fillAmount, 0.05f, 0.55f);
        EngineLoop.Run(0.1f);
        Assert.Equal(0.6f, fill.fillAmount, 3);

        InGameMenu hud = manager.Show<InGameMenu>();
        EngineLoop.Run(0.2f);
        // InGameMenu.Instance exposes the VaultDrawer part built under the prefab.
        Assert.Same(hud.GetComponentInChildren<VaultDrawer>(), InGameMenu.Instance.VaultDrawer);
        // Back hides the top menu, the in-game one, and leaves the progress menu shown earlier
        // open.
        manager.Back();
        EngineLoop.Run(0.2f);
        Assert.False(hud.gameObject.activeSelf);
        Assert.True(bar.IsOpen);
    }

    [Fact]
    public void AutoAdCountsDownPlaysTheAdSoundSpinsTheCoinAndCloses()
    {
        EngineLoop.Reset();
        AudioSource sound = Sound("Advertisement");
        var coin = new GameObject("Coin");
        // The coin starts inactive. The SpinCoinController holding it must show it during the
        // countdown and hide it once the menu has closed.
        coin.SetActive(false);
        TestUtil.Set(new GameObject("Spinner").AddComponent<SpinCoinController>(), "_coin", coin);
        GameObject prefab = Prefab<AutoAdsMenu>();
        Part<TextMeshProUGUI>(prefab, "m_timer");
        AutoAdsMenu menu = Manager(prefab).Show<AutoAdsMenu>();

        // Init(2) starts a two-second countdown: the timer reads "2" at once and the ad sound is
        // already playing.
        menu.Init(2);
        Assert.Equal("2", TestUtil.Get<TMP_Text>(menu, "m_timer").text);
        Assert.True(sound.isPlaying);
        EngineLoop.Run(0.5f);
        Assert.True(coin.activeSelf);
        // At 1.9 s the menu is still open; the 2 s count and the 0.1 s hide transition both fall
        // before 2.3 s, when it is inactive.
        EngineLoop.Run(1.4f);
        Assert.True(menu.IsOpen);
        EngineLoop.Run(0.4f);
        Assert.False(menu.gameObject.activeSelf);
        Assert.False(coin.activeSelf);
    }

    [Fact]
    public void FpsShowsTheRateOfTheWindowJustMeasured()
    {
        EngineLoop.Reset();
        GameObject prefab = Prefab<MenuFps>();
        Part<TextMeshProUGUI>(prefab, "_fpsText");
        MenuFps menu = Manager(prefab).Show<MenuFps>();
        TMP_Text text = TestUtil.Get<TMP_Text>(menu, "_fpsText");

        // Frames of 0.02 s for 0.52 s give 1 / 0.02 = 50 fps, then frames of 0.04 s give 25. The
        // text shows the window just measured, not an average over both runs.
        EngineLoop.Run(0.52f, 0.02f);
        Assert.Equal("50", text.text);
        EngineLoop.Run(0.52f, 0.04f);
        Assert.Equal("25", text.text);
    }

    [Fact]
    public void CurrencyObjectFliesToItsTargetThenCallsBack()
    {
        EngineLoop.Reset();
        var coin = new GameObject("Coin").AddComponent<CurrencyObject>();
        TestUtil.Set(coin, "_moveDuration", 0.5f);
        // A linear curve over 0.5 s from x 0 to x 100 puts the coin at about x 50 after 0.25 s.
        TestUtil.Set(coin, "_moveCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        CurrencyObject landed = null;

        coin.Move(Vector3.zero, new Vector3(100f, 0f, 0f), c => landed = c);
        EngineLoop.Run(0.25f);
        Assert.InRange(coin.transform.localPosition.x, 40f, 60f);
        // At the half-way point the scale is about 1.5 and the callback has not run; it receives
        // the coin itself once the 0.5 s move ends.
        Assert.InRange(coin.transform.localScale.x, 1.4f, 1.6f);
        Assert.Null(landed);
        EngineLoop.Run(0.3f);
        Assert.Same(coin, landed);
    }
}
