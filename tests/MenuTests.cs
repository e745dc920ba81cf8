/*
 * Tests menus driven by MenuManager, along with the screen Transitioner and MenuButton, on a
 * simulated engine loop. Menus come from prefabs holding a RectTransform and a Menu subclass, and
 * the manager finds them by class. ShopMenu and PauseMenu therefore exist only as two distinct
 * types. Each test builds a manager with scale transitions of 0.5 s, then shows, hides or unloads
 * menus. It advances time past those transitions before asserting on state, scale, the input
 * blocker or the camera stack.
 */
using System.Collections.Generic;
using System.IO;
using DalbeNix.Menus;
using DalbeNix.Menus.Animations;
using DalbeNix.Menus.Transitions;
using DalbeNix.Menus.Utils;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

public class ShopMenu : Menu { }
public class PauseMenu : Menu { }

public class MenuTests
{
    /// <summary>
    /// A scale animation asset from from to to over duration, with its fields set by name.
    /// </summary>
    static ScaleSettings Scale(float from, float to, float duration = 0.5f)
    {
        var settings = ScriptableObject.CreateInstance<ScaleSettings>();
        foreach (var (field, value) in new (string, object)[] { ("_duration", duration), ("_from", from), ("_to", to) })
            TestUtil.Set(settings, field, value);
        return settings;
    }

    /// <summary>
    /// Wraps a scale animation in an AnimationTransition, used as the manager's default in or out.
    /// </summary>
    static Transition Transition(float from, float to)
    {
        var transition = ScriptableObject.CreateInstance<AnimationTransition>();
        TestUtil.Set(transition, "_animation", Scale(from, to));
        return transition;
    }

    /// <summary>
    /// setup runs on the prefab's menu before any instance exists, so what it sets is carried into
    /// each instance Unity makes from it.
    /// </summary>
    static GameObject Prefab<T>(System.Action<T> setup = null) where T : Menu
    {
        GameObject prefab = EngineLoop.CreatePrefab(typeof(T).Name, typeof(RectTransform), typeof(T));
        setup?.Invoke(prefab.GetComponent<T>());
        return prefab;
    }

    // As the scene holds it: the prefabs and the default transitions (grow 0 to 1, shrink 1 to 0,
    // 0.5 s each) serialized before Awake.
    static MenuManager Manager(params GameObject[] prefabs)
    {
        var go = new GameObject("MenuManager");
        go.SetActive(false);
        var manager = go.AddComponent<MenuManager>();
        // Off by default so managers need no screen-space camera; the camera test turns it on
        // after activation.
        manager.UseScreenSpaceCamera = false;
        TestUtil.Set(manager, "_menusPrefabs", new List<GameObject>(prefabs));
        TestUtil.Set(manager, "_defaultTransitionIn", Transition(0f, 1f));
        TestUtil.Set(manager, "_defaultTransitionOut", Transition(1f, 0f));
        go.SetActive(true);
        return manager;
    }

    /// <summary>
    /// Counts as blocked only when the flag and the blocker object agree.
    /// </summary>
    static bool BlockerUp(MenuManager manager) => manager.IsBlocked && TestUtil.Get<GameObject>(manager, "blocker").activeSelf;

    [Fact]
    public void ManagerLoadsAMenuByClassAndShowsAndHidesItWithItsTransitionsWhileInputIsBlocked()
    {
        EngineLoop.Reset();
        MenuManager manager = Manager(Prefab<ShopMenu>());
        // A created menu starts hidden and inactive, and that first hide raises OnHideEnd, which
        // is why one later Hide brings the count to 2.
        ShopMenu menu = manager.CreateManagedMenu<ShopMenu>();
        int shown = 0, hidden = 0;
        menu.events.OnShowEnd.AddListener(() => shown++);
        menu.events.OnHideEnd.AddListener(() => hidden++);
        EngineLoop.Run(1f);
        Assert.Equal(Menu.States.Hidden, menu.State);
        Assert.False(menu.gameObject.activeSelf);

        bool done = false;
        // At 0.3 s the default 0 to 1 transition is partway with input blocked; by 0.8 s the scale
        // is 1 and the blocker is down.
        menu.Show(() => done = true, false);
        EngineLoop.Run(0.3f);
        Assert.True(menu.IsOpening && BlockerUp(manager));
        Assert.InRange(menu.transform.localScale.x, 0.1f, 0.9f);
        EngineLoop.Run(0.5f);
        Assert.True(done && menu.IsOpen && shown == 1);
        Assert.Equal(Vector3.one, menu.transform.localScale);
        Assert.False(BlockerUp(manager));

        menu.Hide();
        EngineLoop.Run(1f);
        Assert.Equal(Menu.States.Hidden, menu.State);
        Assert.False(menu.gameObject.activeSelf);
        Assert.Equal(2, hidden);
    }

