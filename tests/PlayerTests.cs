/*
 * Exercises the player controller in a hand-built level. NewGame creates the objects the player
 * reaches: the vault with one currency, the level manager, the game and audio managers, and then
 * the player. Every serialized reference is written through Set while the object is inactive, so
 * Unity's Awake and OnEnable see a complete setup when it is activated. The tests then move the
 * player in one of two ways: by simulated mouse drags on the joystick, or by setting its position
 * onto trigger boxes such as pumps, coins, lanes and zones. They advance time with EngineLoop.Run
 * and read private state back through Get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CAR;
using CAR.CharacterStates;
using CAR.Tools;
using DalbeNix.AudioManager;
using DalbeNix.CharacterController.Scripts.Runtime;
using DalbeNix.IncremenTool;
using DalbeNix.LevelManager;
using DalbeNix.LevelManager.Levels.Scenes;
using DalbeNix.UnlockZone;
using DalbeNix.Vault;
using PaintIn3D;
using Shapes;
using UnityDALTERO.PerfectZone;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static TestUtil;

public class PlayerTests
{
    /// <summary>
    /// These fields are assigned by NewGame, so every test calls it before using them.
    /// </summary>
    PlayerController player;
    CharacterStateManager states;
    Currency coin;

    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        // The child is made inactive before it is parented, so hidden parts such as the gauge, the
        // bar and the magnet stay hidden under the active player.
        go.SetActive(active);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // A fuel nozzle: its gun (hose and tip) shows while it is held.
    static FuelTool Nozzle(GameObject parent)
    {
        // The nozzle starts inactive and is activated only after _gunVisual and _joystick are set,
        // so its start-up code sees both references.
        var go = Child(parent, "Nozzle", false);
        var gun = Child(go, "Gun");
        Child(Child(gun, "Hose"), "Tip");
        var tool = go.AddComponent<FuelTool>();
        Set(tool, "_gunVisual", gun.transform);
        Set(tool, "_joystick", Child(go, "Stick"));
        go.SetActive(true);
        return tool;
    }

    // A level being played (vault, level, game, audio) and its player with joystick, states,
    // gauges and magnet, built as the scene holds them.
    void NewGame()
    {
        EngineLoop.Reset();
        // Each run gets a fresh persistent data path, so balances saved by one test cannot be
        // loaded by another.
        EngineLoop.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "player-tests-" + Guid.NewGuid()));
        coin = ScriptableObject.CreateInstance<Currency>();
        var vault = new GameObject("Vault");
        // The vault is activated only after items holds the coin, so the vault knows the currency
        // before it starts.
        vault.SetActive(false);
        vault.AddComponent<Vault>().items = new[] { coin };
        vault.SetActive(true);
        var level = ScriptableObject.CreateInstance<SceneLevelData>();
        Set(level, "<Level>k__BackingField", new GameObject("Level").AddComponent<TestLevel>());
        Set(new GameObject("Levels").AddComponent<LevelManager>(), "<ActiveLevelData>k__BackingField", level);
        // GameManager is added but disabled, so it exists for lookups and Unity never calls its
        // Update.
        new GameObject("Game").AddComponent<GameManager>().enabled = false;
        var audio = new GameObject("Audio");
        audio.SetActive(false);
        audio.AddComponent<AudioManager>().channelsData = new List<AudioManager.ChannelData>();
        audio.SetActive(true);

        var go = new GameObject("Player");
        go.SetActive(false);
        go.AddComponent<UnityEngine.CharacterController>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        player = go.AddComponent<PlayerController>();
        go.AddComponent<CharacterMover>();
        go.AddComponent<CharacterAnimator>();
        var noTool = go.AddComponent<NoToolState>();
        Set(go.AddComponent<ToolState>(), "_tool", Nozzle(go));
        states = go.AddComponent<CharacterStateManager>();
        // The state manager starts in NoToolState. The pump tests then expect it to switch to
        // ToolState and back.
        Set(states, "currentState", noTool);
        Set(states, "onStateChange", new UnityEvent<CharacterStateBase, CharacterStateBase>());
        // A speed of 5 is what the walk test checks, about 5 units in 1 s. The speed bonus doubles
        // it to 10 with _speedBonusRatio 2.
        player._speed = 5f;
        var gauge = Child(go, "Gauge", false);
        var ui = gauge.AddComponent<InteractionUI>();
        foreach (string disc in new[] { "_background", "_fillAmount", "_outside", "_inside", "circle" })
            Set(ui, disc, Child(gauge, disc).AddComponent<Disc>());
        Set(ui, "_slider", gauge.AddComponent<Slider>());
        Set(ui, "_fillAmountAngleMax", 360f);
        var bar = Child(go, "Bar", false);
        Set(bar.AddComponent<PressedInteractionUI>(), "_perfectZone", Child(bar, "Perfect", false));
        var magnet = Child(go, "Magnet", false);
        var reach = magnet.AddComponent<BoxCollider>();
        reach.isTrigger = true;
        // The magnet box is 8 × 2 × 8 around the player, so its half-width is 4 and a coin at x =
        // 3 lies inside it.
        reach.size = new Vector3(8, 2, 8);
        var money = ScriptableObject.CreateInstance<AudioData>();
        // 4410 samples at 44100 Hz make a 0.1 s clip.
        money.clip = AudioClip.Create("Money", 4410, 1, 44100, false);
        foreach (var (field, value) in new (string, object)[] { ("_characterStateManager", states), ("_joystick", InputTests.Joystick()),
            ("_canChangeLane", true), ("_painter", go.AddComponent<P3dPaintSphere>()), ("_mecanimAnimator", go.AddComponent<Animator>()),
            ("_account", new Vault.Account("player")), ("_interactionUI", ui), ("_interactionDelay", 0.5f),
            ("_pressedInteractionUI", bar.GetComponent<PressedInteractionUI>()), ("_useMoneyAudio", money),
            ("_magnetCollecter", magnet.AddComponent<MagnetCollecter>()), ("_magnetBonusDuration", 1f),
            ("_speedBonusVisuals", new GameObject[0]), ("_speedBonusRatio", 2f), ("_speedBonusDuration", 1f) })
            Set(player, field, value);
        go.SetActive(true);
        // One frame lets the freshly activated player run its start-up before a test acts.
        EngineLoop.Step(0.02f);
    }

    // A fuel pump whose nozzle puts the player in its ToolState.
    FuelToolBench Pump(float x)
    {
        var go = new GameObject("Pump");
        // The pump is built inactive for the same reason as the nozzle. Its 2 × 2 × 2 trigger
        // spans x ± 1, so a pump at 5 covers x 4 to 6.
        go.SetActive(false);
        go.transform.position = new Vector3(x, 0, 0);
        var trigger = go.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(2, 2, 2);
        var pump = go.AddComponent<FuelToolBench>();
        Set(pump, "_trigger", trigger);
        // The pump puts the player into that player's ToolState, so Pump must run after NewGame.
        Set(pump, "_characterState", player.GetComponent<ToolState>());
        Set(pump, "_toolData", Nozzle(go));
        go.SetActive(true);
        return pump;
    }

    T At<T>(Vector3 position) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.position = position;
        // The box keeps its default size of 1, so the object is reached only within 0.5 units of
        // its position.
        go.AddComponent<BoxCollider>().isTrigger = true;
        return go.AddComponent<T>();
    }

    CurrencyCollectible Coin(Vector3 position, int amount)
    {
        var pickup = At<CurrencyCollectible>(position);
        pickup.item = new Currency.Item(coin, amount);
        return pickup;
    }

    float Money => player.Account().Get(coin);

    /// <summary>
    /// The dictionary indexer throws if the animator never received ForwardSpeed, so reading it
    /// before any movement frame fails the test.
    /// </summary>
    float ForwardSpeed => (float)Get<Dictionary<int, object>>(player.SkinAnimator, "values")[Animator.StringToHash("ForwardSpeed")];

    static void Mouse(float x, float y, bool down)
    {
        // Each call sets the pointer and then runs exactly one 0.02 s frame.
        EngineLoop.SetMouse(new Vector3(x, y, 0), down);
        EngineLoop.Step(0.02f);
    }

    [Fact]
    public void JoystickWalksAndTurnsThePlayerAtItsSpeedWithTheRunAnimation()
    {
        NewGame();
        Mouse(200, 200, true);
        // After the press at (200, 200), 50 held frames at (300, 200) drag to the right for 50 ×
        // 0.02 = 1 s. At speed 5 that is at most 5 units, and the lower bound of 4.6 allows for
        // the first frames.
        for (int i = 0; i < 50; i++) Mouse(300, 200, true);
        Assert.InRange(player.transform.position.x, 4.6f, 5f);
        Assert.Equal(0f, player.transform.position.z, 3);
        Assert.True(Vector3.Dot(player.transform.forward, Vector3.right) > 0.99f);
        Assert.Equal(1f, ForwardSpeed);

        Mouse(300, 200, false);
        EngineLoop.Run(0.1f);
        Vector3 stop = player.transform.position;
        // The position sampled 0.1 s after release must not change over the next 0.2 s, so the
        // player stops instead of coasting.
        EngineLoop.Run(0.2f);
        Assert.Equal(stop, player.transform.position);
        Assert.Equal(0f, ForwardSpeed);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PumpToolIsTakenOnceTheGaugeFillsGoesBackOnLeavingAndTheNextPumpsIsTaken()
    {
        NewGame();
        var pump = Pump(5);
        var next = Pump(-5);
        var gauge = Get<InteractionUI>(player, "_interactionUI");

        player.transform.position = pump.transform.position;
        // With _interactionDelay at 0.5 s, the gauge is visible after 0.3 s but not yet full, and
        // no bench is taken.
        EngineLoop.Run(0.3f);
        Assert.True(gauge.gameObject.activeSelf);
        // 0.1 to 6.2 radians means the disc has started but is below the full 360°, about 6.28
        // rad.
        Assert.InRange(Get<Disc>(gauge, "_fillAmount").AngRadiansEnd, 0.1f, 6.2f);
        Assert.Null(player.CurrentToolBench);
        // After 0.6 s in total the delay has passed, so the gauge closes and the pump's nozzle
        // becomes the current tool.
        EngineLoop.Run(0.3f);
        Assert.False(gauge.gameObject.activeSelf);
        Assert.Same(pump, player.CurrentToolBench);
        Assert.Same(player, pump.Character);
        Assert.Same(pump.ToolData, player.CurrentState.Tool);
        Assert.IsType<ToolState>(states.CurrentState);

        player.transform.position = next.transform.position;
        // Within 0.1 s of leaving, the first pump is released and the state returns to
        // NoToolState. The next pump is then taken after its own 0.5 s delay.
        EngineLoop.Run(0.1f);
        Assert.Null(pump.Character);
        Assert.IsType<NoToolState>(states.CurrentState);
        EngineLoop.Run(0.5f);
        Assert.Same(next, player.CurrentToolBench);
        Assert.Same(next.ToolData, player.CurrentState.Tool);
        Assert.IsType<ToolState>(states.CurrentState);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PumpWalkedIntoWhileHoldingAToolLeavesTheHeldToolInHand()
    {
        NewGame();
        var pump = Pump(5);
        var next = Pump(6.5f);
        // The pump at 5 spans x 4 to 6 and the pump at 6.5 spans x 5.5 to 7.5. At x = 4.5 the
        // player is inside only the first pump.
        player.transform.position = new Vector3(4.5f, 0, 0);
        EngineLoop.Run(0.6f);
        Assert.Same(pump, player.CurrentToolBench);

        // At x = 5.8 the player is inside both pumps. The held tool must stay in hand, and no
        // gauge may open for the second pump.
        player.transform.position = new Vector3(5.8f, 0, 0);
        EngineLoop.Run(0.6f);
        Assert.Same(pump, player.CurrentToolBench);
        Assert.Null(next.Character);
        Assert.False(Get<InteractionUI>(player, "_interactionUI").gameObject.activeSelf);
    }

    // The finger is down before the interaction starts, as when the player walks in on the stick.
    [Fact]
    public void PressedInteractionFillsWhileTheFingerIsHeldAndReportsSuccess()
    {
        NewGame();
        var results = new List<(bool, bool)>();
        var bar = Get<PressedInteractionUI>(player, "_pressedInteractionUI");
        Mouse(200, 200, true);
        // The callback receives (success, perfect). The interaction expects the finger already
        // held when it starts, so no new press is needed.
        player.StartPressedInteraction(true, (success, perfect) => results.Add((success, perfect)));
        Assert.True(bar.gameObject.activeSelf);
        Assert.True(Get<GameObject>(bar, "_perfectZone").activeSelf);

        EngineLoop.Run(0.5f);
        Assert.Empty(results);
        Assert.False(player.CanMove);
        // Nothing is reported after 0.5 s, and one result arrives by 1.1 s. The player cannot move
        // while the bar fills.
        EngineLoop.Run(0.6f);
        Assert.Equal(new[] { (true, false) }, results);
        Assert.False(bar.gameObject.activeSelf);
        Assert.True(player.CanMove);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PressedInteractionReleasedEarlyFails(bool withPerfectZone)
    {
        NewGame();
        var results = new List<(bool, bool)>();
        int failures = 0;
        player.FillingUpFailEvent += () => failures++;
        player.StartPressedInteraction(withPerfectZone, (success, perfect) => results.Add((success, perfect)));
        Mouse(200, 200, true);
        EngineLoop.Run(0.3f);
        Mouse(200, 200, false);
        EngineLoop.Run(0.5f);

        // An early release without a perfect zone reports (false, false). With a perfect zone,
        // nothing is reported and FillingUpFailEvent fires once instead.
        Assert.Equal(withPerfectZone ? new (bool, bool)[0] : new[] { (false, false) }, results);
        Assert.Equal(withPerfectZone ? 1 : 0, failures);
        Assert.False(Get<PressedInteractionUI>(player, "_pressedInteractionUI").gameObject.activeSelf);
        Assert.True(player.CanMove);
    }

    // The gauge hidden and shown again before its fade-out ends stays shown, at its alpha.
    [Fact]
    public void GaugeShownAgainDuringItsFadeOutStaysShown()
    {
        // The gauge is built on its own, without NewGame, because only its fade is under test.
        EngineLoop.Reset();
        var go = new GameObject("Gauge");
        go.SetActive(false);
        var gauge = go.AddComponent<CircleGaugeUI>();
        var discs = new[] { Child(go, "_background").AddComponent<Disc>(), Child(go, "_fillAmount").AddComponent<Disc>() };
        Set(gauge, "_background", discs[0]);
        Set(gauge, "_fillAmount", discs[1]);
        Set(gauge, "_fadeDuration", 0.2f);
        go.SetActive(true);
        gauge.SetActive(true);
        EngineLoop.Run(0.3f);
        gauge.SetActive(false);
        // Hiding starts a 0.2 s fade. Showing again 0.1 s in, halfway through, must cancel it, so
        // both discs end active at alpha 1.
        EngineLoop.Run(0.1f);
        gauge.SetActive(true);
        EngineLoop.Run(0.3f);
        Assert.All(discs, disc => Assert.True(disc.gameObject.activeSelf && disc.Color.a == 1f));
    }

    [Fact]
    public void PickupsGoToThePlayersAccountWhichPaysTheUnlockZoneItStandsIn()
    {
        NewGame();
        var pickup = Coin(new Vector3(3, 0, 0), 10);
        var go = new GameObject("Zone");
        go.SetActive(false);
        go.transform.position = new Vector3(-5, 0, 0);
        go.AddComponent<BoxCollider>().isTrigger = true;
        var zone = go.AddComponent<UnlockZone>();
        // The zone's account gets its own stats object, separate from the player's account.
        Set(zone, "_account", new Vault.Account("zone") { stats = ScriptableObject.CreateInstance<IncrementalStat>() });
        var price = ScriptableObject.CreateInstance<UnlockConditionsByPriceData>();
        price.SetConditions(UnlockConditionsByPriceData.ConditionsFlowType.ByLevels,
            new[] { new UnlockConditionsByPriceData.LevelPriceConditions { Prices = new[] { new Vault.SimplePrice(coin, 10) } } });
        Set(zone, "_unlockConditionsData", price);
        Set(zone, "_events", new UnlockZone.InspectorEvents { EventZoneUnlocked = new UnityEvent<bool>(), EventCurrentConditionSuccess = new UnityEvent<UnlockZone>() });
        Set(zone, "_triggerDelay", 0.2f);
        Set(zone, "_autoInteraction", true);
        go.SetActive(true);

        player.transform.position = pickup.transform.position;
        EngineLoop.Run(0.1f);
        Assert.Equal(10, Money);
        player.transform.position = go.transform.position;
        // The zone waits _triggerDelay 0.2 s and then pays automatically because _autoInteraction
        // is true. 0.5 s covers both the wait and the transfer.
        EngineLoop.Run(0.5f);
        Assert.True(zone.IsUnlocked);
        Assert.True(player.CanMove);
        Assert.Equal(0, Money);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SpeedBonusDoublesTheWalkUntilItExpires()
    {
        NewGame();
        Mouse(200, 200, true);
        Mouse(300, 200, true);
        // The finger is still held, so the player keeps walking right while the bonus lasts.
        player.BonusSpeed();
        EngineLoop.Run(0.5f);
        Assert.Equal(10f, player.Speed);
        float x = player.transform.position.x;
        EngineLoop.Run(0.5f);
        // At the doubled speed of 10, 0.5 s covers about 5 units, allowing 4.8 to 5.1.
        Assert.InRange(player.transform.position.x - x, 4.8f, 5.1f);

        // By 1.2 s the 1 s bonus has ended, so speed is back to 5. The run animation stays at 1
        // because the finger is still down.
        EngineLoop.Run(0.2f);
        Assert.Equal(5f, player.Speed);
        Assert.Equal(1f, ForwardSpeed);
    }

    [Fact]
    public void MagnetPullsPickupsToThePlayerUntilItExpires()
    {
        NewGame();
        Coin(new Vector3(3, 0, 0), 5);
        player.BonusMagnet();
        EngineLoop.Run(0.5f);
        Assert.Equal(5, Money);

        // By 1.1 s the 1 s magnet has ended, so a coin at the same x = 3 is no longer pulled and
        // stays where it was placed.
        EngineLoop.Run(0.6f);
        var late = Coin(new Vector3(3, 0, 0), 5);
        EngineLoop.Run(0.5f);
        Assert.Equal(new Vector3(3, 0, 0), late.transform.position);
        Assert.Equal(5, Money);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LanePortalMakesItTheCurrentLaneWithEnterAndExitEvents()
    {
        NewGame();
        var lane = At<Lane>(new Vector3(0, 0, 5));
        var heard = new List<string>();
        player.AddOnEnterLaneListener(l => heard.Add("enter " + l.name));
        player.AddOnExitLaneListener(l => heard.Add("exit " + l.name));

        player.transform.position = lane.transform.position;
        EngineLoop.Run(0.1f);
        Assert.Same(lane, player.CurrentLane);
        player.transform.position = Vector3.zero;
        // Leaving the lane fires the exit event but keeps it as CurrentLane, so the lane stays
        // current until another one is entered.
        EngineLoop.Run(0.1f);
        Assert.Same(lane, player.CurrentLane);
        Assert.Equal(new[] { "enter Lane", "exit Lane" }, heard);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
