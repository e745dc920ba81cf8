/*
 * Tests fuelling and painting in two ways. NewWorld and its helpers build a small world by hand:
 * the managers, a worker with a no-tool state, a fuel state and a paint-gun state, five tool
 * benches, and a fuel station whose main lane holds the benches. Cars with a fuel or paint spec
 * are then handed to the station, and the worker is moved and time advanced. The other tests boot
 * the whole game through Play.Boot with a seed and walk a player between benches and car zones.
 * The shared fields station, worker, the benches and exited are filled by NewWorld and Arrive, so
 * NewWorld must run before FuelCar, PaintCar or Paint.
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
using CharacterController = CAR.CharacterController;

public class FuelPaintTests
{
    internal FuelStation station;
    internal CharacterController worker;
    FuelToolBench redHose, greenHose;
    internal PaintBucketToolBench blueBucket, redBucket;
    internal PaintGunToolBench gunBench;
    /// <summary>
    /// Receives each car that the station's exit callback in Arrive reports as leaving.
    /// </summary>
    readonly List<Car> exited = new List<Car>();

    /// <summary>
    /// The object is kept inactive while it is parented, placed, given its component and set, so
    /// the component's Awake and OnEnable see the settings only at the SetActive(true).
    /// </summary>
    internal static T Build<T>(string name, Transform parent, Action<T> set = null, Vector3 position = default) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        T component = go.AddComponent<T>();
        set?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>
    /// Builds an unsettled ParticleSystem, used wherever a field wants an effect.
    /// </summary>
    internal static ParticleSystem Fx(Transform parent, string name = "Fx") => Build<ParticleSystem>(name, parent);

    /// <summary>
    /// Collides with every layer (~0 sets all bits). Its local position is set again inside the
    /// setup because Build is given no position.
    /// </summary>
    static TriggerEvent Trigger(Transform parent, Vector3 position) => Build<TriggerEvent>("Trigger", parent, t =>
    {
        t.transform.localPosition = position;
        t.gameObject.AddComponent<BoxCollider>();
        t.TriggerWithLayers = ~0;
    });

    /// <summary>
    /// Builds a two-point spline from a to b and gives the same spline to both a Road and a
    /// SplineMeshInstantiator on one object.
    /// </summary>
    internal static SplineMeshInstantiator Path(Vector3 a, Vector3 b)
    {
        var go = new GameObject("Path");
        var spline = go.AddComponent<CurvySpline>();
        spline.Add().transform.position = a;
        spline.Add().transform.position = b;
        Set(go.AddComponent<Road>(), "_spline", spline);
        Set(go.AddComponent<SplineMeshInstantiator>(), "_spline", spline);
        return go.GetComponent<SplineMeshInstantiator>();
    }

    static UnlockZone Zone() => Build<UnlockZone>("Zone", null, zone =>
    {
        zone.gameObject.AddComponent<BoxCollider>();
        // The zone's account, conditions and events are filled in before activation, as Build
        // requires.
        Set(zone, "_account", new Vault.Account("zone") { stats = ScriptableObject.CreateInstance<IncrementalStat>() });
        Set(zone, "_unlockConditionsData", ScriptableObject.CreateInstance<UnlockConditionsByPriceData>());
        Set(zone, "_events", new UnlockZone.InspectorEvents { EventZoneUnlocked = new UnityEvent<bool>(), EventCurrentConditionSuccess = new UnityEvent<UnlockZone>() });
    });

    // The managers, a worker with its no-tool, fuel and paint gun states away from the car, the
    // benches (red and green hoses, blue and red buckets, a gun) and a fuel station whose main
    // lane, open, holds them.
    internal void NewWorld()
    {
        EngineLoop.Reset();
        // A new folder under the temp path for each world, named with a fresh Guid, so no two
        // worlds share a persistent data path.
        EngineLoop.SetPersistentDataPath(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fuelpaint-tests-" + Guid.NewGuid()));
        Build<AudioManager>("Audio", null, audio => audio.channelsData = new List<AudioManager.ChannelData>());
        var level = ScriptableObject.CreateInstance<SceneLevelData>();
        // Fills the Level property's backing field directly with a bare TestLevel, and gives that
        // level data to a LevelManager the same way.
        Set(level, "<Level>k__BackingField", new GameObject("Level").AddComponent<TestLevel>());
        Set(new GameObject("Levels").AddComponent<LevelManager>(), "<ActiveLevelData>k__BackingField", level);
        // GameManager and StationsManager exist but are disabled, so their own Unity update calls
        // don't run.
        Build<GameManager>("Game", null, game => game.enabled = false);
        Build<StationsManager>("Cars", null, cars => cars.enabled = false);
        Build<VibrationManager>("Vibrations", null);
        Build<SharedManager>("Shared", null);
        Build<MenuManager>("Menus", null, menus => menus.UseScreenSpaceCamera = false);
        var misc = ScriptableObject.CreateInstance<MiscData>();
        // Five materials with a null shader, enough to fill the paint materials array.
        Set(misc, "_paintMaterials", Enumerable.Range(0, 5).Select(i => new Material((Shader)null)).ToArray());
        Build<ResourcesTools>("Resources", null, resources => Set(resources, "_miscData", misc));

        var go = new GameObject("Worker");
        go.SetActive(false);
        // The worker starts at z 50, well away from the car's zones at z ±3.
        go.transform.position = new Vector3(0, 0, 50);
        go.AddComponent<UnityEngine.CharacterController>();
        worker = go.AddComponent<CharacterMover>().GetComponent<CharacterController>();
        Set(worker, "_mecanimAnimator", go.AddComponent<Animator>());
        go.AddComponent<CharacterAnimator>();
        var states = go.AddComponent<CharacterStateManager>();
        // The state manager starts in NoToolState. The fuel and paint-gun states are added after
        // it as components on the same object.
        Set(states, "currentState", go.AddComponent<NoToolState>());
        Set(states, "onStateChange", new UnityEvent<CharacterStateBase, CharacterStateBase>());
        var fuel = go.AddComponent<FuelState>();
        Set(fuel, "_followTransform", new GameObject("Follow").transform);
        var nozzle = Build<FuelTool>("Nozzle", go.transform, tool =>
        {
            Set(tool, "_gunVisual", new GameObject("Nozzle").transform);
            Set(tool, "_startFX", Fx(tool.transform));
            // A very short water display so a fill doesn't wait on it.
            Set(tool, "_waterDisplayDuration", 0.1f);
        });
        Set(fuel, "_tool", nozzle);
        var paint = go.AddComponent<PaintGunState>();
        Set(paint, "_splineController", Build<SplineController>("Spline", go.transform));
        // An exit threshold of 0.5. TheGunPutAwayIsTakenAgain lowers it to 0.
        Set(paint, "_exitThreshold", 0.5f);
        var gun = Build<PaintGunTool>("Gun", go.transform, tool =>
        {
            foreach (string color in new[] { "_emptyGun", "_blueGun", "_redGun", "_yellowGun", "_greenGun" })
                Set(tool, color, new PaintGunTool.PaintGunInfo { gameObject = new GameObject(color), fx = Fx(tool.transform) });
            Set(tool, "_followTransform", new GameObject("Spray").transform);
        });
        Set(paint, "_paintGun", gun);
        Set(worker, "_characterStateManager", states);
        Set(worker, "_painter", go.AddComponent<P3dPaintSphere>());
        // Activated only once every state, tool and reference is set.
        go.SetActive(true);

        // Both hoses share the fuel state and nozzle and differ only in _fuelType. Both buckets
        // share the paint state and gun and differ in _paintColor. The gun bench has no colour.
        ToolBench[] benches =
        {
            redHose = Bench<FuelToolBench>(fuel, nozzle, "_fuelType", CarData.EFuelType.Red),
            greenHose = Bench<FuelToolBench>(fuel, nozzle, "_fuelType", CarData.EFuelType.Green),
            blueBucket = Bench<PaintBucketToolBench>(paint, gun, "_paintColor", CarData.EPaintType.Blue),
            redBucket = Bench<PaintBucketToolBench>(paint, gun, "_paintColor", CarData.EPaintType.Red),
            gunBench = Bench<PaintGunToolBench>(paint, gun, null, null),
        };

        UnlockZone zone = Zone();
        // Builds a lane's object inactive and fills its component's fields from the dictionary.
        // The worker zone and the revenue zone are the same zone, there are no workers, the front
        // road runs along x and the spline mesh along z.
        T Lane<T>(string name, ToolBench[] laneBenches) where T : Lane
        {
            var lane = new GameObject(name);
            lane.SetActive(false);
            var fields = new Dictionary<string, object>
            {
                ["_station"] = station, ["_pos"] = lane.transform, ["_workerZone"] = zone, ["_revenueZone"] = zone, ["_workers"] = new WorkerController[0],
                ["_characterToolBenches"] = laneBenches, ["_frontRoad"] = Path(Vector3.zero, new Vector3(10, 0, 0)).GetComponent<Road>(),
                ["_traficLight"] = Build<TraficLight>("Light", lane.transform, light => Set(light, "_mesh",
                    Build<MeshRenderer>("Mesh", light.transform, mesh => mesh.materials = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) }))),
                ["_moneyDroppedStack"] = Build<VaultCollectibleStack>("Stack", lane.transform, stack => stack.gameObject.AddComponent<PackedStackSettings>()), ["_account"] = new Vault.Account("lane"),
                ["_revenueStat"] = ScriptableObject.CreateInstance<IncrementalStat>(), ["_revenueDisplay"] = Build<TextMeshProUGUI>("Revenue", lane.transform),
                ["_precomputedSplineMesh"] = Path(Vector3.zero, new Vector3(0, 0, 10)),
            };
            // The component is added while the object is inactive, so its Awake waits for
            // activation.
            T component = lane.AddComponent<T>();
            foreach (var field in fields) Set(component, field.Key, field.Value);
            return component;
        }
        // Two routes lead to the same station: the one that Build returns, and the one that the
        // setup callback assigns up front.
        station = Build<FuelStation>("Station", null, s =>
        {
            // Needed before the lanes are built below: each lane's dictionary reads the station
            // field when Lane is called, so without this line _station would be null, or the
            // previous world's station.
            station = s;
            foreach (var (field, value) in new (string, object)[] { ("_stationZone", zone), ("_transitionWith", new UnlockZone[0]),
                ("_toolSlotHolders", new Transform[0]), ("_splineMeshInstantiator", Path(new Vector3(-10, 0, 0), Vector3.zero)),
                ("_mainLane", Lane<MainLane>("Main", benches)), ("_topLane", Lane<Lane>("Top", new ToolBench[0])), ("_bottomLane", Lane<Lane>("Bottom", new ToolBench[0])) })
                Set(s, field, value);
        });
        EngineLoop.Step(0.02f);
        // The main lane is opened only after one 0.02 s step has run on the activated station.
        station.MainLane.SetActive(true, false);
    }

    /// <summary>
    /// Every bench, hoses included, is given the PaintGunWithColor tool type. Its trigger is a
    /// BoxCollider on the bench itself.
    /// </summary>
    T Bench<T>(CharacterStateBase state, MonoBehaviour tool, string colorField, object color) where T : ToolBench
        => Build<T>(typeof(T).Name, null, bench =>
        {
            bench.gameObject.AddComponent<MeshRenderer>();
            Set(bench, "_trigger", bench.gameObject.AddComponent<BoxCollider>());
            Set(bench, "_characterState", state);
            Set(bench, "_toolData", tool);
            Set(bench, "<ToolType>k__BackingField", CharacterController.EToolType.PaintGunWithColor);
            if (colorField != null) Set(bench, colorField, color);
            // Only buckets get a selected effect.
            if (bench is PaintBucketToolBench) Set(bench, "_selectedFX", Fx(bench.transform));
        });

    // A car whose spec sits beside it, wanting what data asks, handed to the station.
    Car Arrive<TSpec>(CarData data, Action<TSpec> set) where TSpec : CarSpec
    {
        var go = new GameObject("Car");
        go.SetActive(false);
        // The car starts at x −10, the start of the station's path, with Speed 10 on its spline
        // controller.
        go.transform.position = new Vector3(-10, 0, 0);
        go.AddComponent<CarSplineController>().Speed = 10;
        var car = go.AddComponent<Car>();
        var body = Build<MeshRenderer>("Body", go.transform, mesh => mesh.materials = new[] { new Material((Shader)null) });
        foreach (var (field, value) in new (string, object)[] { ("_collider", go.AddComponent<BoxCollider>()), ("_repairZones", new Car.SRepairZone[0]),
            ("_moneySpawnTarget", go.transform), ("_bodyMeshRenderer", body), ("_playerSpline", Build<CurvySpline>("Around", go.transform)),
            ("_paintableTexture", go.AddComponent<P3dPaintableTexture>()), ("_bubble", new Car.SBubble
            {
                _mainBubble = Fx(go.transform, "Bubble"), _emojiWin = Fx(null, "Happy"), _emojiLose = Fx(null, "Angry"),
                _redFuel = Fx(go.transform, "RedFuel"), _bluePaint = Fx(go.transform, "BluePaint"),
            }) })
            Set(car, field, value);
        // The spec is a child built before the car activates. The car then takes its data, is
        // initialised and is assigned, in that order.
        Build<TSpec>("Spec", go.transform, set);
        go.SetActive(true);
        car.ApplyCarData(data);
        car.Init("car");
        station.AssignCar(car, (leaving, zone) => exited.Add(leaving));
        // Runs 1.5 s so the car can cover the 10 units to the lane before the test acts.
        EngineLoop.Run(1.5f);
        return car;
    }

    /// <summary>
    /// The car asks for red fuel. Its tank trigger sits at local z 3, where
    /// TheWrongFuelMakesTheCarAngry moves the worker.
    /// </summary>
    Car FuelCar() => Arrive<FuelCarSpec>(Data("_fuelType", CarData.EFuelType.Red), spec =>
    {
        Set(spec, "_visual", new GameObject("Gauge"));
        Set(spec, "_trigger", Trigger(spec.transform, new Vector3(0, 0, 3)));
        foreach (string fx in new[] { "_fillingToMuchFX", "_shiningFX" }) Set(spec, fx, Fx(spec.transform));
        Set(spec, "_goodSmokeFXs", new[] { Fx(spec.transform, "GoodSmoke") });
        Set(spec, "_badSmokeFXs", new[] { Fx(spec.transform, "BadSmoke") });
    });

    /// <summary>
    /// The car asks for blue paint. Its two paint zones sit at local z 3 and −3, the two spots
    /// Paint walks through in turn.
    /// </summary>
    internal Car PaintCar() => Arrive<PaintingCarSpec>(Data("_paintingRequested", CarData.EPaintType.Blue), spec =>
    {
        Set(spec, "_paintingZone", new[] { new PaintingCarSpec.SPaintingZone { Trigger = Trigger(spec.transform, new Vector3(0, 0, 3)), OptionalMeshRenderers = new MeshRenderer[0] },
            new PaintingCarSpec.SPaintingZone { Trigger = Trigger(spec.transform, new Vector3(0, 0, -3)), OptionalMeshRenderers = new MeshRenderer[0] } });
        Set(spec, "_colorPainterName", "_Color");
        Set(spec, "_colorMaskName", "_Mask");
        Set(spec, "_blueColor", Color.blue);
        Set(spec, "_redColor", Color.red);
    });

    static CarData Data(string field, object value)
    {
        var data = ScriptableObject.CreateInstance<CarData>();
        Set(data, field, value);
        return data;
    }

    /// <summary>
    /// Looks only for instantiated copies, whose names end in "(Clone)". The originals built by Fx
    /// never match.
    /// </summary>
    static bool Shown(string fx) => UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Any(p => p.name == fx + "(Clone)");

    // The worker takes the bucket of the colour, then the gun, and walks through the car's zones.
    internal void Paint(Car car, CarData.EPaintType color)
    {
        // The bucket is taken before the gun. Each position is held for 0.1 s so the zone triggers
        // fire, and the 1.5 s at the end lets the car react.
        worker.SwitchTool(color == CarData.EPaintType.Blue ? blueBucket : redBucket);
        worker.SwitchTool(gunBench);
        EngineLoop.Run(0.1f);
        worker.transform.position = new Vector3(0, 0, 3);
        EngineLoop.Run(0.1f);
        worker.transform.position = new Vector3(0, 0, -3);
        EngineLoop.Run(1.5f);
    }

    // The game as it starts, the player given the money for the fuel station (its zone at x 34,
    // z 30; its main lane's car at x 0, z 36): the blue and red buckets (z 30, 42) and the gun
    // between them (z 36) on the car's left, the red and green hoses (z 31, 37) on its right.
    [Fact]
    public void AtTheFuelStationAPaintCarGivenTheWrongColourIsAngryAndAFuelCarFilledWithItsFuelIsHappy()
    {
        PlayerController player = Play.Boot(0);
        Lane lane = UnityEngine.Object.FindObjectOfType<FuelStation>().MainLane;
        // Fifty units of money pay for the station's zone. After the walk onto the zone,
        // Release(1f) lets go of the stick.
        player.Account().Gain(Scenes.Money, 50);
        Play.Walk((32f, -2f), (32f, 30f), (34f, 30f));
        Play.Release(1f);
        Assert.True(lane.IsActive);
        while (!lane.CarIsParked) EngineLoop.Run(0.5f);
        Car car = lane.CurrentCar;
        Assert.NotNull(car.GetComponentInChildren<PaintingCarSpec>());

        // The bucket of the other colour (round the blue one to the red), then the gun, then the
        // car's paint zones.
        float bucket = car.Data.PaintingRequested == CarData.EPaintType.Blue ? 42f : 30f;
        Play.Walk((32f, 26f), (-8.5f, 26f), (-8.5f, bucket), (-5.5f, bucket));
        Play.Walk((-5.5f, 36f));
        Assert.IsType<PaintGunToolBench>(player.CurrentToolBench);
        // Walks past the car's two paint zones at x −2.5.
        Play.Walk((-2.5f, 38f), (-2.5f, 34f));
        Assert.True(car.GetComponentInChildren<PaintingCarSpec>().IsFullPainted && car.GetComponentInChildren<PaintingCarSpec>().IsWrongColor);
        Assert.True(Shown("_emojiLose") && !Shown("_emojiWin"));

        // Around the car's front to the hose of the next car's fuel, then the tank, the finger held
        // while it fills.
        Play.Walk((-2.5f, 41f), (7.5f, 41f));
        while (lane.CurrentCar == car || !lane.CarIsParked) EngineLoop.Run(0.5f);
        car = lane.CurrentCar;
        // The right hose this time: red at z 31, green at z 37.
        float hose = car.Data.FuelType == CarData.EFuelType.Red ? 31f : 37f;
        Play.Walk((7.5f, hose), (6f, hose));
        EngineLoop.Run(0.5f);
        Assert.IsType<FuelState>(player.CurrentState);
        // Walks to the tank at x 2.5 and stays there 1.5 s, long enough for the fill to be done.
        Play.Walk((2.5f, 34f));
        EngineLoop.Run(1.5f);
        var spec = car.GetComponentInChildren<FuelCarSpec>();
        Assert.True(spec.IsDone && spec.IsPerfectFillingUp && !spec.IsWrongFuel);
        Assert.True(Shown("_emojiWin"));
        Assert.True(Get<ParticleSystem[]>(spec, "_goodSmokeFXs")[0].isPlaying);
        // Exceptions the loop caught along the way would fail the test here.
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The game as it starts, the cars drawn from the seed, the fuel station's zone paid by the stick
    // (walked to beside the column of zones): its main lane, whose first car has parked.
    static Lane OpenedFuelStation(int seed, out PlayerController player)
    {
        player = Play.Boot(seed);
        FuelStation station = UnityEngine.Object.FindObjectOfType<FuelStation>();
        Vector3 zone = Get<UnlockZone>(station, "_stationZone").transform.position;
        player.Account().Gain(Scenes.Money, 50);
        // Walks along the column at x two units short of the zone, up to the zone's z, then steps
        // onto it.
        Play.Walk((zone.x - 2f, player.transform.position.z), (zone.x - 2f, zone.z), (zone.x, zone.z));
        Play.Release(1f);
        while (!station.MainLane.CarIsParked) EngineLoop.Run(0.5f);
        return station.MainLane;
    }

    /// <summary>
    /// Single throws unless exactly one component of the lane matches, so each call names one
    /// bench.
    /// </summary>
    static Vector3 At<T>(Lane lane, Func<T, bool> which) where T : Component => lane.GetComponentsInChildren<T>().Single(which).transform.position;

    // Seed 0: the car wants red paint. The wrong bucket taken and put back, the right one, then the
    // gun, carried to the edge of the wrong bucket's area, which offers its bucket again.
    [Fact]
    public void TheGunTakenWithTheRightBucketAfterTheWrongOneStaysInHandAndPaintsTheCarInItsColour()
    {
        Lane lane = OpenedFuelStation(0, out PlayerController player);
        Car car = lane.CurrentCar;
        PaintingCarSpec spec = car.GetComponentInChildren<PaintingCarSpec>();
        Vector3 right = At<PaintBucketToolBench>(lane, b => b.PaintColor == car.Data.PaintingRequested),
            wrong = At<PaintBucketToolBench>(lane, b => b.PaintColor != car.Data.PaintingRequested), gun = At<PaintGunToolBench>(lane, b => true);
        // Comes at the wrong bucket from 6 units below it, and waits 0.6 s on it so it is taken.
        Play.Walk((wrong.x, wrong.z - 6f), (wrong.x, wrong.z));
        EngineLoop.Run(0.6f);
        // Steps 2.5 units to the left before crossing to the right bucket, then steps onto it.
        Play.Walk((wrong.x - 2.5f, wrong.z), (right.x - 2.5f, right.z), (right.x, right.z));
        EngineLoop.Run(0.6f);
        // Carries the gun to 4 units above the wrong bucket, as far as the edge of that bucket's
        // area.
        Play.Walk((gun.x, gun.z), (gun.x, wrong.z + 4f));
        EngineLoop.Run(0.6f);
        // Walks through each paint zone's trigger in the order the spec lists them.
        foreach (PaintingCarSpec.SPaintingZone zone in Get<PaintingCarSpec.SPaintingZone[]>(spec, "_paintingZone"))
            Play.Walk((zone.Trigger.transform.position.x, zone.Trigger.transform.position.z));
        Assert.True(spec.IsFullPainted && !spec.IsWrongColor);
        Assert.True(Shown("_emojiWin"));
        // Three seconds let the painted car leave and the next one take the lane.
        EngineLoop.Run(3f);
        Assert.NotSame(car, lane.CurrentCar);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Seed 2: the car wants red fuel. The wrong hose taken and put back, the right one, then the
    // tank's edge from behind: the finger let go midway drains the bar; walked back to the tank, the
    // fill is done, the right hose in hand.
    [Fact]
    public void AFillLetGoMidwayIsDoneAgainAtTheTankWithTheRightHose()
    {
        Lane lane = OpenedFuelStation(2, out PlayerController player);
        Car car = lane.CurrentCar;
        FuelCarSpec spec = car.GetComponentInChildren<FuelCarSpec>();
        FuelToolBench right = lane.GetComponentsInChildren<FuelToolBench>().Single(b => b.FuelType == car.Data.FuelType);
        Vector3 wrong = At<FuelToolBench>(lane, b => b != right), tank = Get<TriggerEvent>(spec, "_trigger").transform.position;
        // Comes at the wrong hose from 1.5 units to its right, and returns the same way to put it
        // back.
        Play.Walk((wrong.x + 1.5f, wrong.z), (wrong.x, wrong.z));
        EngineLoop.Run(0.6f);
        Play.Walk((wrong.x + 1.5f, wrong.z), (right.transform.position.x + 1.5f, right.transform.position.z), (right.transform.position.x, right.transform.position.z));
        EngineLoop.Run(0.6f);
        // Stops 0.9 units short of the tank's trigger. Releasing after 0.3 s ends the fill before
        // it is done.
        Play.Walk((tank.x, tank.z - 0.9f));
        EngineLoop.Run(0.3f);
        Play.Release(1f);
        Assert.False(spec.IsDone);
        // Backs off to 2 units from the tank and returns, which starts the fill again with the
        // same hose.
        Play.Walk((tank.x, tank.z - 2f), (tank.x, tank.z - 0.9f));
        EngineLoop.Run(0.5f);
        Assert.Same(right, player.CurrentToolBench);
        EngineLoop.Run(1f);
        Assert.True(spec.IsDone && spec.IsPerfectFillingUp && !spec.IsWrongFuel);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheWrongFuelMakesTheCarAngry()
    {
        NewWorld();
        Car car = FuelCar();
        // The car asks for red fuel and the worker brings the green hose to its tank.
        worker.SwitchTool(greenHose);
        EngineLoop.Run(0.2f);
        worker.transform.position = new Vector3(0, 0, 3);
        EngineLoop.Run(1f);

        Assert.True(car.GetComponentInChildren<FuelCarSpec>().IsWrongFuel);
        Assert.True(Shown("Angry") && !Shown("Happy"));
        Assert.True(Get<ParticleSystem[]>(car.GetComponentInChildren<FuelCarSpec>(), "_badSmokeFXs")[0].isPlaying);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Linked to a tank twice, the worker's fuel state holds one handler on the game's start, none
    // once the worker is gone.
    [Fact]
    public void LinksToATankLeaveOneStartHandlerReleasedWithTheWorker()
    {
        NewWorld();
        Car car = FuelCar();
        FuelState fuel = worker.FuelState;
        // Reads GameManager's private static field that holds the OnStartAndOngoingStateEnter
        // delegate, and counts the handlers whose target is this fuel state. When there are no
        // handlers the field is null and the count is 0.
        int Handlers() => (typeof(GameManager).GetField(nameof(GameManager.OnStartAndOngoingStateEnter), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
            .GetValue(null) as Action)?.GetInvocationList().Count(handler => handler.Target == fuel) ?? 0;
        int before = Handlers();
        worker.LinkFuelTank(car);
        worker.LinkFuelTank(car);
        // Two links to the same tank add only one handler.
        Assert.Equal(before + 1, Handlers());
        UnityEngine.Object.Destroy(worker.gameObject);
        // Destroy takes effect at the end of a frame, so one step is run before the count is read.
        EngineLoop.Step(0.02f);
        Assert.Equal(0, Handlers());
    }

    [Fact]
    public void ACarAskingForBluePaintIsPaintedBlueWithTheBucketAndGunReactsHappyAndLeaves()
    {
        NewWorld();
        Car car = PaintCar();
        // The blue paint bubble is already playing by the time the car has arrived.
        Assert.True(Get<Car.SBubble>(car, "_bubble")._bluePaint.isPlaying);

        Paint(car, CarData.EPaintType.Blue);
        Assert.Equal(Color.blue, car.BodyMeshRenderer.material.color);
        Assert.True(car.GetComponentInChildren<PaintingCarSpec>().IsFullPainted);
        Assert.True(Shown("Happy"));
        EngineLoop.Run(3f);
        // Exactly this car, and no other, reached the exit callback.
        Assert.Equal(new[] { car }, exited);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheGunPutAwayIsTakenAgain()
    {
        NewWorld();
        // As the example's scene leaves it, each gun put away counts as a car painted.
        Set(worker.PaintGunState, "_exitThreshold", 0f);
        // Runs twice, so the second pass takes the gun again after OnCarFinished has put it away.
        for (int i = 0; i < 2; i++)
        {
            worker.SwitchTool(blueBucket);
            worker.SwitchTool(gunBench);
            EngineLoop.Run(0.1f);
            // The paint state still holds its gun after being taken again.
            Assert.True(Get<PaintGunTool>(worker.PaintGunState, "_paintGun") != null);
            worker.OnCarFinished();
            EngineLoop.Run(0.1f);
        }
        Assert.Empty(EngineLoop.Exceptions);
    }
}