    [Fact]
    public void ShowByClassThenBackAndHideAllMenus()
    {
        EngineLoop.Reset();
        MenuManager manager = Manager(Prefab<ShopMenu>(), Prefab<PauseMenu>());
        ShopMenu shop = manager.Show<ShopMenu>();
        PauseMenu pause = manager.Show<PauseMenu>();
        EngineLoop.Run(1f);
        // Back hides the top menu, Pause, and leaves Shop open beneath it.
        manager.Back();
        EngineLoop.Run(1f);
        Assert.True(shop.IsOpen);
        Assert.Equal(Menu.States.Hidden, pause.State);

        manager.Show<PauseMenu>();
        EngineLoop.Run(1f);
        bool allHidden = false;
        manager.HideAllMenus(() => allHidden = true);
        EngineLoop.Run(1f);
        Assert.True(allHidden);
        // Hidden menus stay known to the manager: both are listed as hidden and none as shown.
        Assert.Empty(manager.ShownOrAlmostMenus);
        Assert.Equal(2, manager.HiddenOrAlmostMenus.Count);
    }

    [Fact]
    public void SequenceShowsTheNextMenuWhenThePreviousHides()
    {
        EngineLoop.Reset();
        MenuManager manager = Manager(Prefab<ShopMenu>(), Prefab<PauseMenu>());
        ShopMenu shop = manager.CreateManagedMenu<ShopMenu>();
        PauseMenu pause = manager.CreateManagedMenu<PauseMenu>();
        EngineLoop.Run(1f);
        // Queued menus show one at a time: Pause waits until Shop has hidden.
        manager.AddInSequence<ShopMenu>();
        manager.AddInSequence<PauseMenu>();
        manager.PlayMenusSequence();
        EngineLoop.Run(1f);
        Assert.True(shop.IsOpen && !pause.IsShownOrAlmost);

        shop.Hide();
        // 1.5 s covers Shop's 0.5 s hide plus Pause's 0.5 s show.
        EngineLoop.Run(1.5f);
        Assert.True(pause.IsOpen);
    }

