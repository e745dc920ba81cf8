/*
 * Builds washing scenes in two ways and drives them. Some tests boot the whole game and walk it
 * with the Play helpers. Others assemble a small world by hand: a car whose WashingCarSpec has six
 * zones, a player with sponge and water-jet states, tool benches and the managers, all wired field
 * by field. Objects are mostly created inactive, filled in, then activated, so their components
 * start with their fields already set. Helpers then move a foam-tagged body or a jet body over the
 * zone triggers, or teleport the player, and run EngineLoop. The tests read each zone's dirt, foam
 * and jet flags and the spec's IsDone, and every test ends by asserting that EngineLoop recorded
 * no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using CAR;
using CAR.CharacterStates;
using CAR.Managers;
using CAR.Tools;
using DalbeNix.AudioManager;
using DalbeNix.CameraManager;
using DalbeNix.CharacterController.Scripts.Runtime;
using DalbeNix.LevelManager;
using DalbeNix.LevelManager.Levels.Scenes;
using DalbeNix.Menus;
using DalbeNix.VibrationManager;
using DalbeNix.Vault;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using Lofelt.NiceVibrations;
using PaintIn3D;
using Shapes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static TestUtil;

public class WashingTests
{
    /// <summary>
    /// Passing false to SetParent keeps the local transform, so the position given is relative to
    /// the parent. With a null parent the object stays at the scene root, where local and world
    /// positions are the same. For example, Child(zone, "Foam", Vector3.zero) sits exactly on its
    /// zone.
    /// </summary>
    static GameObject Child(Transform parent, string name, Vector3 position, params System.Type[] components)
    {
        GameObject child = new GameObject(name, components);
        child.transform.SetParent(parent, false);
        child.transform.localPosition = position;
        return child;
    }

    /// <summary>
    /// Every effect here is a bare ParticleSystem on a child named "FX" at the parent's origin,
    /// enough for code that plays or stops it.
    /// </summary>
    static ParticleSystem Fx(Transform parent) => Child(parent, "FX", Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

    // A car as its prefab holds it, with a washing spec of six zones two apart along +x, each a
    // trigger from the car's side (z 0) to the path beside it (z -2) with its foam (renderer and
    // particles), and the water-jet spline along that path.
    internal static WashingCarSpec DirtyCar(out Car car)
    {
        // The car stays inactive until every serialized field below is filled, so its components
        // see a complete setup when the object is activated at the end.
        GameObject go = new GameObject("Car");
        go.SetActive(false);
        go.AddComponent<CarSplineController>().Speed = 10f;
        car = go.AddComponent<Car>();
        // An empty repair-zone array: this car has nothing to repair, only washing.
        Set(car, "_repairZones", new Car.SRepairZone[0]);
        Set(car, "_moneySpawnTarget", go.transform);
        Set(car, "_playerSpline", Child(go.transform, "PlayerSpline", Vector3.zero, typeof(CurvySpline)).GetComponent<CurvySpline>());
        Set(car, "_bubble", new Car.SBubble {_mainBubble = Fx(go.transform), _emojiWin = Child(go.transform, "Win", Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>()});
        WashingCarSpec spec = Child(go.transform, "Washing", Vector3.zero, typeof(WashingCarSpec)).GetComponent<WashingCarSpec>();
        MeshRenderer body = Child(spec.transform, "Body", Vector3.zero, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        body.material = new Material(Shader.Find("Standard"));
        CurvySpline spline = Child(go.transform, "JetSpline", Vector3.zero, typeof(CurvySpline)).GetComponent<CurvySpline>();
        var zones = new WashingCarSpec.SWashingZone[6];
        for (int i = 0; i < zones.Length; i++)
        {
            // Zone i sits at x = 2i (0, 2, 4, 6, 8, 10). Its box is centred at local z -1 and is 3
            // deep, so it spans z -2.5 to 0.5 and x ±0.5. A body at (2i, 0, 0) on the car side and
            // the jet path at z -2 both lie inside it. The layer mask of -1 has every bit set.
            GameObject zone = Child(go.transform, "Zone" + i, new Vector3(2f * i, 0f, 0f), typeof(BoxCollider), typeof(TriggerEvent));
            zone.GetComponent<TriggerEvent>().TriggerWithLayers = -1;
            zone.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, -1f);
            zone.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 3f);
            // The foam child carries the renderer that the end-to-end test expects to be disabled
            // once the zone is rinsed, plus its own particle effect.
            Transform foam = Child(zone.transform, "Foam", Vector3.zero, typeof(MeshRenderer)).transform;
            Fx(foam);
            zones[i] = new WashingCarSpec.SWashingZone {Trigger = zone.GetComponent<TriggerEvent>(), VisualFoam = foam, OptionalMeshRenderers = new MeshRenderer[0]};
            // One jet-spline control point per zone, at (2i, 0, -2), so the spline runs along the
            // path beside all six zones.
            spline.Add().transform.position = new Vector3(2f * i, 0f, -2f);
        }
        Set(spec, "_washingZone", zones);
        Set(spec, "_waterJetSpline", spline);
        Set(spec, "_waterFX", Fx(spec.transform));
        Set(spec, "_cleanFX", Fx(spec.transform));
        Set(spec, "_foamMinReduceSpeed", 1f);
        Set(spec, "_maskControllerName", "_Mask");
        Set(spec, "_dirtMaskName", "_Dirt");
        Set(spec, "_dirtRange", new Vector2(0.2f, 0.9f));
        // Activation comes only after every field is set; Init is called after activation, on a
        // fully started car.
        go.SetActive(true);
        car.Init("1");
        return spec;
    }

    /// <summary>
    /// Reads the private zone array on every call, and callers index into it straight away, so they
    /// see each zone's flags as they stand at that moment.
    /// </summary>
    internal static WashingCarSpec.SWashingZone[] Zones(WashingCarSpec spec) => Get<WashingCarSpec.SWashingZone[]>(spec, "_washingZone");

    // A body moved over the zones: a sponge (tagged for foam) or a water jet.
    static GameObject Mover(string name, bool jet)
    {
        // Both movers start 10 below the origin, clear of every zone trigger (those span y -0.5 to
        // 0.5). Each has a 0.2 box and a rigidbody, so moving it into a zone can raise trigger
        // events.
        GameObject go = new GameObject(name, typeof(Rigidbody), typeof(BoxCollider));
        go.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
        go.transform.position = Vector3.down * 10f;
        if (!jet)
        {
            // The sponge is only a tagged body; the tag is the enum member's name as a string.
            go.tag = ETag.TagFoam.ToString();
            return go;
        }
        // The jet is built inactive so WaterJetTool starts up with its gun and follow transform
        // already assigned.
        go.SetActive(false);
        WaterJetTool tool = go.AddComponent<WaterJetTool>();
        Set(tool, "_gun", Child(go.transform, "Gun", Vector3.zero));
        Set(tool, "_gunFollow", Child(go.transform, "Follow", Vector3.zero).transform);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Parks the mover at (2·zone, 0, 0) for 0.1 s for each listed zone in turn. It then drops the
    /// mover back to y -10 for another 0.1 s so it leaves the last trigger. For example, Pass(jet,
    /// 3, 5) stands at x 6, then at x 10, then below the car. With no zones listed, it only moves
    /// the mover away.
    /// </summary>
    static void Pass(GameObject mover, params int[] zones)
    {
        foreach (int zone in zones)
        {
            mover.transform.position = new Vector3(2f * zone, 0f, 0f);
            EngineLoop.Run(0.1f);
        }
        mover.transform.position = Vector3.down * 10f;
        EngineLoop.Run(0.1f);
    }

    /// <summary>
    /// The set callback runs on the component while its object is still inactive, so the
    /// component's startup code sees those values once the object is activated. A null parent
    /// leaves the object at the scene root.
    /// </summary>
    static T Build<T>(string name, Transform parent, System.Action<T> set = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        T component = go.AddComponent<T>();
        set?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    // The managers the wash calls on beside the lanes' world: camera (shakes), vibrations, drags, menus, level.
    internal static CameraManager Managers()
    {
        // The camera field is filled from whatever Camera is found on the manager's own object.
        CameraManager camera = Build<CameraManager>("Camera", null, c => Set(c, "camera", c.GetComponent<Camera>()));
        Build<VibrationManager>("Vibrations", null);
        Build<SharedManager>("Shared", null);
        Build<MenuManager>("Menus", null, menus => menus.UseScreenSpaceCamera = false);
        // The level manager's active level data is a fresh SceneLevelData whose Level is a new
        // TestLevel; both are assigned by field name.
        var level = ScriptableObject.CreateInstance<SceneLevelData>();
        Set(level, "<Level>k__BackingField", new GameObject("Level").AddComponent<TestLevel>());
        Set(new GameObject("Levels").AddComponent<LevelManager>(), "<ActiveLevelData>k__BackingField", level);
        return camera;
    }

    // The player with its gauge, its sponge (tagged for foam) and its water jet, and its states
    // for each; the last child is the effect the car plays on it.
    internal static PlayerController Player()
    {
        // Built inactive and placed at (0, 0, -20), outside the benches that Holding creates (z -5
        // to -1 and 0.3 to 5), so no bench trigger is touched until a test moves the player.
        GameObject go = new GameObject("Player");
        go.SetActive(false);
        go.transform.position = Vector3.back * 20f;
        go.AddComponent<UnityEngine.CharacterController>().radius = 0.1f;
        go.AddComponent<Rigidbody>();
        PlayerController player = go.AddComponent<PlayerController>();
        go.AddComponent<CharacterMover>();
        go.AddComponent<CharacterAnimator>();
        var states = go.AddComponent<CharacterStateManager>();
        // The state manager starts in NoToolState, and onStateChange gets a fresh event so it
        // exists when the state changes.
        Set(states, "currentState", go.AddComponent<NoToolState>());
        Set(states, "onStateChange", new UnityEvent<CharacterStateBase, CharacterStateBase>());
        // The interaction gauge gets five Disc children, each assigned to the field of the same
        // name, plus a Slider on the gauge itself.
        var gauge = Build<InteractionUI>("Gauge", go.transform, ui =>
        {
            foreach (string disc in new[] {"_background", "_fillAmount", "_outside", "_inside", "circle"})
                Set(ui, disc, Child(ui.transform, disc, Vector3.zero, typeof(Disc)).GetComponent<Disc>());
            Set(ui, "_slider", ui.gameObject.AddComponent<Slider>());
        });
        foreach (var (field, value) in new (string, object)[] {("_characterStateManager", states), ("_joystick", InputTests.Joystick()),
            ("_painter", go.AddComponent<P3dPaintSphere>()), ("_mecanimAnimator", Child(go.transform, "Skin", Vector3.zero, typeof(Animator)).GetComponent<Animator>()),
            ("_account", new Vault.Account("player")), ("_interactionUI", gauge), ("_interactionDelay", 0.2f), ("_speedBonusVisuals", new GameObject[0])})
            Set(player, field, value);

        // The sponge is a tagged 0.2 box like Mover's sponge, built under the player with its
        // bubble trail and follow point already set.
        SpongeTool sponge = Build<SpongeTool>("Sponge", go.transform, tool =>
        {
            tool.tag = ETag.TagFoam.ToString();
            tool.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
            Set(tool, "_bubbleTrail", Fx(tool.transform));
            Set(tool, "_followTransform", Child(tool.transform, "Follow", Vector3.zero).transform);
        });
        // SpongeState gets the sponge, its spline controller and an exit threshold of 0.5, which
        // TheSpongePutAwayIsTakenAgain lowers to 0.
        Set(go.AddComponent<SpongeState>(), "_sponge", sponge);
        Set(go.GetComponent<SpongeState>(), "_splineController", Child(go.transform, "SpongeSpline", Vector3.zero, typeof(SplineController)).GetComponent<SplineController>());
        Set(go.GetComponent<SpongeState>(), "_exitThreshold", 0.5f);

        WaterJetTool jet = Build<WaterJetTool>("Jet", go.transform, tool =>
        {
            GameObject gun = Child(tool.transform, "Gun", Vector3.zero);
            // The water reaches 2 to the gun's left, the car's side from the path.
            BoxCollider water = Child(gun.transform, "End", Vector3.left * 2f, typeof(BoxCollider), typeof(ParticleSystem)).GetComponent<BoxCollider>();
            water.size = Vector3.one * 0.2f;
            water.enabled = false;
            // The water's end collider starts disabled. A two-point polyline, start and end
            // effects, an audio object with an empty AudioData and a 0.2 s display duration
            // complete the tool.
            var curve = Child(tool.transform, "Water", Vector3.zero, typeof(Curve.PolylineCurve)).GetComponent<Curve.PolylineCurve>();
            curve.AddPoint();
            curve.AddPoint();
            var audio = Child(tool.transform, "Audio", Vector3.zero, typeof(AudioObject)).GetComponent<AudioObject>();
            audio.audioData = ScriptableObject.CreateInstance<AudioData>();
            foreach (var (field, value) in new (string, object)[] {("_gun", gun), ("_anchor", Child(tool.transform, "Anchor", Vector3.zero)),
                ("_gunFollow", Child(tool.transform, "GunFollow", Vector3.zero).transform), ("_collider", water),
                ("_startFX", Fx(tool.transform)), ("_endFX", water.GetComponent<ParticleSystem>()), ("_curve", curve), ("_waterDisplayDuration", 0.2f), ("_audioObject", audio)})
                Set(tool, field, value);
        });
        // WaterJetState holds the jet tool under its "_gun" field and follows its own spline at
        // speed 4.
        Set(go.AddComponent<WaterJetState>(), "_gun", jet);
        Set(go.GetComponent<WaterJetState>(), "_splineController", Child(go.transform, "JetSpline", Vector3.zero, typeof(SplineController)).GetComponent<SplineController>());
        Set(go.GetComponent<WaterJetState>(), "_splineFollowSpeed", 4f);
        Child(go.transform, "Effect", Vector3.zero);
        go.SetActive(true);
        return player;
    }

    // A bench of the player's tool whose trigger spans the car's zones along x and z from z0 to z1.
    internal static T Bench<T>(float z0, float z1, BaseState state, MonoBehaviour tool) where T : ToolBench
        => Build<T>(typeof(T).Name, null, bench =>
        {
            // Centred at x 5 and 14 wide, the trigger spans x -2 to 12, which covers all six zones
            // (x -0.5 to 10.5). Along z it spans exactly z0 to z1. For example, Bench(-5, -1) is
            // centred at z -3 and is 4 deep; Bench(0.3, 5) is centred at z 2.65 and is 4.7 deep.
            bench.transform.position = new Vector3(5f, 0f, (z0 + z1) / 2f);
            BoxCollider trigger = bench.gameObject.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(14f, 2f, z1 - z0);
            Set(bench, "_trigger", trigger);
            Set(bench, "_characterState", state);
            Set(bench, "_toolData", tool);
            Set(bench, "_highlights", new GameObject[0]);
        });

    internal static void Go(PlayerController player, float x, float z, float seconds = 0.3f)
    {
        // Teleports the player on the ground plane (y is always 0) and then runs the loop. The
        // default is 0.3 s; the zone walk uses 0.1 s per zone.
        player.transform.position = new Vector3(x, 0f, z);
        EngineLoop.Run(seconds);
    }

    // The game as it starts: the first car parks at the washing station's main lane (x 0, z 0),
    // the sponge bench on its left, the water jet's behind its right.
    [Fact]
    public void TheSpongeFoamsTheDirtyZonesTheJetRinsesThemAlongTheCarWhichPaysThePlayerAndLeaves()
    {
        PlayerController player = Play.Boot(0);
        Lane lane = Object.FindObjectOfType<WashingStation>().MainLane;
        EngineLoop.Run(1.5f);
        Car car = lane.CurrentCar;
        WashingCarSpec spec = car.GetComponentInChildren<WashingCarSpec>();
        // The dirt pattern is read once the lane's car has had 1.5 s. At least one zone must be
        // dirty, or the foam and rinse checks below would pass over nothing.
        int[] dirt = Enumerable.Range(0, 6).Where(i => Zones(spec)[i].IsDirt).ToArray();
        Assert.NotEmpty(dirt);

        // The sponge taken at its bench foams each dirty zone it is walked over.
        Play.Walk((32f, -2f), (32f, -8.5f), (-6f, -8.5f), (-6f, -5f));
        // The half-second pause at the sponge bench comes before the state is checked.
        EngineLoop.Run(0.5f);
        Assert.IsType<SpongeState>(player.CurrentState);
        Play.Walk((-2.5f, -4f), (-2.5f, 3f));
        Assert.All(dirt, zone => Assert.Equal(WashingCarSpec.FoamPresence.Yes, Zones(spec)[zone].IsFoam));
        // Foam on every dirty zone does not yet make the wash done.
        Assert.False(spec.IsDone);

        // The water jet, once in a clean zone, follows the car's side and rinses every foamed zone.
        Play.Walk((-2.5f, -5f), (3.5f, -5.5f));
        Play.Release(0.6f);
        Assert.IsType<WaterJetState>(player.CurrentState);
        EngineLoop.Run(8f, 0.1f);
        Assert.True(spec.IsDone);
        // A rinsed zone is recognised by its foam renderer being switched off.
        Assert.All(dirt, zone => Assert.False(Zones(spec)[zone].VisualFoam.GetComponent<MeshRenderer>().enabled));

        // The station shows its water, shakes the camera, plays the haptic; the car is happy, drops
        // its money and leaves; the jet put away, the player stays where it is.
        Assert.True(Get<GameObject[]>(Object.FindObjectOfType<WashingStation>(), "_waterMesh")[0].activeSelf);
        Assert.NotEqual(Vector3.zero, Object.FindObjectOfType<CameraManager>().Camera.transform.position);
        // Compares the whole pattern string that HapticPatterns last recorded.
        Assert.Equal("Emphasis 0.085 1", HapticPatterns.LastHaptic);
        // Instantiate appends "(Clone)" to copies, so this counts spawned win emojis and requires
        // exactly one.
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), fx => fx.name == "_emojiWin(Clone)");
        // The position is stored right after the wash, so the 3 s in which the car leaves can be
        // checked not to move the player.
        Vector3 done = player.transform.position;
        EngineLoop.Run(3f);
        Assert.NotSame(car, lane.CurrentCar);
        Assert.Equal(done, player.transform.position);

        // The money walked over is the player's.
        Play.Walk((8f, 4f));
        // The money picked up at (8, 4) must equal the lane's revenue exactly.
        Assert.Equal(lane.Revenue, player.Account().Get(Scenes.Money));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The car foamed as above, its rinse begun, the player steps off the jet bench's area (the path
    // holds it from the stick: it is set down there), which puts the jet away; the jet taken again
    // and walked into the car's path rinses on: the car is washed and leaves.
    [Fact]
    public void TheJetPutAwayMidRinseAndTakenAgainRinsesTheCarOn()
    {
        PlayerController player = Play.Boot(0);
        Lane lane = Object.FindObjectOfType<WashingStation>().MainLane;
        EngineLoop.Run(1.5f);
        Car car = lane.CurrentCar;
        WashingCarSpec spec = car.GetComponentInChildren<WashingCarSpec>();
        ToolBench jet = lane.GetComponentInChildren<WaterJetToolBench>();
        // at is the jet bench's position; path is the point of the jet spline at parameter 0.5.
        Vector3 sponge = lane.GetComponentInChildren<SpongeToolBench>().transform.position, at = jet.transform.position, path = spec.WaterJetSpline.Interpolate(0.5f);
        // The sponge bench is approached from 4.5 below it, and the walk ends 1 below it.
        Play.Walk((32f, -2f), (32f, sponge.z - 4.5f), (sponge.x, sponge.z - 4.5f), (sponge.x, sponge.z - 1f));
        EngineLoop.Run(0.5f);
        // With the sponge, the player walks along x (car - 2.5) from 4 before the car to 3 past
        // it, then to the jet bench, and is held there for 1.5 s.
        Play.Walk((car.transform.position.x - 2.5f, car.transform.position.z - 4f), (car.transform.position.x - 2.5f, car.transform.position.z + 3f),
            (car.transform.position.x - 2.5f, at.z), (at.x, at.z));
        Play.Release(1.5f);
        Assert.True(spec.IsCharacterOnSplinePath);
        // One past the right edge of the bench trigger, at the same z, puts the player just
        // outside the bench's area.
        Go(player, Get<BoxCollider>(jet, "_trigger").bounds.max.x + 1f, player.transform.position.z);
        Assert.IsType<NoToolState>(player.CurrentState);
        // The player walks back onto the bench, gets 0.6 s there, then walks to the spline's
        // midpoint and gets 2 s.
        Play.Walk((at.x, at.z));
        EngineLoop.Run(0.6f);
        Play.Walk((path.x, path.z));
        EngineLoop.Run(2f);
        Assert.True(spec.IsDone);
        EngineLoop.Run(3f);
        Assert.NotSame(car, lane.CurrentCar);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The player, away from any car, holding the sponge or the jet of its bench.
    static PlayerController Holding(bool jet)
    {
        // A fresh world with the game manager disabled. The bench is built with the state and tool
        // the player already owns, and the tool is switched in directly, because the player at z
        // -20 lies outside both benches.
        EngineLoop.Reset();
        Build<GameManager>("Game", null, game => game.enabled = false);
        Managers();
        PlayerController player = Player();
        player.SwitchTool(jet ? Bench<WaterJetToolBench>(-5f, -1f, player.WaterJetState, Get<WaterJetTool>(player.WaterJetState, "_gun"))
            : Bench<SpongeToolBench>(0.3f, 5f, player.SpongeState, Get<SpongeTool>(player.SpongeState, "_sponge")));
        return player;
    }

    /// <summary>
    /// Two rounds check that the sponge can be put away and taken again more than once. The != null
    /// test uses Unity's equality, which also treats a destroyed sponge as null.
    /// </summary>
    [Fact]
    public void TheSpongePutAwayIsTakenAgain()
    {
        PlayerController player = Holding(false);
        ToolBench sponges = player.CurrentToolBench;
        // As the example's scene leaves it, each sponge put away counts as a car washed.
        Set(player.SpongeState, "_exitThreshold", 0f);
        for (int i = 0; i < 2; i++)
        {
            EngineLoop.Run(0.1f);
            Assert.True(Get<SpongeTool>(player.SpongeState, "_sponge") != null);
            player.OnCarFinished();
            EngineLoop.Run(0.1f);
            player.SwitchTool(sponges);
        }
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Each tool runs on its own fresh world. The mouse is up at (200, 200) on step 0, pressed
    /// there on step 1, then dragged 100 px right to (300, 200) for the 25 remaining steps of 0.02
    /// s (0.5 s). At speed 5, the player starting at x 0 must pass x 1 while keeping its tool
    /// state.
    /// </summary>
    [Fact]
    public void PlayerHoldingTheSpongeOrTheJetWalksWhereTheStickPoints()
    {
        foreach (bool jet in new[] {false, true})
        {
            PlayerController player = Holding(jet);
            Set(player, "_defaultSpeed", 5f);
            for (int i = 0; i < 27; i++)
            {
                EngineLoop.SetMouse(new Vector3(i < 2 ? 200 : 300, 200, 0), i > 0);
                EngineLoop.Step(0.02f);
            }
            Assert.Equal(jet ? typeof(WaterJetState) : typeof(SpongeState), player.CurrentState.GetType());
            Assert.True(player.transform.position.x > 1f);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    // Beside a car driving on its nav-mesh, the held jet's anchor follows the car.
    [Fact]
    public void TheJetsAnchorFollowsACarDrivingOnItsNavMesh()
    {
        // The car is at x 10, carries a NavMeshAgent and is flagged as moving. The jet's anchor,
        // starting with the player at x 0, must have moved past x 1 within 0.3 s.
        PlayerController player = Holding(true);
        DirtyCar(out Car car);
        car.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
        car.IsMoving = true;
        car.transform.position = new Vector3(10f, 0f, 0f);
        foreach (var (field, value) in new (string, object)[] {("_car", car), ("_waterJetTargetSpeed", 2f), ("_visualFollowSpeedWithWaterGunOn", 5f)})
            Set(player.WaterJetState, field, value);
        EngineLoop.Run(0.3f);
        Assert.True(Get<WaterJetTool>(player.WaterJetState, "_gun").Anchor.transform.position.x > 1f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Seeding Random with 0 before building the boot makes the parked car's zone pattern after 5.5
    /// s repeatable. The snapshot must contain both a (dirty, no jet) zone and a (clean, jet) zone.
    /// Standing 0.1 s in each zone without a tool must leave every pair unchanged.
    /// </summary>
    [Fact]
    public void AnEmptyHandedPlayerWalkingAlongAParkedCarWashesNothing()
    {
        EngineLoop.Reset();
        Random.InitState(0);
        Scenes.BuildBoot();
        EngineLoop.Run(5.5f);
        WashingCarSpec spec = Object.FindObjectsOfType<Car>().Single(car => car.CurrentLane != null && car.CurrentLane.CarIsParked).GetComponentInChildren<WashingCarSpec>();
        var zones = Zones(spec).Select(zone => (zone.IsDirt, zone.IsWaterJet)).ToArray();
        Assert.Contains((true, false), zones);
        Assert.Contains((false, true), zones);
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        foreach (WashingCarSpec.SWashingZone zone in Zones(spec))
            Go(player, zone.Trigger.transform.position.x, zone.Trigger.transform.position.z, 0.1f);
        Assert.Equal(zones, Zones(spec).Select(zone => (zone.IsDirt, zone.IsWaterJet)));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// With seed 0, DirtyCar's random dirt comes out as exactly two zones, which the assertion
    /// below pins down.
    /// </summary>
    [Fact]
    public void RinsingAZoneWithoutFoamDoesNothingAndLeavingTheStandMidWashStopsIt()
    {
        EngineLoop.Reset();
        Random.InitState(0);
        WashingCarSpec spec = DirtyCar(out Car car);
        int[] dirt = Enumerable.Range(0, 6).Where(i => Zones(spec)[i].IsDirt).ToArray();
        Assert.Equal(2, dirt.Length);
        GameObject sponge = Mover("Sponge", false), jet = Mover("Jet", true);

        // Before the car is parked nothing foams.
        Pass(sponge, dirt[0]);
        Assert.True(Zones(spec)[dirt[0]].IsDirt);

        // Once the car is parked, the jet passes over dirty zone dirt[0] and over zone 5. Neither
        // changes: no foam appears and nothing is rinsed.
        car.Parked(null);
        Pass(jet, dirt[0], 5);
        Assert.True(Zones(spec)[dirt[0]].IsDirt);
        Assert.False(Zones(spec)[5].IsWaterJet);
        Assert.False(spec.IsDone);

        // One zone foamed, then the car leaves: the wash stops where it is.
        Pass(sponge, dirt[0]);
        // A sponge pass over a dirty zone of the parked car sets its IsWaterJet flag.
        Assert.True(Zones(spec)[dirt[0]].IsWaterJet);
        // After ExitStand, a sponge pass over dirt[1] and a jet pass over dirt[0] leave both zones
        // as they were, the water effect is not playing and the wash is not done.
        car.ExitStand(0f, null);
        Pass(sponge, dirt[1]);
        Pass(jet, dirt[0]);
        Assert.True(Zones(spec)[dirt[1]].IsDirt);
        Assert.True(Zones(spec)[dirt[0]].IsWaterJet);
        Assert.False(Get<ParticleSystem>(spec, "_waterFX").isPlaying);
        Assert.False(spec.IsDone);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
