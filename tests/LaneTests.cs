/*
 * Simulates a car-wash station end to end: the hero pays unlock zones, cars are handed to the
 * station, and the tests check where they park, queue, pay out and leave, and whether unlocks
 * survive a reload. `NewWorld` must run first. It builds the managers, a hero holding 100 coins,
 * and a locked station with a main lane and two side lanes, each wired to an unlock zone through
 * private fields. `Pay` moves the hero into a zone long enough to buy its single 10-coin level,
 * and `Arrive` creates a car and assigns it to the station. `coin`, `hero`, `station`, the zones
 * and the `exited` list are per-test state, since xUnit makes a fresh instance for each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CAR;
using CAR.Tools;
using DalbeNix.AudioManager;
using DalbeNix.Core;
using DalbeNix.Core.Save;
using DalbeNix.IncremenTool;
using DalbeNix.UnlockZone;
using DalbeNix.Vault;
using FluffyUnderware.Curvy;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Flow = DalbeNix.UnlockZone.UnlockConditionsByPriceData.ConditionsFlowType;

public class LaneTests
{
    // A washing car whose washing the test finishes through the spec's flags.
    class Washed : WashingCarSpec
    {
        /// <summary>
        /// Marks the wash as done and signals the car through `DataUpdatedByCarSpec(true)`,
        /// standing in for the washing that a test never performs.
        /// </summary>
        public void Finish()
        {
            _isDone = true;
            Car.DataUpdatedByCarSpec(true);
        }
    }

    /// <summary>
    /// Far from every zone, which sit along +x at x = 100, 200, …, so a hero parked here triggers
    /// no zone.
    /// </summary>
    static readonly Vector3 Away = new Vector3(0, 0, 500);
    Currency coin;
    VaultCharacter hero;
    internal WashingStation station;
    internal UnlockZone stationZone, nextZone, topZone, bottomZone;
    readonly List<Car> exited = new List<Car>();
    int zones;

    // The scene: vault, audio, game and cars managers (not started), a washing station whose three
    // lanes are locked, each side lane bought with its revenue zone, and a next station's zone.
    internal void NewWorld(string save = null)
    {
        EngineLoop.Reset();
        // A fresh temp folder per world keeps saves apart between tests. Passing the same path
        // twice lets a second world load what the first one saved.
        EngineLoop.SetPersistentDataPath(save ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lane-tests-" + Guid.NewGuid()));
        // The vault's saved data is loaded from the persistent path just set, so it must come
        // after `SetPersistentDataPath`.
        Vault.data = DataManager.Get<Vault.VaultSaveData>(SaveType.Json, GameInfo.Name + "_Data");
        zones = 0;
        coin = ScriptableObject.CreateInstance<Currency>();
        coin.prefab = EngineLoop.CreatePrefab("Coin", typeof(BoxCollider));
        coin.prefab.GetComponent<BoxCollider>().isTrigger = true;
        Build<Vault>("Vault", null, vault => vault.items = new[] { coin });
        Build<AudioManager>("Audio", null, audio => audio.channelsData = new List<AudioManager.ChannelData>());
        // The game and station managers exist but are disabled, so only the objects built here
        // drive the scene.
        Build<GameManager>("Game", null, game => game.enabled = false);
        Build<StationsManager>("Cars", null, cars => cars.enabled = false);

        hero = Build<VaultCharacter>("Hero", null, h =>
        {
            h.gameObject.tag = "Character";
            h.transform.position = Away;
            h.gameObject.AddComponent<BoxCollider>();
            // A collider plus a kinematic rigidbody lets the hero set off the zones' trigger
            // colliders when moved by position.
            h.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            TestUtil.Set(h, "_id", "hero");
            h._currency = coin;
            h.Factions = new VaultCharacter.FactionList { factions = new List<string> { "hero" } };
        });
        // One frame runs before the hero is credited, giving the 100 coins that `Pay` spends at 10
        // per zone.
        EngineLoop.Step(0.02f);
        hero.account.Gain(coin, 100);

        var stations = new GameObject("Station");
        // The station stays inactive while its fields and children are set. Its zones and lanes
        // wake together at `SetActive(true)`.
        stations.SetActive(false);
        station = stations.AddComponent<WashingStation>();
        var mainStat = ScriptableObject.CreateInstance<IncrementalStat>();
        // The station zone levels `mainStat`, the same stat passed to the main lane as its
        // revenue, so paying the station zone raises the main lane's revenue.
        stationZone = Zone(mainStat);
        nextZone = Zone(ScriptableObject.CreateInstance<IncrementalStat>());
        // The next station's zone starts locked and is listed as the station zone's next zone, so
        // opening the station should unlock it.
        nextZone.SetLocked(true, false);
        TestUtil.Set(stationZone, "_nextZones", new[] { nextZone });
        TestUtil.Set(station, "_waterMesh", new[] { new GameObject("Water") });
        TestUtil.Set(station, "_stationZone", stationZone);
        TestUtil.Set(station, "_transitionWith", new[] { nextZone });
        TestUtil.Set(station, "_splineMeshInstantiator", Path(new Vector3(-20, 0, 0), Vector3.zero));
        TestUtil.Set(station, "_insideRoad", Path(new Vector3(0, 0, -20), new Vector3(20, 0, -20)).GetComponent<Road>());
        TestUtil.Set(station, "_mainLane", NewLane<MainLane>(0, stationZone, mainStat));
        // `topZone` and `bottomZone` are created while the argument list is evaluated, before the
        // lane that uses them.
        TestUtil.Set(station, "_topLane", NewLane<Lane>(5, topZone = Zone(null), null));
        TestUtil.Set(station, "_bottomLane", NewLane<Lane>(-5, bottomZone = Zone(null), null));
        stations.SetActive(true);
    }

    /// <summary>
    /// Fields are set through `set` while the object is inactive, so the component wakes already
    /// configured. A null `set` gives a plain component.
    /// </summary>
    static T Build<T>(string name, Transform parent, Action<T> set) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent);
        T component = go.AddComponent<T>();
        set?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    // A zone of one 10-coin level, levelling the stat given (the lane's revenue), away from the rest,
    // in the station (it loads its save once the station is on).
    UnlockZone Zone(IncrementalStat stat)
    {
        var go = new GameObject("Zone");
        go.SetActive(false);
        go.transform.SetParent(station.transform);
        // Each call increments `zones` first, so the first zone sits at x = 100, the second at
        // 200, and so on. Zones never overlap each other or `Away`.
        go.transform.position = new Vector3(100 * ++zones, 0, 0);
        go.AddComponent<BoxCollider>().isTrigger = true;
        var zone = go.AddComponent<UnlockZone>();
        // Without a stat, the zone levels a fresh stat of its own. `NewLane` reads that stat back
        // from the zone's account to use as the lane's revenue.
        TestUtil.Set(zone, "_account", new Vault.Account("zone" + zones) { stats = stat ?? ScriptableObject.CreateInstance<IncrementalStat>() });
        var data = ScriptableObject.CreateInstance<UnlockConditionsByPriceData>();
        // One level priced at 10 coins, so a single payment opens the zone.
        data.SetConditions(Flow.ByLevels, new[] { new UnlockConditionsByPriceData.LevelPriceConditions { Prices = new[] { new Vault.SimplePrice(coin, 10) } } });
        TestUtil.Set(zone, "_unlockConditionsData", data);
        TestUtil.Set(zone, "_events", new UnlockZone.InspectorEvents { EventZoneUnlocked = new UnityEvent<bool>(), EventCurrentConditionSuccess = new UnityEvent<UnlockZone>() });
        TestUtil.Set(zone, "_paymentCurveDuration", 0.1f);
        go.SetActive(true);
        return zone;
    }

    // A road whose spline runs from a to b, also usable as a station's path.
    static SplineMeshInstantiator Path(Vector3 a, Vector3 b)
    {
        var go = new GameObject("Path");
        var spline = go.AddComponent<CurvySpline>();
        // Two control points placed at a and b define the spline.
        spline.Add().transform.position = a;
        spline.Add().transform.position = b;
        TestUtil.Set(go.AddComponent<Road>(), "_spline", spline);
        TestUtil.Set(go.AddComponent<SplineMeshInstantiator>(), "_spline", spline);
        return go.GetComponent<SplineMeshInstantiator>();
    }

    // A locked lane parking at z, its revenue (20 + 10 a level) levelled by its zone.
    T NewLane<T>(float z, UnlockZone revenueZone, IncrementalStat stat) where T : Lane
    {
        // For side lanes, the revenue stat is the one in the revenue zone's account.
        stat = stat ?? TestUtil.Get<Vault.Account>(revenueZone, "_account").stats;
        // Base 20 plus 10 per level: after one paid level the lane earns 30, which the first test
        // expects as three 10-coin items.
        stat.baseValue = 20;
        stat.valueIncrement = 10;
        var go = new GameObject("Lane" + z);
        go.SetActive(false);
        go.AddComponent<BoxCollider>().isTrigger = true;
        var lane = go.AddComponent<T>();
        var pos = new GameObject("Pos");
        // `Pos` is the parking spot at (0,0,z), where a car served by this lane is expected to
        // stop.
        pos.transform.position = new Vector3(0, 0, z);
        // Three plain materials for the traffic light's renderer.
        var light = Build<MeshRenderer>("Light", go.transform, mesh => mesh.materials = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) });
        var stack = Build<VaultCollectibleStack>("Stack", go.transform, s =>
        {
            // A 3×1×3 stack of 10-coin items holds up to 9 items, enough for a 30-coin payout of
            // three.
            TestUtil.Set(s.gameObject.AddComponent<PackedStackSettings>(), "_max", new Vector3Int(3, 1, 3));
            TestUtil.Set(s, "_baseItemValue", 10);
            TestUtil.Set(s, "_currency", coin);
        });
        var fields = new Dictionary<string, object>
        {
            ["_station"] = station, ["_pos"] = pos.transform, ["_maxWaitingCars"] = 1, ["_currencyType"] = coin,
            ["_frontRoad"] = Path(new Vector3(20, 0, z), new Vector3(40, 0, z)).GetComponent<Road>(),
            ["_insideRoad"] = Path(Vector3.zero, Vector3.one).GetComponent<Road>(),
            ["_backRoad"] = Path(Vector3.zero, Vector3.one).GetComponent<Road>(),
            ["_characterToolBenches"] = new CAR.Tools.ToolBench[0], ["_workers"] = new WorkerController[0],
            ["_traficLight"] = Build<TraficLight>("TraficLight", go.transform, t => TestUtil.Set(t, "_mesh", light)),
            ["_moneyDroppedStack"] = stack, ["_pufFX"] = Build<ParticleSystem>("Puf", go.transform, null),
            ["_revenueStat"] = stat, ["_revenueZone"] = revenueZone, ["_account"] = new Vault.Account("lane" + z),
            ["_revenueDisplay"] = Build<TextMeshProUGUI>("Revenue", go.transform, null), ["_moneyDropDuration"] = 0.5f,
            ["_precomputedSplineMesh"] = Path(new Vector3(0, 0, z), new Vector3(20, 0, z)), ["_workerZone"] = Zone(null),
        };
        // Every entry is written into the lane's private fields by name before the station is
        // activated.
        foreach (var field in fields) TestUtil.Set(lane, field.Key, field.Value);
        return lane;
    }

    // A washing car at (0, 0, z) handed to the station.
    Car Arrive(float z)
    {
        var go = new GameObject("Car");
        go.SetActive(false);
        go.transform.position = new Vector3(0, 0, z);
        go.AddComponent<CarSplineController>().Speed = 10;
        var car = go.AddComponent<Car>();
        var bubble = Build<ParticleSystem>("Bubble", go.transform, null);
        TestUtil.Set(car, "_collider", go.AddComponent<BoxCollider>());
        TestUtil.Set(car, "_repairZones", new Car.SRepairZone[0]);
        TestUtil.Set(car, "_moneySpawnTarget", go.transform);
        TestUtil.Set(car, "_bubble", new Car.SBubble { _mainBubble = bubble, _emojiWin = Build<ParticleSystem>("Win", null, null) });
        var spec = go.AddComponent<Washed>();
        TestUtil.Set(spec, "_washingZone", new WashingCarSpec.SWashingZone[0]);
        TestUtil.Set(spec, "_waterFX", Build<ParticleSystem>("Water", go.transform, null));
        go.SetActive(true);
        // `Init` runs after activation, and `AssignCar` after that. The callback records each car
        // the station lets go in `exited`.
        car.Init("car");
        station.AssignCar(car, (leaving, zone) => exited.Add(leaving));
        return car;
    }

    internal void Pay(UnlockZone zone)
    {
        hero.transform.position = zone.transform.position;
        // One second in the zone is enough for the 0.1 s payment curve. Moving away and running
        // 0.1 s more lets the zone settle before the next step.
        EngineLoop.Run(1f);
        hero.transform.position = Away;
        EngineLoop.Run(0.1f);
    }

    [Fact]
    public void ACarParksAtTheNearestFreeStandIsServedPaysAndLeavesWhileTheNextWaits()
    {
        NewWorld();
        // Buying the bottom zone opens the main and bottom lanes, as the last test shows.
        Pay(bottomZone);
        Lane bottom = station.BottomLane, main = station.MainLane;
        // All cars start at z = −10. The first takes the bottom stand at −5, the second the main
        // stand at 0, and the third queues at the bottom lane.
        Car first = Arrive(-10), second = Arrive(-10), third = Arrive(-10);
        EngineLoop.Run(2.5f);
        Assert.True(bottom.CurrentCar == first && bottom.CarIsParked);
        Assert.True(main.CurrentCar == second && main.CarIsParked);
        Assert.Equal((-5f, 0f), (first.transform.position.z, second.transform.position.z));
        Assert.Equal(new[] { third }, bottom.WaitingCars);

        first.GetComponent<Washed>().Finish();
        EngineLoop.Run(0.6f);
        // Exactly one win effect is spawned, for the finished car.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ParticleSystem>(), fx => fx.name == "Win(Clone)");
        Assert.Equal(3, bottom.GetComponentsInChildren<CurrencyCollectible>().Length);
        // 30 = base 20 + 10 for the one paid level, dropped as three 10-coin items and shown as
        // text.
        Assert.Equal(30, bottom.Revenue);
        Assert.Equal("30", bottom.GetComponentInChildren<TextMeshProUGUI>().text);

        // After the first car leaves, the queued third car moves onto the bottom stand and the
        // queue empties.
        EngineLoop.Run(6f);
        Assert.Equal(new[] { first }, exited);
        Assert.True(bottom.CurrentCar == third && bottom.CarIsParked);
        Assert.Empty(bottom.WaitingCars);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void WithEveryStandBusyCarsQueueAndACarNoQueueCanTakeDrivesThrough()
    {
        NewWorld();
        Pay(bottomZone);
        // Five cars with two open stands: cars 0 and 1 park, cars 2 and 3 fill the one-car queues,
        // and car 4 has nowhere to wait.
        Car[] cars = Enumerable.Range(0, 5).Select(i => Arrive(-10)).ToArray();
        Assert.Equal(new[] { cars[2] }, station.BottomLane.WaitingCars);
        Assert.Equal(new[] { cars[3] }, station.MainLane.WaitingCars);
        Assert.Equal(0, station.MainLane.NbCarSlotAvailables);

        EngineLoop.Run(5f);
        // Only the car with no stand and no queue slot leaves within 5 s.
        Assert.Equal(new[] { cars[4] }, exited);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ALaneUnlockedWhileACarWaitsTakesIt()
    {
        NewWorld();
        Pay(bottomZone);
        Arrive(-10);
        Arrive(-10);
        Car waiting = Arrive(-10);

        // Buying the top zone while a car is queued at the bottom lane must send that car to the
        // newly opened top lane.
        Pay(topZone);
        EngineLoop.Run(2.5f);
        Assert.True(station.TopLane.IsActive);
        Assert.True(station.TopLane.CurrentCar == waiting && station.TopLane.CarIsParked);
        Assert.Empty(station.BottomLane.WaitingCars);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The locked station's main lane, on as the game's scene has it, holds a bench.
    [Fact]
    public void AClosedLanesWorkerZoneTakesNoMoneyAndItsBenchGivesNoTool()
    {
        NewWorld();
        WashingTests.Managers();
        PlayerController player = WashingTests.Player();
        var bench = WashingTests.Bench<SpongeToolBench>(-1f, 1f, player.SpongeState, TestUtil.Get<SpongeTool>(player.SpongeState, "_sponge"));
        // The bench is placed under the main lane and registered as one of its tool benches, then
        // the lane is switched on while the station is still locked.
        bench.transform.SetParent(station.MainLane.transform);
        TestUtil.Set(station.MainLane, "_characterToolBenches", new ToolBench[] { bench });
        station.MainLane.gameObject.SetActive(true);
        UnlockZone workerZone = TestUtil.Get<UnlockZone>(station.MainLane, "_workerZone");
        Pay(workerZone);
        WashingTests.Go(player, 5f, 0f);
        // The worker zone stays at level 0 after the hero stands in it, and the player ends with
        // no tool bench.
        Assert.Equal(0, workerZone.Level);
        Assert.Null(player.CurrentToolBench);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PayingALaneZoneOpensTheLaneAndTheNextStationZoneAndComesBackAfterAReload()
    {
        // The same save path is used for both worlds, so the second reads what the first wrote.
        string save = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lane-tests-" + Guid.NewGuid());
        NewWorld(save);
        Assert.False(station.MainLane.IsActive || station.BottomLane.IsActive);
        Assert.True(nextZone.IsLocked);

        Pay(bottomZone);
        Assert.True(station.MainLane.IsActive && station.BottomLane.IsActive);
        Assert.False(station.TopLane.IsActive);
        Assert.False(stationZone.IsLocked || nextZone.IsLocked);

        NewWorld(save);
        // One frame runs after rebuilding so the reloaded zones and lanes can apply their saved
        // state.
        EngineLoop.Step(0.02f);
        Assert.True(station.MainLane.IsActive && station.BottomLane.IsActive);
        Assert.False(station.TopLane.IsActive);
        Assert.False(nextZone.IsLocked);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