    [Fact]
    public void UnloadWaitsForTheTransitionOfAnAnimatedMenuAndTheManagerForgetsIt()
    {
        EngineLoop.Reset();
        // Shop's prefab gets a MenuAnimationBase; the asserts show its unload waits for the hide,
        // while Pause is gone within 0.2 s.
        MenuManager manager = Manager(Prefab<ShopMenu>(m => m.gameObject.AddComponent<MenuAnimationBase>()), Prefab<PauseMenu>());
        ShopMenu shop = manager.Show<ShopMenu>();
        PauseMenu pause = manager.Show<PauseMenu>();
        EngineLoop.Run(1f);

        shop.Hide();
        manager.UnloadMenu(shop);
        manager.UnloadMenu(pause);
        EngineLoop.Run(0.2f);
        Assert.True(shop != null && pause == null);
        // The manager drops the menu from lookups as soon as the unload is requested, even while
        // the menu still exists.
        Assert.Null(manager.GetMenu<ShopMenu>());
        EngineLoop.Run(1f);
        Assert.True(shop == null);

        // Hiding what was unloaded: nothing is left to hide.
        bool hidden = false;
        // With nothing left, HideAllMenus calls back right away and Back does nothing, and neither
        // raises an exception.
        manager.HideAllMenus(() => hidden = true);
        manager.Back();
        Assert.True(hidden);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ShowingAMenuWhileItHidesStopsTheHide()
    {
        EngineLoop.Reset();
        MenuManager manager = Manager(Prefab<ShopMenu>());
        ShopMenu menu = manager.Show<ShopMenu>();
        EngineLoop.Run(1f);
        int hideEnds = 0;
        menu.events.OnHideEnd.AddListener(() => hideEnds++);

        menu.Hide(() => hideEnds++);
        EngineLoop.Run(0.3f);
        // Showing mid-hide cancels the hide: neither the listener nor the hide callback runs, and
        // the menu ends open at scale 1 with input unblocked.
        menu.Show(null, false);
        EngineLoop.Run(1f);
        Assert.True(menu.IsOpen && menu.gameObject.activeSelf && !manager.IsBlocked);
        Assert.Equal(Vector3.one, menu.transform.localScale);
        Assert.Equal(0, hideEnds);
    }

    [Fact]
    public void AShowAtStartMenuAppearsWhenLoadedAndVisibilityReturnsToOriginOnHide()
    {
        EngineLoop.Reset();
        // ShowAtStart opens Shop on creation without a Show call, and MenuVisibility is expected
        // to return it to its origin when hidden.
        MenuManager manager = Manager(Prefab<ShopMenu>(m => { m.basics.ShowAtStart = true; m.gameObject.AddComponent<MenuVisibility>(); }), Prefab<PauseMenu>());
        ShopMenu shop = manager.CreateManagedMenu<ShopMenu>();
        PauseMenu pause = manager.CreateManagedMenu<PauseMenu>();
        EngineLoop.Run(1f);
        Assert.True(shop.IsOpen);
        Assert.Equal(Menu.States.Hidden, pause.State);

        shop.transform.localPosition = new Vector3(500f, 0f, 0f);
        shop.Hide();
        // Checked immediately after Hide, before any time passes, so the reset must be
        // synchronous.
        Assert.Equal(Vector3.zero, shop.transform.localPosition);
    }

    [Fact]
    public void MenusAreFoundByTheTagsOfTheTagFile()
    {
        EngineLoop.Reset();
        string path = Path.Combine(Application.persistentDataPath, "menutags.arp");
        Directory.CreateDirectory(Application.persistentDataPath);
        // The tag names in this file map to bits in file order, trimmed: bit 0 showOnStart, bit 1
        // popup, bit 2 shop. 0b101 gives Shop showOnStart and shop, and 0b010 gives Pause popup.
        File.WriteAllText(path, "showOnStart, popup ,shop");
        try
        {
            MenuManager manager = Manager(Prefab<ShopMenu>(m => m.Tags = 0b101), Prefab<PauseMenu>(m => m.Tags = 0b010));
            ShopMenu shop = manager.CreateManagedMenu<ShopMenu>();
            PauseMenu pause = manager.CreateManagedMenu<PauseMenu>();
            Assert.Equal(new[] { "shop", "showOnStart" }, shop.TagsList);
            Assert.Equal(new[] { shop }, manager.MenusWithTag("shop"));
            // A list query returns menus that match any of the tags.
            Assert.Equal(new Menu[] { shop, pause }, manager.MenusWithTag(new List<string> { "popup", "showOnStart" }));
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void AScreenSpaceMenuStacksTheScreenSpaceCameraAsAnOverlayOfTheMainCamera()
    {
        EngineLoop.Reset();
        Camera main = new GameObject("Main", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
        Camera camera = new GameObject("ScreenSpace", typeof(RectTransform), typeof(Camera), typeof(ScreenSpaceCamera)).GetComponent<Camera>();
        MenuManager manager = Manager(Prefab<ShopMenu>(m => m.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera),
            Prefab<PauseMenu>(m => m.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera));
        manager.UseScreenSpaceCamera = true;

        ShopMenu shop = manager.Show<ShopMenu>();
        EngineLoop.Run(1f);
        // The first screen-space menu makes the main camera Base and puts the screen-space camera
        // on its stack as an Overlay.
        Assert.Equal(CameraRenderType.Base, main.GetUniversalAdditionalCameraData().renderType);
        Assert.Equal(CameraRenderType.Overlay, camera.GetUniversalAdditionalCameraData().renderType);
        Assert.Contains(camera, main.GetUniversalAdditionalCameraData().cameraStack);

        // A second one while the first is open stacks nothing more; the camera leaves with the last.
        PauseMenu pause = manager.Show<PauseMenu>();
        EngineLoop.Run(1f);
        Assert.Single(main.GetUniversalAdditionalCameraData().cameraStack);
        pause.Hide();
        EngineLoop.Run(1f);
        Assert.Contains(camera, main.GetUniversalAdditionalCameraData().cameraStack);
        shop.Hide();
        EngineLoop.Run(1f);
        Assert.Empty(main.GetUniversalAdditionalCameraData().cameraStack);
    }

    [Fact]
    public void TransitionerClosesAndOpensTheScreenThroughTheFaderAndTheSizeAnimator()
    {
        // The same close and open cycle runs once per mode, with a fresh loop each time.
        foreach (Transitioner.EMode mode in new[] { Transitioner.EMode.ColorFade, Transitioner.EMode.SpriteMask })
        {
            EngineLoop.Reset();
            var transitioner = new GameObject("Transitioner", typeof(RectTransform)).AddComponent<Transitioner>();
            AnimationCurve linear = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            // Linear curves and 0.5 s each way, so closing is unfinished at 0.3 s and done by 0.8
            // s.
            foreach (var (field, value) in new (string, object)[] { ("_mode", mode), ("_closeDuration", 0.5f), ("_openDuration", 0.5f), ("_closeCurve", linear), ("_openCurve", linear) })
                TestUtil.Set(transitioner, field, value);
            var fader = new GameObject("Fader", typeof(RectTransform), typeof(CanvasGroup), typeof(Image)).AddComponent<UiFader>();
            var sizer = new GameObject("Mask", typeof(RectTransform)).AddComponent<UiSizeAnimator>();
            var background = new GameObject("Background", typeof(RectTransform), typeof(Image));
            foreach (GameObject child in new[] { fader.gameObject, sizer.gameObject, background })
                child.transform.SetParent(transitioner.transform);
            TestUtil.Set(fader, "_background", fader.GetComponent<Image>());
            TestUtil.Set(sizer, "_background", background.GetComponent<Image>());
            TestUtil.Set(sizer, "_spriteImage", sizer.GetComponent<Image>());
            TestUtil.Set(sizer, "_fullSize", new Vector2(800f, 600f));
            RectTransform mask = (RectTransform)sizer.transform;

            bool closed = false, opened = false;
            transitioner.Close(() => closed = true);
            EngineLoop.Run(0.3f);
            Assert.False(closed);
            EngineLoop.Run(0.5f);
            // ColorFade closes by bringing the fader's alpha to 1; SpriteMask closes by shrinking
            // the mask to zero size.
            Assert.True(closed && (mode == Transitioner.EMode.ColorFade ? fader.CanvasGroup.alpha == 1f : mask.sizeDelta == Vector2.zero));

            transitioner.Open(() => opened = true);
            EngineLoop.Run(0.8f);
            // Opening deactivates the fader in ColorFade mode; in SpriteMask mode it restores the
            // mask to its full 800 by 600.
            Assert.True(opened && (mode == Transitioner.EMode.ColorFade ? !fader.gameObject.activeSelf : mask.sizeDelta == new Vector2(800f, 600f)));
        }
    }

    [Fact]
    public void MenuButtonPlaysItsClickAnimationThenRaisesClicked()
    {
        EngineLoop.Reset();
        var go = new GameObject("Button", typeof(RectTransform), typeof(Button));
        go.SetActive(false);
        var menuButton = go.AddComponent<MenuButton>();
        // The click animation scales from 1 to 1.2 over 0.3 s.
        TestUtil.Set(menuButton, "_clickAnimation", Scale(1f, 1.2f, 0.3f));
        go.SetActive(true);
        int clicks = 0;
        menuButton.Clicked += () => clicks++;

        // Clicked is raised only after the animation ends: not by 0.2 s, once by 0.5 s, with the
        // scale left at 1.2.
        go.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.2f);
        Assert.Equal(0, clicks);
        EngineLoop.Run(0.3f);
        Assert.Equal(1, clicks);
        Assert.Equal(1.2f, go.transform.localScale.x, 3);
    }
}
