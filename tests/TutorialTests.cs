/*
 * Covers the settings toggle, the FTUE steps that unlock zones, the tutorial arrows of the
 * washing, painting and repair stations, and progress kept across restarts. NewWorld points the
 * persistent data path at a fresh temporary folder and loads the Vault save from it. Each test
 * therefore starts with an empty save, while objects rebuilt within a test read what earlier ones
 * saved. NewTutorial builds three unlock zones costing 10 coins each and an FTUEManager over them;
 * Pay walks a hero onto a zone and away. The last tests boot the full game with Play.Boot, walk
 * the player along set paths and check where the arrow points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CAR;
using CAR.Tools;
using Cinemachine;
using DalbeNix.CameraManager;
using DalbeNix.Core;
using DalbeNix.Core.Save;
using DalbeNix.IncremenTool;
using DalbeNix.UnlockZone;
using DalbeNix.Vault;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class TutorialTests
{
    static SettingToggle NewToggle(Sprite on, Sprite off)
    {
        var go = new GameObject("Sound");
        go.SetActive(false);
        go.AddComponent<Image>();
        var toggle = go.AddComponent<SettingToggle>();
        TestUtil.Set(toggle, "enabledSprite", on);
        TestUtil.Set(toggle, "disabledSprite", off);
        go.SetActive(true);
        return toggle;
    }

    [Fact]
    public void SettingToggleSwitchesStateSpriteAndEventsAndKeepsTheState()
    {
        EngineLoop.Reset();
        Sprite on = new Sprite { name = "on" }, off = new Sprite { name = "off" };
        var toggle = NewToggle(on, off);
        var heard = new List<string>();
        toggle.onToggle += v => heard.Add("toggle " + v);
        toggle.onEnable += () => heard.Add("enable");
        toggle.onDisable += () => heard.Add("disable");
        // A new toggle with no saved state starts enabled.
        Assert.True(toggle.Enabled);

        toggle.GetComponent<Button>().onClick.Invoke();
        Assert.False(toggle.Enabled);
        Assert.Equal(off, toggle.GetComponent<Image>().sprite);
        toggle.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(on, toggle.GetComponent<Image>().sprite);
        // Each click raises onDisable or onEnable first, then onToggle with the new state.
        Assert.Equal(new[] { "disable", "toggle False", "enable", "toggle True" }, heard);

        // The off state outlives the object: a toggle built after the destroy starts disabled with
        // the off sprite.
        toggle.SetState(false);
        Object.Destroy(toggle.gameObject);
        // Object.Destroy takes effect at the end of the frame, so one step runs before the new
        // toggle is built.
        EngineLoop.Step(0.02f);
        var again = NewToggle(on, off);
        Assert.False(again.Enabled);
        Assert.Equal(off, again.GetComponent<Image>().sprite);
    }

    static readonly Vector3 Away = new Vector3(0, 0, 50);
    Currency coin;

    void NewWorld()
    {
        EngineLoop.Reset();
        // A new folder per test, so no save from an earlier test is read.
        EngineLoop.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "tuto-tests-" + Guid.NewGuid()));
        // The Vault data is loaded from that folder before the Vault object starts.
        Vault.data = DataManager.Get<Vault.VaultSaveData>(SaveType.Json, GameInfo.Name + "_Data");
        var go = new GameObject("Vault");
        go.SetActive(false);
        coin = ScriptableObject.CreateInstance<Currency>();
        // The coin currency is the only vault item, and every zone below is priced in it.
        go.AddComponent<Vault>().items = new[] { coin };
        go.SetActive(true);
    }

    UnlockZone NewZone(string name, float x)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = new Vector3(x, 0, 0);
        go.AddComponent<BoxCollider>().isTrigger = true;
        var zone = go.AddComponent<UnlockZone>();
        // Each zone has its own account, named after the zone.
        TestUtil.Set(zone, "_account", new Vault.Account(name) { stats = ScriptableObject.CreateInstance<IncrementalStat>() });
        var data = ScriptableObject.CreateInstance<UnlockConditionsByPriceData>();
        // One level, priced at 10 coins.
        data.SetConditions(UnlockConditionsByPriceData.ConditionsFlowType.ByLevels, new[] { new UnlockConditionsByPriceData.LevelPriceConditions { Prices = new[] { new Vault.SimplePrice(coin, 10) } } });
        TestUtil.Set(zone, "_unlockConditionsData", data);
        TestUtil.Set(zone, "_events", new UnlockZone.InspectorEvents { EventZoneUnlocked = new UnityEvent<bool>(), EventCurrentConditionSuccess = new UnityEvent<UnlockZone>() });
        go.SetActive(true);
        return zone;
    }

    // Step 0: zone A; step 1: zones B and C (each paid once), step 1 with its own camera.
    FTUEManager NewTutorial(out UnlockZone[] zones, CinemachineVirtualCamera cam = null)
    {
        // Zones at x 5, 10 and 15, so standing on one never touches another.
        zones = new[] { NewZone("A", 5), NewZone("B", 10), NewZone("C", 15) };
        var go = new GameObject("FTUE");
        go.SetActive(false);
        var ftue = go.AddComponent<FTUEManager>();
        // LevelNeeded 1: a condition is met once its zone reaches level 1.
        FTUEManager.UnlockZoneCondition Cond(UnlockZone z) => new FTUEManager.UnlockZoneCondition { UnlockZone = z, LevelNeeded = 1 };
        TestUtil.Set(ftue, "_steps", new[] {
            new FTUEManager.Step { Conditions = new[] { Cond(zones[0]) } },
            new FTUEManager.Step { Conditions = new[] { Cond(zones[1]), Cond(zones[2]) } } });
        // Step 0 has no camera; step 1 uses cam, which may also be null.
        TestUtil.Set(ftue, "_cams", new[] { null, cam });
        TestUtil.Set(ftue, "_autoStart", true);
        // 1 s before the camera moves, and 1 s after the step's zones are shown.
        TestUtil.Set(ftue, "_delayBeforeCamMvt", 1f);
        TestUtil.Set(ftue, "_delayAfterDisplayUnlockZone", 1f);
        go.SetActive(true);
        // One step lets the tutorial start and hide the zones of later steps.
        EngineLoop.Step(0.02f);
        return ftue;
    }

    static void Pay(Component hero, UnlockZone zone)
    {
        // The tests rely on 0.5 s on the zone to pay it; 0.1 s away takes the hero out of the
        // trigger before the next Pay.
        hero.transform.position = zone.transform.position;
        EngineLoop.Run(0.5f);
        hero.transform.position = Away;
        EngineLoop.Run(0.1f);
    }

    static ManagedCamera Cam(string name, Vector3 position, bool current = false)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        var managed = go.AddComponent<ManagedVirtualCamera>();
        TestUtil.Set(managed, "cinemachineVirtualCameraBase", go.AddComponent<CinemachineVirtualCamera>());
        // Only the player camera becomes current at Awake.
        TestUtil.Set(managed, "setCurrentAtAwake", current);
        go.SetActive(true);
        return managed;
    }

    [Fact]
    public void TutorialShowsEachStepZoneAfterTheLastIsPaidWithTheCameraAndDoesNotStartOnceFinished()
    {
        NewWorld();
        var manager = new GameObject("Main Camera").AddComponent<CameraManager>();
        TestUtil.Set(manager, "camera", manager.GetComponent<Camera>());
        TestUtil.Set(manager, "defaultTransition", DalbeNix.CameraManager.Transition.Create(0.2f));
        ManagedCamera stepCam = Cam("StepCam", new Vector3(10, 5, 0)), playerCam = Cam("PlayerCam", Vector3.zero, true);
        var ftue = NewTutorial(out UnlockZone[] zones, stepCam.virtualCamera);
        // A hero with 100 coins, enough for all three 10-coin zones, waiting at Away.
        var hero = UnlockZoneTests.NewHero(coin, Away, 100);
        // At the start only step 0's zone is shown.
        Assert.Equal(new[] { true, false, false }, zones.Select(z => z.gameObject.activeSelf));
        Assert.Equal(0, ftue.CurrentStep);

        Pay(hero, zones[0]);
        Assert.Equal(1, ftue.CurrentStep);
        // Right after A is paid the step advances, but B stays hidden through the delays.
        Assert.False(zones[1].gameObject.activeSelf);
        EngineLoop.Run(0.8f);
        // 0.8 s later the step camera is current and both zones of step 1 are shown; after 1 s
        // more the player camera is back.
        Assert.Equal(stepCam, manager.CurrentManagedCamera);
        Assert.True(zones[1].gameObject.activeSelf && zones[2].gameObject.activeSelf);
        EngineLoop.Run(1f);
        Assert.Equal(playerCam, manager.CurrentManagedCamera);

        Pay(hero, zones[1]);
        Pay(hero, zones[2]);
        // Both zones paid: step 2, past the last step.
        Assert.Equal(2, ftue.CurrentStep);
        Object.Destroy(ftue.gameObject);
        foreach (var z in zones) Object.Destroy(z.gameObject);
        EngineLoop.Step(0.02f);
        // A tutorial rebuilt on the finished save hides no zone.
        NewTutorial(out zones);
        Assert.All(zones, z => Assert.True(z.gameObject.activeSelf));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RestartResumesAtTheSavedStepAndConditions()
    {
        NewWorld();
        new GameObject("Main Camera").AddComponent<CameraManager>();
        var ftue = NewTutorial(out UnlockZone[] zones);
        var hero = UnlockZoneTests.NewHero(coin, Away, 100);
        Pay(hero, zones[0]);
        // Waits out step 1's delays before paying B.
        EngineLoop.Run(1f);
        Pay(hero, zones[1]);
        Object.Destroy(ftue.gameObject);
        foreach (var z in zones) Object.Destroy(z.gameObject);
        EngineLoop.Step(0.02f);

        ftue = NewTutorial(out zones);
        Assert.Equal(1, ftue.CurrentStep);
        // In step 1, B's condition is met and C's is not; A stays shown and C is still to pay.
        Assert.Equal(new[] { true, false }, ftue.GetResultArray(1));
        Assert.True(zones[0].gameObject.activeSelf && zones[2].gameObject.activeSelf);
        Pay(hero, zones[2]);
        Assert.Equal(2, ftue.CurrentStep);
    }

    // A tutorial on the lane, its arrow a child of it, started.
    static T Tuto<T>(PlayerController player, Lane lane, ToolBench[] benches, Action<T> set = null) where T : TutoSequence
    {
        // Built inactive and filled, then one step lets the sequence start.
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var tuto = go.AddComponent<T>();
        var arrow = new GameObject("Arrow").AddComponent<TutoArrow>();
        arrow.transform.SetParent(go.transform);
        foreach (var (field, value) in new (string, object)[] { ("_tutoArrow", arrow), ("_player", player), ("_lane", lane), ("_toolBenches", benches) })
            TestUtil.Set(tuto, field, value);
        set?.Invoke(tuto);
        go.SetActive(true);
        EngineLoop.Step(0.02f);
        return tuto;
    }

    static TutoArrow Arrow(TutoSequence tuto) => TestUtil.Get<TutoArrow>(tuto, "_tutoArrow");

    // The game as it starts on a new profile: the tutorial's first step is the washing station's
    // first lane, whose zone the player stands on; its next, the fuel station's zone. The washing
    // tutorial waits for the first car, then points at the sponge bench, the car, the jet's bench
    // (the sponge put back), the car, its money, the fuel station's zone; the next car changes nothing.
    [Fact]
    public void ANewProfilePlaysTheTutorialsFirstStepsWhichResumeAfterARestart()
    {
        // One save folder for both boots, so the second boot reads what the first saved.
        string save = Path.Combine(Path.GetTempPath(), "tuto-tests-" + Guid.NewGuid());
        PlayerController player = Play.Boot(0, save);
        var fuel = Object.FindObjectOfType<FuelStation>();
        // The new profile is already on step 1, with the fuel main lane's zone shown and its
        // bottom lane's hidden.
        Assert.Equal(1, Object.FindObjectOfType<FTUEManager>().CurrentStep);
        Assert.True(fuel.MainLane.RevenueZone.gameObject.activeSelf);
        Assert.False(fuel.BottomLane.RevenueZone.gameObject.activeSelf);
        // The base washing tutorial, not a subclass such as the painting one.
        TutoSequence tuto = Object.FindObjectsOfType<TutoSequence>().Single(t => t.GetType() == typeof(TutoSequence));
        // No arrow until a car parks.
        Assert.False(Arrow(tuto).gameObject.activeSelf);

        // 2.5 s brings the first car to the washing lane's stand.
        EngineLoop.Run(2.5f);
        Lane lane = Object.FindObjectOfType<WashingStation>().MainLane;
        Car car = lane.CurrentCar;
        Transform sponge = lane.GetComponentInChildren<SpongeToolBench>().transform, jet = lane.GetComponentInChildren<WaterJetToolBench>().transform;
        Vector3 start = player.transform.position, stand = lane.GetParkingPos(), money = lane.GetComponentInChildren<VaultCollectibleStack>().transform.position;
        Assert.True(lane.CarIsParked && Arrow(tuto).gameObject.activeSelf);
        Assert.Same(sponge, Arrow(tuto).Target);
        // The player walks around to the sponge bench; once there, the arrow moves to the car.
        Play.Walk((start.x - 2f, start.z), (start.x - 2f, sponge.position.z - 4.5f), (sponge.position.x, sponge.position.z - 4.5f), (sponge.position.x, sponge.position.z));
        EngineLoop.Run(0.5f);
        Assert.Same(car.transform, Arrow(tuto).Target);
        // Along the car's left, then behind it, out of the sponge's bench: the sponge goes back.
        Play.Walk((stand.x - 2.5f, stand.z - 4f), (stand.x - 2.5f, stand.z + 3f), (stand.x - 2.5f, stand.z - 5f), (stand.x, stand.z - 5.5f));
        Assert.Same(jet, Arrow(tuto).Target);
        Play.Walk((jet.position.x, jet.position.z));
        Play.Release(0.6f);
        Assert.Same(car.transform, Arrow(tuto).Target);
        // Over these 11 s the car is served and leaves money on the lane's stack, where the arrow
        // then points.
        EngineLoop.Run(8f, 0.1f);
        EngineLoop.Run(3f);
        Assert.Same(lane.GetComponentInChildren<VaultCollectibleStack>().transform, Arrow(tuto).Target);
        Play.Walk((money.x, money.z));
        Assert.Same(fuel.MainLane.RevenueZone.transform, Arrow(tuto).Target);
        while (lane.CurrentCar == car || !lane.CarIsParked) EngineLoop.Run(0.5f);
        Assert.Same(fuel.MainLane.RevenueZone.transform, Arrow(tuto).Target);
        Vector3 zone = fuel.MainLane.RevenueZone.transform.position;
        Play.Walk((zone.x - 2f, money.z), (zone.x - 2f, zone.z), (zone.x, zone.z));
        // Standing on the fuel zone pays it, and the tutorial hides.
        Play.Release(1f);
        Assert.False(tuto.gameObject.activeSelf);

        // After a restart: the washing station's first lane is open (not the fuel station's, its
        // zone saved apart), the tutorial at its second step, the washing tutorial (the first-time
        // state ends at the fuel station's first car) waiting for its car again.
        Play.Boot(0, save);
        fuel = Object.FindObjectOfType<FuelStation>();
        Assert.True(Object.FindObjectOfType<WashingStation>().BottomLane.IsActive && !fuel.BottomLane.IsActive);
        Assert.Equal(1, Object.FindObjectOfType<FTUEManager>().CurrentStep);
        Assert.True(fuel.MainLane.RevenueZone.gameObject.activeSelf);
        Assert.False(fuel.BottomLane.RevenueZone.gameObject.activeSelf);
        tuto = Object.FindObjectsOfType<TutoSequence>().Single(t => t.GetType() == typeof(TutoSequence));
        Assert.True(tuto.gameObject.activeSelf && !Arrow(tuto).gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The fuel station opened by the player (given the money), its main lane's first car is a fuel
    // car, left to the player (its hose, its tank); the painting tutorial then guides the first
    // painting car: the bucket of its colour, the gun, the car; painted, the tutorial hides.
    [Fact]
    public void ThePaintingTutorialGuidesTheFuelStationsFirstPaintingCar()
    {
        PlayerController player = Play.Boot(2);
        Lane lane = Object.FindObjectOfType<FuelStation>().MainLane;
        TutoSequence tuto = Object.FindObjectOfType<PaintingTutoSequence>();
        Vector3 zone = lane.RevenueZone.transform.position, stand = lane.GetParkingPos();
        // 50 money, to pay the fuel station's zone.
        player.Account().Gain(Scenes.Money, 50);
        Play.Walk((zone.x - 2f, player.transform.position.z), (zone.x - 2f, zone.z), (zone.x, zone.z));
        Play.Release(1f);
        while (!lane.CarIsParked) EngineLoop.Run(0.5f);
        Car car = lane.CurrentCar;
        Assert.Null(car.TryGetCarSpec<PaintingCarSpec>());
        Assert.False(Arrow(tuto).gameObject.activeSelf);
        // The hose whose fuel type matches the car's request.
        Transform hose = lane.GetComponentsInChildren<FuelToolBench>().Single(h => h.FuelType == car.Data.FuelType).transform;
        Play.Walk((zone.x - 2f, stand.z - 10f), (hose.position.x + 1.5f, stand.z - 10f), (hose.position.x + 1.5f, hose.position.z), (hose.position.x, hose.position.z));
        EngineLoop.Run(0.5f);
        Play.Walk((stand.x + 2.5f, stand.z - 2f));
        EngineLoop.Run(1.5f);

        while (lane.CurrentCar == car || !lane.CarIsParked) EngineLoop.Run(0.5f);
        car = lane.CurrentCar;
        Transform bucket = lane.GetComponentsInChildren<PaintBucketToolBench>().Single(b => b.PaintColor == car.Data.PaintingRequested).transform, gun = lane.GetComponentInChildren<PaintGunToolBench>().transform;
        Assert.Same(bucket, Arrow(tuto).Target);
        Play.Walk((hose.position.x + 1.5f, stand.z - 10f), (bucket.position.x - 3f, stand.z - 10f), (bucket.position.x - 3f, bucket.position.z), (bucket.position.x, bucket.position.z));
        Play.Release(1f);
        Assert.Same(gun, Arrow(tuto).Target);
        Play.Walk((gun.position.x, gun.position.z - 1f));
        Assert.Same(car.transform, Arrow(tuto).Target);
        Play.Walk((stand.x - 2.5f, stand.z + 2f), (stand.x - 2.5f, stand.z - 2f));
        // Once the car is painted the arrow stays on it, and the tutorial hides within 2 s.
        Assert.True(car.TryGetCarSpec<PaintingCarSpec>().IsDone);
        Assert.Same(car.transform, Arrow(tuto).Target);
        EngineLoop.Run(2f);
        Assert.False(tuto.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RepairTutorialPointsAtTheCarThenTheBinThenTheBenchThenTheCarAndEndsWhenItIsRepaired()
    {
        // Reuses the RepairTests world: its player, bin, bench factory and parking hook.
        var world = new RepairTests();
        world.NewWorld();
        CarPartBench bench = null;
        RepairTutoSequence tuto = null;
        // bench is captured, not copied: the tutorial receives whatever bench holds when the
        // parking hook runs, not the null it holds here.
        world.parking = lane => tuto = Tuto<RepairTutoSequence>(world.player, lane, new ToolBench[] { bench }, t =>
        {
            TestUtil.Set(t, "_zoneIndexes", new[] { 0 });
            TestUtil.Set(t, "_benches", new[] { bench });
            TestUtil.Set(t, "_binBench", world.bin);
        });
        world.ParkedCar(new[] { CarData.ERepairType.BrokenPart }, () =>
        {
            bench = world.Bench(CarData.ERepairType.BrokenPart);
            // The bench sits at z 10, where WalkTo(0, 10) brings the player.
            bench.transform.position = new Vector3(0, 0, 10);
            return bench;
        });
        Assert.True(world.player.CanMove);
        Assert.Same(world.car.transform, Arrow(tuto).Target);
        // Each WalkTo reaches the arrow's current target and moves the arrow on: car, bin at −10,
        // bench at (0, 10), then the car again.
        world.WalkTo(2);
        Assert.Same(world.bin.transform, Arrow(tuto).Target);
        world.WalkTo(-10);
        Assert.Same(bench.transform, Arrow(tuto).Target);
        world.WalkTo(0, 10);
        Assert.Same(world.car.transform, Arrow(tuto).Target);
        world.WalkTo(2);
        EngineLoop.Run(0.5f);
        // After the last visit and 0.5 s, the car is repaired, the tutorial reports it finished,
        // and it hides.
        Assert.True(world.car.IsRepaired && tuto.IsCarFinished);
        Assert.False(tuto.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
