/*
 * Exercises the repair lane. A car with repair zones parks in a lane whose benches hold spare
 * parts, and the player's RepairState carries parts between the bench, the car's zones and the bin
 * as the player is placed on their triggers. NewWorld builds the managers and the player,
 * ParkedCar builds and parks a car, and each test then calls WalkTo. Benches are passed to
 * ParkedCar as factories because Bench reads player.RepairState, which exists only after NewWorld.
 * One test instead boots the game's own scene through Play and walks real paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CAR;
using CAR.CharacterStates;
using CAR.Managers;
using CAR.Tools;
using DalbeNix.CharacterController.Scripts.Runtime;
using DalbeNix.IncremenTool;
using DalbeNix.LevelManager;
using DalbeNix.LevelManager.Levels.Scenes;
using DalbeNix.Menus;
using DalbeNix.Vault;
using PaintIn3D;
using Shapes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static TestUtil;
using Repair = CAR.CarData.ERepairType;

public class RepairTests
{
    internal PlayerController player;
    internal Car car;
    internal BinBench bin;
    /// <summary>
    /// When set, parking is invoked on the lane after its fields are set and before the car is
    /// added.
    /// </summary>
    internal Action<Lane> parking;

    static GameObject Child(GameObject parent, string name, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    static T Trigger<T>(GameObject go, Vector3 size) where T : Component
    {
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        return go.AddComponent<T>();
    }

    static CarPart Part(GameObject parent, Repair type)
    {
        var part = Child(parent, type + " part").AddComponent<CarPart>();
        Set(part, "<RepairType>k__BackingField", type);
        Set(part, "_feedbackFX", part.gameObject.AddComponent<ParticleSystem>());
        return part;
    }

    // The managers the repair state calls, and the player with its gauge and its repair state.
    internal void NewWorld()
    {
        EngineLoop.Reset();
        EngineLoop.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "repair-tests-" + Guid.NewGuid()));
        var level = ScriptableObject.CreateInstance<SceneLevelData>();
        Set(level, "<Level>k__BackingField", new GameObject("Level").AddComponent<TestLevel>());
        Set(new GameObject("Levels").AddComponent<LevelManager>(), "<ActiveLevelData>k__BackingField", level);
        new GameObject("Game").AddComponent<GameManager>().enabled = false;
        new GameObject("Shared").AddComponent<SharedManager>();
        new GameObject("Repair").AddComponent<RepairManager>();
        var menus = new GameObject("Menus");
        menus.SetActive(false);
        menus.AddComponent<MenuManager>().UseScreenSpaceCamera = false;
        menus.SetActive(true);

        var go = new GameObject("Player") { tag = "Character" };
        go.SetActive(false);
        // The player starts at x = 20, outside the bin, the bench area and every car zone, so no
        // trigger fires at start-up.
        go.transform.position = new Vector3(20, 0, 0);
        go.AddComponent<UnityEngine.CharacterController>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        player = go.AddComponent<PlayerController>();
        go.AddComponent<CharacterMover>();
        go.AddComponent<CharacterAnimator>();
        var noTool = go.AddComponent<NoToolState>();
        Set(go.AddComponent<RepairState>(), "_handHoldTransform", Child(go, "Hand", Vector3.up).transform);
        var states = go.AddComponent<CharacterStateManager>();
        Set(states, "currentState", noTool);
        Set(states, "onStateChange", new UnityEvent<CharacterStateBase, CharacterStateBase>());
        var gauge = Child(go, "Gauge");
        // The gauge is deactivated right after it is created, so it starts hidden.
        gauge.SetActive(false);
        var ui = gauge.AddComponent<InteractionUI>();
        foreach (string disc in new[] { "_background", "_fillAmount", "_outside", "_inside", "circle" })
            Set(ui, disc, Child(gauge, disc).AddComponent<Disc>());
        Set(ui, "_slider", gauge.AddComponent<Slider>());
        foreach (var (field, value) in new (string, object)[] { ("_characterStateManager", states), ("_joystick", InputTests.Joystick()),
            ("_painter", go.AddComponent<P3dPaintSphere>()), ("_mecanimAnimator", go.AddComponent<Animator>()),
            ("_interactionUI", ui), ("_interactionDelay", 0.2f), ("_speedBonusVisuals", new GameObject[0]) })
            Set(player, field, value);
        go.SetActive(true);

        // The bin's 2 × 2 × 2 trigger at x = -10 is far from the car and the bench, so WalkTo(-10)
        // reaches only the bin.
        bin = Trigger<BinBench>(new GameObject("Bin"), Vector3.one * 2);
        bin.transform.position = new Vector3(-10, 0, 0);
        Set(bin, "_trigger", bin.GetComponent<BoxCollider>());
    }

    // A car whose zones (x = 2, 4, ...) need the given repairs, taken by a lane whose benches the
    // given ones are, then parked.
    internal Lane ParkedCar(Repair[] repairs, params Func<CarPartBench>[] benches)
    {
        var go = new GameObject("Car");
        go.SetActive(false);
        var car = go.AddComponent<Car>();
        Set(car, "_collider", go.AddComponent<BoxCollider>());
        var body = go.AddComponent<MeshRenderer>();
        body.materials = new[] { new Material((Shader)null) };
        Set(car, "_bodyMeshRenderer", body);
        Set(car, "_moneySpawnTarget", go.transform);
        Set(car, "_readyFX", Child(go, "Ready").AddComponent<ParticleSystem>());
        Child(go, "Manager").AddComponent<CarManager>();
        Set(car, "_repairZones", repairs.Select((type, i) =>
        {
            // Zone i sits at x = 2 + 2i with a 1-unit trigger, so the first zone is at x = 2 and
            // the second at x = 4.
            var zone = Trigger<TriggerEvent>(Child(go, type + " zone", new Vector3(2 + 2 * i, 0, 0)), Vector3.one);
            // A layer mask of 1 selects layer 0, the layer the player and the passing car are on.
            zone.TriggerWithLayers = 1;
            return new Car.SRepairZone { RepairType = type, Trigger = zone, Part = Part(zone.gameObject, type) };
        }).ToArray());
        go.SetActive(true);
        var data = ScriptableObject.CreateInstance<CarData>();
        // Aggregate with no seed throws on an empty array, so repairs must hold at least one type.
        // The flags are ORed, so BrokenPart and BurnedPart together request both.
        Set(data, "_repairRequested", repairs.Aggregate((a, b) => a | b));
        Set(data, "_brokenPart", repairs.Contains(Repair.BrokenPart));
        Set(data, "_burnedPart", repairs.Contains(Repair.BurnedPart));
        car.ApplyCarData(data);
        this.car = car;

        var lane = new GameObject("Lane").AddComponent<Lane>();
        var money = Child(lane.gameObject, "Money");
        money.AddComponent<PackedStackSettings>();
        var stack = money.AddComponent<VaultCollectibleStack>();
        Set(stack, "_baseItemValue", 10);
        var revenue = ScriptableObject.CreateInstance<IncrementalStat>();
        revenue.baseValue = 20;
        // The bench factories run here, so each ParkedCar call creates new bench objects.
        foreach (var (field, value) in new (string, object)[] { ("_characterToolBenches", benches.Select(bench => bench()).ToArray()),
            ("_moneyDroppedStack", stack), ("_account", new Vault.Account("lane") { stats = revenue }), ("_currencyType", ScriptableObject.CreateInstance<Currency>()) })
            Set(lane, field, value);
        parking?.Invoke(lane);
        // The car joins the lane before its arrival transition starts, so it arrives as that
        // lane's car.
        lane.TryToAddCar(car);
        car.TriggerArrivalTransition();
        return lane;
    }

    // A bench holding a spare part of the given type; its trigger, the work area, takes in the car.
    internal CarPartBench Bench(Repair type)
    {
        var go = new GameObject(type + " bench");
        go.SetActive(false);
        go.transform.position = new Vector3(0, 0, 3);
        // The 12 × 2 × 8 trigger centred at (0, 0, 3) spans x -6 to 6 and z -1 to 7. That covers
        // WalkTo(0, 3) and the car zones at z = 0.
        var bench = Trigger<CarPartBench>(go, new Vector3(12, 2, 8));
        var part = Part(go, type);
        Set(bench, "_trigger", go.GetComponent<BoxCollider>());
        Set(bench, "<RepairType>k__BackingField", type);
        Set(bench, "<Part>k__BackingField", part);
        // The bench has a part only for Car.CarModel.Model1.
        Set(bench, "_modelParts", new[] { new CarPartBench.ModelPart { ModelType = Car.CarModel.Model1, Part = part } });
        Set(bench, "_disk", Child(go, "Disk"));
        Set(bench, "_characterState", player.RepairState);
        go.SetActive(true);
        return bench;
    }

    internal void WalkTo(float x, float z = 0)
    {
        player.transform.position = new Vector3(x, 0, z);
        // The player is placed, not walked, and 0.3 s then passes so the triggers it lands in can
        // run their interactions.
        EngineLoop.Run(0.3f);
    }

    // The game as it starts, the player given the money for the fuel station (its zone at x 34,
    // z 30) and its top lane, the repair lane (its zone at x 34, z 38; its car at x -20, z 36, the
    // broken part at its front): the part bench left of the car's front, the bin behind it.
    [Fact]
    public void OnTheRepairLaneABenchPartReplacesTheBrokenPartWhichGoesToTheBinAndTheRepairedCarLeaves()
    {
        player = Play.Boot(0);
        Lane lane = UnityEngine.Object.FindObjectOfType<FuelStation>().TopLane;
        player.Account().Gain(Scenes.Money, 150);
        // 150 coins pay for the fuel station zone and then the repair lane's zone, as asserted by
        // lane.IsActive.
        Play.Walk((32f, -2f), (32f, 30f), (34f, 30f));
        Play.Release(1.5f);
        Play.Walk((32f, 30f), (32f, 38f), (34f, 38f));
        Play.Release(1f);
        Assert.True(lane.IsActive);
        Play.Walk((32f, 27f), (-26f, 27f), (-26f, 37f));
        while (!lane.CarIsParked) EngineLoop.Run(0.5f);
        car = lane.CurrentCar;
        CarPart broken = car.RepairZones[0].Part;
        Assert.True(broken.IsBroken && broken.gameObject.activeSelf);

        // A spare part from the bench, fitted in place of the broken part, which goes to the bin.
        Play.Walk((-26f, 41f));
        EngineLoop.Run(0.5f);
        CarPart spare = player.RepairState.HeldPart;
        Assert.True(spare.IsTaken);
        Play.Walk((-20f, 40f));
        // Fitting the spare at the car's front repairs the car and clears BrokenPart. The broken
        // part is then hidden and held in its place.
        Assert.True(spare.IsFixed && car.IsRepaired && !car.Data.BrokenPart);
        Assert.False(broken.gameObject.activeSelf);
        Assert.Same(broken, player.RepairState.HeldPart);
        Play.Walk((-26f, 40f), (-26f, 32f));
        bin = lane.GetComponentInChildren<BinBench>();
        Assert.True(broken.IsInBin && bin.HasAvailablePart(Repair.BrokenPart));
        Assert.Null(player.CurrentToolBench);
        // 2 s after the repair the lane holds a different car, so the repaired one has left.
        EngineLoop.Run(2f);
        Assert.NotSame(car, lane.CurrentCar);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void APartOfAnotherTypeIsNotFitted()
    {
        NewWorld();
        ParkedCar(new[] { Repair.BrokenPart, Repair.BurnedPart }, () => Bench(Repair.BurnedPart));
        // The bench holds a burned part, but the car's zone at x = 2 needs a broken part, so the
        // spare must not be fitted.
        WalkTo(0, 3);
        CarPart spare = player.RepairState.HeldPart;
        WalkTo(2);
        Assert.True(car.Data.BrokenPart);
        Assert.False(spare.IsFixed || car.IsRepaired);
    }

    [Fact]
    public void ABenchPartThrownBeforeFittingRepairsNothing()
    {
        NewWorld();
        ParkedCar(new[] { Repair.BrokenPart }, () => Bench(Repair.BrokenPart));
        WalkTo(0, 3);
        CarPart spare = player.RepairState.HeldPart;
        // The spare is thrown into the bin before it reaches the car. The zone at x = 2 must then
        // do nothing.
        WalkTo(-10);
        Assert.True(spare.IsInBin);
        WalkTo(2);
        Assert.True(car.Data.BrokenPart);
        Assert.False(spare.IsFixed || car.IsRepaired);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LeavingAZoneAnotherBodyEnteredSinceEndsThePlayersInteraction()
    {
        NewWorld();
        ParkedCar(new[] { Repair.BurnedPart });
        WalkTo(2);
        Assert.True(player.IsInteracting);
        // A collider with a rigidbody entering the zone at x = 2 must not stop the player's later
        // exit from ending the interaction.
        new GameObject("Passing car", typeof(BoxCollider), typeof(Rigidbody)).transform.position = new Vector3(2, 0, 0);
        EngineLoop.Run(0.1f);
        WalkTo(20);
        Assert.False(player.IsInteracting);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void BurnedPartIsPutOutTakenOffAndBinnedWithNoBenchPart()
    {
        NewWorld();
        ParkedCar(new[] { Repair.BurnedPart });
        CarPart burned = car.RepairZones[0].Part;
        var feedback = Get<ParticleSystem>(burned, "_feedbackFX");
        WalkTo(2);
        // The burned zone plays the IntriguerOut animation and the part's feedback effect, and the
        // burned part itself is what the player holds.
        Assert.Contains(player.SkinAnimator.parameters, p => p.name == "IntriguerOut");
        Assert.True(feedback.isPlaying);
        Assert.Same(burned, player.RepairState.HeldPart);
        // Walking off to x = 6 stops the effect, but the car is not repaired until the part is
        // binned.
        WalkTo(6);
        Assert.False(feedback.isPlaying);
        Assert.False(car.IsRepaired);

        WalkTo(-10);
        // Binning the burned part clears BurnedPart and completes the repair without any bench
        // part.
        Assert.True(burned.IsInBin);
        Assert.False(car.Data.BurnedPart);
        Assert.True(car.IsRepaired);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
