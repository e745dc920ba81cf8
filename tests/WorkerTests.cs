/*
 * Tests worker characters that serve cars on their own. NewWorld builds a fuel station by hand:
 * managers, an inactive player template carrying the tool states, and benches for two fuels, two
 * paint buckets, a paint gun and a spare part. It then copies that template as the worker, which
 * stays inactive until the lane's worker zone is paid. Arrive makes a car of one service, builds
 * its zones through a callback, assigns it to the station and waits for it to park. The tests run
 * the loop, then check the spec's result, the car's exit through the callback list, and the worker
 * back at Idle with empty hands. Other tests boot the full game and hire workers by walking onto
 * unlock zones, or check AIMover arrival and a destroyed repair worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CAR;
using CAR.CharacterStates;
using CAR.Managers;
using CAR.Tools;
using DalbeNix.AudioManager;
using DalbeNix.CharacterController.Scripts.Runtime;
using DalbeNix.IncremenTool;
using DalbeNix.LevelManager;
using DalbeNix.LevelManager.Levels.Scenes;
using DalbeNix.Menus;
using DalbeNix.UnlockZone;
using DalbeNix.Vault;
using DalbeNix.VibrationManager;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using PaintIn3D;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static TestUtil;
using static FuelPaintTests;
using Repair = CAR.CarData.ERepairType;
using CharacterController = CAR.CharacterController;

// A worker hired on the open main lane of a fuel station (as FuelPaintTests builds it), idling at
// (10,0,10); the car parks at the origin, its zones at z = 3 and -3.
public class WorkerTests
{
    /// <summary>
    /// Set by NewWorld. station is assigned inside its own Build callback, before the lanes that
    /// capture it are created.
    /// </summary>
    FuelStation station;
    WorkerController worker;
    /// <summary>
    /// partBench and bin are kept so RepairCar can hand them to the repair worker.
    /// </summary>
    CarPartBench partBench;
    BinBench bin;
    /// <summary>
    /// The callback passed to AssignCar appends every car the station releases, so tests can assert
    /// exactly which cars left, or that none did.
    /// </summary>
    readonly List<Car> exited = new List<Car>();
    /// <summary>
    /// The worker starts here and its idle target is placed here; AtIdle measures against this
    /// point.
    /// </summary>
    static readonly Vector3 Idle = new Vector3(10, 0, 10);

    void NewWorld<TWorker>() where TWorker : WorkerController
    {
        EngineLoop.Reset();
        // Each world gets its own GUID-named temp folder, so data saved in one test cannot reach
        // another.
        EngineLoop.SetPersistentDataPath(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "worker-tests-" + Guid.NewGuid()));
        Build<AudioManager>("Audio", null, audio => audio.channelsData = new List<AudioManager.ChannelData>());
        var level = ScriptableObject.CreateInstance<SceneLevelData>();
        Set(level, "<Level>k__BackingField", new GameObject("Level").AddComponent<TestLevel>());
        Set(new GameObject("Levels").AddComponent<LevelManager>(), "<ActiveLevelData>k__BackingField", level);
        Build<GameManager>("Game", null, game => game.enabled = false);
        Build<StationsManager>("Cars", null, cars => cars.enabled = false);
        Build<VibrationManager>("Vibrations", null);
        Build<SharedManager>("Shared", null);
        Build<RepairManager>("Repair", null);
        Build<MenuManager>("Menus", null, menus => menus.UseScreenSpaceCamera = false);
        var misc = ScriptableObject.CreateInstance<MiscData>();
        // Five paint materials with a null shader.
        Set(misc, "_paintMaterials", Enumerable.Range(0, 5).Select(i => new Material((Shader)null)).ToArray());
        Build<ResourcesTools>("Resources", null, resources => Set(resources, "_miscData", misc));

        // The states the benches name (the player's, left inactive); the worker gets copies.
        var go = new GameObject("Player");
        // The template is never activated, so its states stay dormant while the benches refer to
        // them.
        go.SetActive(false);
        go.AddComponent<CharacterAnimator>();
        var states = go.AddComponent<CharacterStateManager>();
        Set(states, "currentState", go.AddComponent<NoToolState>());
        Set(states, "onStateChange", new UnityEvent<CharacterStateBase, CharacterStateBase>());
        var fuel = go.AddComponent<FuelState>();
        Set(fuel, "_followTransform", new GameObject("Follow").transform);
        var nozzle = Build<FuelTool>("Nozzle", go.transform, tool =>
        {
            Set(tool, "_gunVisual", new GameObject("Nozzle").transform);
            Set(tool, "_startFX", Fx(tool.transform));
        });
        Set(fuel, "_tool", nozzle);
        var paint = go.AddComponent<PaintGunState>();
        Set(paint, "_splineController", Build<SplineController>("Spline", go.transform));
        var gun = Build<PaintGunTool>("Gun", go.transform, tool =>
        {
            foreach (string color in new[] { "_emptyGun", "_blueGun", "_redGun", "_yellowGun", "_greenGun" })
                Set(tool, color, new PaintGunTool.PaintGunInfo { gameObject = new GameObject(color), fx = Fx(tool.transform) });
            Set(tool, "_followTransform", new GameObject("Spray").transform);
        });
        Set(paint, "_paintGun", gun);
        Set(go.AddComponent<RepairState>(), "_handHoldTransform", go.transform);
        // The fuel hoses are red at (6, 0, -3) and green at (6, 0, 3). From Idle (10, 0, 10) the
        // green hose is about 8.1 away and the red one about 13.6. FuelCar wants red, so a correct
        // fill shows the worker picks the hose by fuel type, not by nearness.
        ToolBench[] benches =
        {
            Bench<FuelToolBench>(fuel, nozzle, new Vector3(6, 0, -3), "_fuelType", CarData.EFuelType.Red),
            Bench<FuelToolBench>(fuel, nozzle, new Vector3(6, 0, 3), "_fuelType", CarData.EFuelType.Green),
            Bench<PaintBucketToolBench>(paint, gun, new Vector3(8, 0, 6), "_paintColor", CarData.EPaintType.Blue),
            Bench<PaintBucketToolBench>(paint, gun, new Vector3(4, 0, 8), "_paintColor", CarData.EPaintType.Red),
            Bench<PaintGunToolBench>(paint, gun, new Vector3(6, 0, 0), null, null),
            partBench = Bench<CarPartBench>(go.GetComponent<RepairState>(), null, new Vector3(6, 0, -6), null, null),
        };

        // The worker, tagged as a character, moved by its nav-mesh agent.
        go = UnityEngine.Object.Instantiate(go);
        // The clone copies the inactive template, states included, and is itself inactive, so the
        // worker's components and fields are all added before anything starts.
        go.name = "Worker";
        go.tag = "Character";
        go.transform.position = Idle;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        worker = go.AddComponent<TWorker>();
        // A stopping distance of 0.3 stays inside AtIdle's 0.5 tolerance.
        go.AddComponent<AIMover>().GetComponent<UnityEngine.AI.NavMeshAgent>().stoppingDistance = 0.3f;
        foreach (var (field, value) in new (string, object)[] { ("_characterStateManager", go.GetComponent<CharacterStateManager>()), ("_painter", go.AddComponent<P3dPaintSphere>()),
            ("_mecanimAnimator", go.AddComponent<Animator>()), ("_idleTarget", new GameObject("Idle").transform) })
            Set(worker, field, value);
        Get<Transform>(worker, "_idleTarget").position = Idle;

        // The bin sits at (-6, 0, 8) with a trigger box and children named Lid and Open.
        bin = Build<BinBench>("Bin", null, b =>
        {
            var box = b.gameObject.AddComponent<BoxCollider>();
            box.isTrigger = true;
            Set(b, "_trigger", box);
            new GameObject("Lid").transform.SetParent(b.transform);
            new GameObject("Open").transform.SetParent(b.transform);
        }, new Vector3(-6, 0, 8));

        // A single unlock zone at (0, 0, -30) is shared as the station zone and as every lane's
        // worker zone and revenue zone.
        var zone = Build<UnlockZone>("Zone", null, z =>
        {
            z.gameObject.AddComponent<BoxCollider>();
            Set(z, "_account", new Vault.Account("zone") { stats = ScriptableObject.CreateInstance<IncrementalStat>() });
            Set(z, "_unlockConditionsData", ScriptableObject.CreateInstance<UnlockConditionsByPriceData>());
            Set(z, "_events", new UnlockZone.InspectorEvents { EventZoneUnlocked = new UnityEvent<bool>(), EventCurrentConditionSuccess = new UnityEvent<UnlockZone>() });
        }, new Vector3(0, 0, -30));
        // Each lane is built inactive at (0, 0, -20) and reads the station field at call time.
        // Only the lane named "Main" lists the worker.
        T Lane<T>(string name, ToolBench[] laneBenches) where T : Lane
        {
            var lane = new GameObject(name);
            lane.SetActive(false);
            lane.transform.position = new Vector3(0, 0, -20);
            var fields = new Dictionary<string, object>
            {
                ["_station"] = station, ["_pos"] = new GameObject("Stand").transform, ["_workerZone"] = zone, ["_revenueZone"] = zone, ["_workers"] = name == "Main" ? new[] { worker } : new WorkerController[0],
                ["_characterToolBenches"] = laneBenches, ["_frontRoad"] = Path(Vector3.zero, new Vector3(10, 0, -20)).GetComponent<Road>(),
                ["_traficLight"] = Build<TraficLight>("Light", lane.transform, light => Set(light, "_mesh",
                    Build<MeshRenderer>("Mesh", light.transform, mesh => mesh.materials = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) }))),
                ["_moneyDroppedStack"] = Build<VaultCollectibleStack>("Stack", lane.transform, stack => stack.gameObject.AddComponent<PackedStackSettings>()), ["_account"] = new Vault.Account("lane"),
                ["_revenueStat"] = ScriptableObject.CreateInstance<IncrementalStat>(), ["_revenueDisplay"] = Build<TextMeshProUGUI>("Revenue", lane.transform),
                ["_precomputedSplineMesh"] = Path(Vector3.zero, new Vector3(0, 0, -20)),
            };
            T component = lane.AddComponent<T>();
            foreach (var field in fields) Set(component, field.Key, field.Value);
            return component;
        }
        station = Build<FuelStation>("Station", null, s =>
        {
            // Assigning station before the lanes below are evaluated gives them this station
            // rather than a null.
            station = s;
            foreach (var (field, value) in new (string, object)[] { ("_stationZone", zone), ("_transitionWith", new UnlockZone[0]),
                ("_toolSlotHolders", new Transform[0]), ("_splineMeshInstantiator", Path(new Vector3(-10, 0, 0), Vector3.zero)),
                ("_mainLane", Lane<MainLane>("Main", benches)), ("_topLane", Lane<Lane>("Top", new ToolBench[0])), ("_bottomLane", Lane<Lane>("Bottom", new ToolBench[0])) })
                Set(s, field, value);
        });
        EngineLoop.Step(0.02f);
        station.MainLane.SetActive(true, false);
        Set(worker, "_defaultLane", station.MainLane);
        // The main lane is open but the worker is still inactive.
        Assert.False(go.activeSelf);
        // The lane's worker zone paid: the lane hires its worker.
        typeof(UnlockZone).GetProperty("Level").SetValue(zone, 1);
        zone.SetActive(true, false);
        Assert.True(go.activeSelf);
        EngineLoop.Run(0.5f);
    }

    /// <summary>
    /// Every bench gets ToolType PaintGunWithColor, a box collider as its trigger and, when given,
    /// its colour field. A CarPartBench also gets a spare BrokenPart mapped to Model1, the only
    /// CarPart left on the car in RepairWorkerFitsABenchPartForTheBrokenOneWhichItBinsThenIdles.
    /// </summary>
    static T Bench<T>(CharacterStateBase state, MonoBehaviour tool, Vector3 position, string colorField, object color) where T : ToolBench
        => Build<T>(typeof(T).Name, null, bench =>
        {
            bench.gameObject.AddComponent<MeshRenderer>();
            Set(bench, "_trigger", bench.gameObject.AddComponent<BoxCollider>());
            Set(bench, "_characterState", state);
            Set(bench, "_toolData", tool);
            Set(bench, "<ToolType>k__BackingField", CharacterController.EToolType.PaintGunWithColor);
            if (colorField != null) Set(bench, colorField, color);
            if (bench is PaintBucketToolBench) Set(bench, "_selectedFX", Fx(bench.transform));
            if (!(bench is CarPartBench)) return;
            var part = Build<CarPart>("Spare", bench.transform, p => Set(p, "_feedbackFX", Fx(p.transform)));
            part.SetRepairType(Repair.BrokenPart);
            Set(bench, "<RepairType>k__BackingField", Repair.BrokenPart);
            Set(bench, "<Part>k__BackingField", part);
            Set(bench, "_modelParts", new[] { new CarPartBench.ModelPart { ModelType = Car.CarModel.Model1, Part = part } });
            Set(bench, "_disk", new GameObject("Disk"));
        }, position);

    // A car wanting what data asks, its zones of the given service (the spec's triggers, if built),
    // handed to the station, then parked.
    Car Arrive(CarData data, Repair service, Action<GameObject, Func<Vector3, TriggerEvent>> build)
    {
        var go = new GameObject("Car");
        go.SetActive(false);
        // The car starts at (-10, 0, 0) and stays inactive while it is assembled.
        go.transform.position = new Vector3(-10, 0, 0);
        go.AddComponent<CarSplineController>().Speed = 10;
        var car = go.AddComponent<Car>();
        var body = Build<MeshRenderer>("Body", go.transform, mesh => mesh.materials = new[] { new Material((Shader)null) });
        var zones = new List<Car.SRepairZone>();
        // Makes a trigger at the given local position that listens on every layer (~0), with a
        // part carrying a brush and an effect. It records the trigger as a repair zone of this
        // service and returns it, so the spec builder can also store it.
        TriggerEvent Zone(Vector3 position)
        {
            var trigger = Build<TriggerEvent>("Zone", go.transform, t => { t.gameObject.AddComponent<BoxCollider>(); t.TriggerWithLayers = ~0; }, position);
            var part = Build<CarPart>("Part", trigger.transform, p => { Set(p, "_brush", new GameObject("Brush")); Set(p, "_feedbackFX", Fx(p.transform)); });
            zones.Add(new Car.SRepairZone { RepairType = service, Trigger = trigger, Part = part, TutoTarget = trigger.transform });
            return trigger;
        }
        // build runs before the zone list is stored, so every zone it creates ends up in
        // _repairZones.
        build(go, Zone);
        new GameObject("Manager").AddComponent<CarManager>().transform.SetParent(go.transform);
        // Spline points at local z -3, 0 and 3 line up with the zone positions of ±3.
        var around = Build<CurvySpline>("Around", go.transform, spline =>
        {
            foreach (int z in new[] { -3, 0, 3 })
                spline.Add().transform.localPosition = new Vector3(0, 0, z);
        });
        foreach (var (field, value) in new (string, object)[] { ("_collider", go.AddComponent<BoxCollider>()), ("_repairZones", zones.ToArray()),
            ("_moneySpawnTarget", go.transform), ("_bodyMeshRenderer", body), ("_playerSpline", around), ("_readyFX", Fx(go.transform, "Ready")),
            ("_paintableTexture", go.AddComponent<P3dPaintableTexture>()), ("_bubble", new Car.SBubble
            {
                _mainBubble = Fx(go.transform, "Bubble"), _emojiWin = Fx(null, "Happy"), _emojiLose = Fx(null, "Angry"),
                _redFuel = Fx(go.transform, "RedFuel"), _bluePaint = Fx(go.transform, "BluePaint"),
            }) })
            Set(car, field, value);
        go.SetActive(true);
        car.ApplyCarData(data);
        car.Init("car");
        // The lane has 1.5 s to take the car and park it before Arrive returns.
        station.AssignCar(car, (leaving, zone) => exited.Add(leaving));
        EngineLoop.Run(1.5f);
        return car;
    }

    /// <summary>
    /// The car wants red fuel and has a single zone at z 3, next to the green hose rather than the
    /// red one.
    /// </summary>
    Car FuelCar() => Arrive(Data(("_fuelType", CarData.EFuelType.Red)), Repair.EmptyTank, (car, zone) => Build<FuelCarSpec>("Spec", car.transform, spec =>
    {
        Set(spec, "_visual", new GameObject("Gauge"));
        Set(spec, "_trigger", zone(new Vector3(0, 0, 3)));
        foreach (string fx in new[] { "_fillingToMuchFX", "_shiningFX" }) Set(spec, fx, Fx(spec.transform));
        Set(spec, "_goodSmokeFXs", new[] { Fx(spec.transform, "GoodSmoke") });
        Set(spec, "_badSmokeFXs", new[] { Fx(spec.transform, "BadSmoke") });
    }));

    /// <summary>
    /// The car wants blue paint, with painting zones at z 3 and -3; both are made through zone, so
    /// both are also repair zones.
    /// </summary>
    Car PaintCar() => Arrive(Data(("_paintingRequested", CarData.EPaintType.Blue)), Repair.BrokenPaint, (car, zone) => Build<PaintingCarSpec>("Spec", car.transform, spec =>
    {
        Set(spec, "_paintingZone", new[] { new PaintingCarSpec.SPaintingZone { Trigger = zone(new Vector3(0, 0, 3)), OptionalMeshRenderers = new MeshRenderer[0] },
            new PaintingCarSpec.SPaintingZone { Trigger = zone(new Vector3(0, 0, -3)), OptionalMeshRenderers = new MeshRenderer[0] } });
        Set(spec, "_colorPainterName", "_Color");
        Set(spec, "_colorMaskName", "_Mask");
        Set(spec, "_blueColor", Color.blue);
        Set(spec, "_redColor", Color.red);
    }));

    /// <summary>
    /// Only the named private fields are set; every other CarData field keeps its default.
    /// </summary>
    static CarData Data(params (string, object)[] fields)
    {
        var data = ScriptableObject.CreateInstance<CarData>();
        foreach (var (field, value) in fields) Set(data, field, value);
        return data;
    }

    /// <summary>
    /// Instantiate appends "(Clone)" to copies, so this detects a spawned copy of the named effect.
    /// </summary>
    static bool Shown(string fx) => UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Any(p => p.name == fx + "(Clone)");

    /// <summary>
    /// True when the worker is within 0.5 of Idle and holds no tool.
    /// </summary>
    bool AtIdle => Vector3.Distance(worker.transform.position, Idle) <= 0.5f && !worker.HasATool;

    [Fact]
    public void FuelWorkerFillsACarWithTheHoseOfItsFuelThenIdles()
    {
        NewWorld<FuelWorkerController>();
        Car car = FuelCar();
        // The worker gets 10 s to fetch a hose, fill the car and return.
        EngineLoop.Run(10f);

        var spec = car.GetComponentInChildren<FuelCarSpec>();
        Assert.True(spec.IsDone && !spec.IsWrongFuel);
        Assert.True(Shown("Happy"));
        // Exactly this one car must have left.
        Assert.Equal(new[] { car }, exited);
        Assert.True(AtIdle);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AWorkerWaitsAtItsIdleTargetWithoutACarOfItsService()
    {
        NewWorld<FuelWorkerController>();
        EngineLoop.Run(2f);
        Assert.True(AtIdle);

        // A painting car gives the fuel worker no job: the worker stays idle and no car leaves
        // within 5 s.
        PaintCar();
        EngineLoop.Run(5f);
        Assert.True(AtIdle);
        Assert.Empty(exited);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Arrived with no stopping distance, then sent to a spot just behind it, within that distance.
    [Fact]
    public void AnAIMoverReportsArrivalAtItsTargetAndAtOneBehindItWithinItsStoppingDistance()
    {
        EngineLoop.Reset();
        var mover = new GameObject("Agent").AddComponent<AIMover>();
        int reached = 0;
        mover.TargetReachedEvent += () => reached++;
        // The target is 2 ahead on an agent with no stopping distance. The second target is 0.2
        // behind the first, inside the 0.3 stopping distance set next, and must still count as one
        // more arrival.
        mover.Move(new Vector3(0, 0, 2));
        EngineLoop.Run(1f);
        Assert.Equal(1, reached);
        mover.GetComponent<UnityEngine.AI.NavMeshAgent>().stoppingDistance = 0.3f;
        mover.Move(new Vector3(0, 0, 1.8f));
        EngineLoop.Run(0.5f);
        Assert.Equal(2, reached);
    }

    // The game as it starts, the player given the money for the fuel station (its zone at x 34,
    // z 30) and its main lane's worker zone (x 6, z 43), whose painting worker then serves its car.
    [Fact]
    public void APaintingWorkerHiredAtItsLanesWorkerZonePaintsTheCarWithTheBucketOfItsColourThenIdles()
    {
        PlayerController player = Play.Boot(0);
        Lane lane = UnityEngine.Object.FindObjectOfType<FuelStation>().MainLane;
        WorkerController painter = lane.GetComponentInChildren<PaintingWorkerController>(true);
        Vector3 idle = painter.transform.position;
        // 110 money is given. After the station zone is paid the painter is still inactive; only
        // paying the lane's worker zone activates it.
        player.Account().Gain(Scenes.Money, 110);
        Play.Walk((32f, -2f), (32f, 30f), (34f, 30f));
        Play.Release(1f);
        Assert.False(painter.gameObject.activeInHierarchy);
        Play.Walk((32f, 30f), (32f, 43f), (6f, 43f));
        Play.Release(1f);
        Assert.True(painter.gameObject.activeInHierarchy);

        while (!lane.CarIsParked) EngineLoop.Run(0.5f);
        Car car = lane.CurrentCar;
        PaintingCarSpec spec = car.GetComponentInChildren<PaintingCarSpec>();
        EngineLoop.Run(15f);
        Assert.True(spec.IsFullPainted && !spec.IsWrongColor);
        Assert.True(Shown("_emojiWin"));
        Assert.NotSame(car, lane.CurrentCar);
        Assert.True(Vector3.Distance(painter.transform.position, idle) <= 0.5f && !painter.HasATool);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The game as it starts, the fuel station and its top lane, the repair lane, opened by the stick;
    // once the lane's first car has parked, its worker zone paid: the repair worker repairs that car.
    [Fact]
    public void ARepairWorkerHiredBesideItsLanesParkedCarRepairsIt()
    {
        PlayerController player = Play.Boot(0);
        FuelStation station = UnityEngine.Object.FindObjectOfType<FuelStation>();
        Lane lane = station.TopLane;
        Vector3 open = Get<UnlockZone>(station, "_stationZone").transform.position, top = lane.RevenueZone.transform.position,
            hire = Get<UnlockZone>(lane, "_workerZone").transform.position;
        // 210 money covers opening the station and the top lane, then hiring that lane's worker
        // once its car has parked.
        player.Account().Gain(Scenes.Money, 210);
        Play.Walk((open.x - 2f, player.transform.position.z), (open.x - 2f, open.z), (open.x, open.z));
        Play.Release(1.5f);
        Play.Walk((open.x - 2f, open.z), (top.x - 2f, top.z), (top.x, top.z));
        Play.Release(1f);
        while (!lane.CarIsParked) EngineLoop.Run(0.5f);
        Car car = lane.CurrentCar;
        Play.Walk((top.x - 2f, hire.z - 2f), (hire.x, hire.z - 2f), (hire.x, hire.z));
        Play.Release(1f);
        Assert.True(lane.GetComponentInChildren<RepairWorkerController>().isActiveAndEnabled);
        EngineLoop.Run(6f);
        Assert.True(car.IsRepaired && !car.Data.BrokenPart);
        Assert.NotSame(car, lane.CurrentCar);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A repair worker, its bench and bin set, and a car wanting the repair, parked.
    Car RepairCar(Repair repair)
    {
        NewWorld<RepairWorkerController>();
        // The repair worker may use only the part bench and the bin; zone index 0 is the single
        // zone RepairCar builds at z 3.
        foreach (var (field, value) in new (string, object)[] { ("_availabledBenches", new[] { partBench }), ("_binBench", bin), ("_defaultPartToRepair", 0), ("_carZoneIndexes", new[] { 0 }) })
            Set(worker, field, value);
        // The car's broken and burned flags follow from the requested repair, so exactly one of
        // them is set.
        return Arrive(Data(("_repairRequested", repair), ("_brokenPart", repair == Repair.BrokenPart), ("_burnedPart", repair == Repair.BurnedPart)), repair, (go, zone) => zone(new Vector3(0, 0, 3)));
    }

    [Fact]
    public void RepairWorkerFitsABenchPartForTheBrokenOneWhichItBinsThenIdles()
    {
        Car car = RepairCar(Repair.BrokenPart);
        CarPart broken = car.RepairZones[0].Part;
        EngineLoop.Run(15f);

        // The only CarPart left on the car is fixed, the broken one is in the bin, and the bin
        // holds a BrokenPart.
        Assert.True(car.IsRepaired && !car.Data.BrokenPart);
        Assert.True(car.GetComponentsInChildren<CarPart>().Single().IsFixed);
        Assert.True(broken.IsInBin && bin.HasAvailablePart(Repair.BrokenPart));
        Assert.Equal(new[] { car }, exited);
        Assert.True(AtIdle);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The worker's level unloaded: a part taken off a car of the next one reaches it no more.
    [Fact]
    public void ADestroyedRepairWorkerHearsNoMorePartSignals()
    {
        RepairCar(Repair.BrokenPart);
        // Unity destroys the object at the end of the frame, so one step is run before the signal
        // is sent.
        UnityEngine.Object.Destroy(worker.gameObject);
        EngineLoop.Step(0.02f);
        var log = new System.IO.StringWriter();
        System.IO.TextWriter console = Console.Out;
        // Console output is captured while the signal runs, and the finally block restores it even
        // if the call throws. Nothing may be written.
        Console.SetOut(log);
        try { KetchappLib.SignalsSystem.SignalSystem<CAR.Entity.CarSignals>.InvokeSignal(CAR.Entity.CarSignals.OnCarPartRemoved, Repair.BrokenPart); }
        finally { Console.SetOut(console); }
        Assert.Equal("", log.ToString());
    }

    [Fact]
    public void RepairWorkerBinsABurnedPartWithNoBenchPart()
    {
        Car car = RepairCar(Repair.BurnedPart);
        CarPart burned = car.RepairZones[0].Part;
        EngineLoop.Run(15f);

        // With no bench part used, the burned part goes to the bin and the car still counts as
        // repaired.
        Assert.True(burned.IsInBin && car.IsRepaired && !car.Data.BurnedPart);
        Assert.Equal(new[] { car }, exited);
        Assert.True(AtIdle);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
