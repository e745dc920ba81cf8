/*
 * Builds cars, zones and a StationsManager from bare GameObjects, with private fields set through
 * TestUtil, then runs the simulated clock. It checks spawning, driving, VIP requests, bubbles,
 * sounds, traffic lights, triggers and spline driving. NewCar gives each car a body, a spline
 * controller at speed 10 and every bubble effect. Zone places a zone along z with its length and
 * speed, linked to the next one. Manager wires the car prefabs and the first and last zones. Cars
 * lists the cars still under the manager, so a car missing from it has been deleted.
 */
using System.Collections.Generic;
using System.Linq;
using CAR;
using Cinemachine;
using DalbeNix.AudioManager;
using FluffyUnderware.Curvy;
using UnityEngine;
using Xunit;

public class TrafficTests
{
    static GameObject Child(GameObject parent, string name, params System.Type[] components)
    {
        GameObject child = new GameObject(name);
        // worldPositionStays false keeps the child at its parent's origin.
        child.transform.SetParent(parent.transform, false);
        foreach (System.Type type in components) child.AddComponent(type);
        return child;
    }

    // A car as its prefab holds it: a body with one material, a spline controller, its bubbles;
    // a VIP car also has its spec with window, hand, trigger and camera.
    static Car NewCar(Car.CarModel model, bool prefab = true, bool vip = false, System.Action<Car> setup = null)
    {
        // A prefab car is what the manager spawns copies of. A scene car is built inactive so all
        // its fields are set before it starts, and it is activated at the end.
        GameObject go = prefab ? EngineLoop.CreatePrefab("Car" + model) : new GameObject("Car" + model);
        if (!prefab) go.SetActive(false);
        MeshRenderer body = Child(go, "Body", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        body.materials = new[] {new Material(Shader.Find("Standard"))};
        // 10 units per second: the spline test below expects about z 10 after 1 s.
        go.AddComponent<CarSplineController>().Speed = 10f;
        Car car = go.AddComponent<Car>();
        // ModelType is not set through a public setter here, so the field behind the property is
        // set by name.
        TestUtil.Set(car, "<ModelType>k__BackingField", model);
        // No repair zones: an empty array, not null.
        TestUtil.Set(car, "_repairZones", new Car.SRepairZone[0]);
        TestUtil.Set(car, "_bodyMeshRenderer", body);
        ParticleSystem Fx(string name) => Child(go, name, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        TestUtil.Set(car, "_bubble", new Car.SBubble
        {
            _mainBubble = Fx("Bubble"), _emojiWin = Fx("Win"), _emojiOk = Fx("Ok"), _emojiLose = Fx("Lose"), _emojiWaiting = Fx("Waiting"),
            _redFuel = Fx("RedFuel"), _yellowFuel = Fx("YellowFuel"), _greenFuel = Fx("GreenFuel"),
            _bluePaint = Fx("BluePaint"), _greenPaint = Fx("GreenPaint"), _redPaint = Fx("RedPaint"), _yellowPaint = Fx("YellowPaint")
        });
        // The main bubble starts hidden, so a request visibly turns it on.
        TestUtil.Get<Car.SBubble>(car, "_bubble")._mainBubble.gameObject.SetActive(false);
        if (vip)
        {
            VIPCarSpec spec = Child(go, "VIP", typeof(VIPCarSpec)).GetComponent<VIPCarSpec>();
            TestUtil.Set(spec, "_window", Child(go, "Window").transform);
            TestUtil.Set(spec, "_handVisual", Child(go, "Hand"));
            // The tip's TriggerEvent needs a BoxCollider on the same object.
            TestUtil.Set(spec, "_trigger", Child(go, "Tip", typeof(BoxCollider), typeof(TriggerEvent)).GetComponent<TriggerEvent>());
            TestUtil.Set(spec, "_vCamera", Child(go, "VCam", typeof(CinemachineVirtualCamera)).GetComponent<CinemachineVirtualCamera>());
            // Exit delays of 1 s, and 2 s for the profile's first VIP.
            TestUtil.Set(spec, "_exitDelay", 1f);
            TestUtil.Set(spec, "_exitDelayFirstTime", 2f);
        }
        // setup runs while a scene car is still inactive, so its fields are in place before the
        // car starts.
        setup?.Invoke(car);
        if (!prefab) go.SetActive(true);
        return car;
    }

    // A zone driven along +z from its position: `length` long at `speed`.
    static CarZone Zone(float z, float length, float speed, CarZone next = null)
    {
        CarZone zone = new GameObject("Zone" + z).AddComponent<CarZone>();
        zone.transform.position = new Vector3(0f, 0f, z);
        // The zone spans from z to z + length: at z 10 with length 10 it covers 10 to 20.
        TestUtil.Set(zone, "_endOffset", new Vector3(0f, 0f, length));
        TestUtil.Set(zone, "_speed", speed);
        TestUtil.Set(zone, "_nextCarZone", next);
        return zone;
    }

    static StationsManager Manager(CarZone start, CarZone end, float delay, float spacing, Car[] refs, Car[] vips = null, Car[] debug = null)
    {
        StationsManager manager = new GameObject("StationsManager").AddComponent<StationsManager>();
        TestUtil.Set(manager, "_carRefs", refs);
        TestUtil.Set(manager, "_vipCarRefs", vips ?? new Car[0]);
        TestUtil.Set(manager, "_carRefsDebug", debug ?? new Car[0]);
        TestUtil.Set(manager, "_carDataRefs", new[] {ScriptableObject.CreateInstance<CarData>()});
        TestUtil.Set(manager, "_startCarZone", start);
        TestUtil.Set(manager, "_endCarZone", end);
        TestUtil.Set(manager, "_spawnCarDelay", delay);
        TestUtil.Set(manager, "_distanceBetweenCars", spacing);
        return manager;
    }

    // The cars alive, in spawn order.
    static Car[] Cars(StationsManager manager)
        => manager.GetComponentsInChildren<Car>().OrderBy(car => int.Parse(car.Id)).ToArray();

    [Fact]
    public void SpawnsTheDebugCarFirstDrivesEachCarZoneToZoneKeepingTheSpacingAndDeletesItAfterTheEndZone()
    {
        EngineLoop.Reset();
        // Three zones chained start → road → end: 0–10 at 10/s, 10–20 at 20/s and 20–30 at 10/s.
        CarZone end = Zone(20f, 10f, 10f);
        CarZone road = Zone(10f, 10f, 20f, end);
        CarZone start = Zone(0f, 10f, 10f, road);
        // A car every 0.5 s, at least 6 apart, from one normal model and one debug model.
        StationsManager manager = Manager(start, end, 0.5f, 6f, new[] {NewCar(Car.CarModel.Model1)}, debug: new[] {NewCar(Car.CarModel.Model2)});
        TestUtil.Set(manager, "_useDebug", true);

        // The debug car comes first; the normal model drawn for it is used up, so the bag refills.
        EngineLoop.Run(0.7f);
        Car[] cars = Cars(manager);
        Assert.Equal(new[] {Car.CarModel.Model2, Car.CarModel.Model1}, cars.Select(car => car.ModelType));
        Assert.Equal(start, cars[0].CurrentCarZone);
        // The first car has driven 0.7 s at 10/s, to about z 7.
        Assert.InRange(cars[0].transform.position.z, 6f, 8f);

        // The third car waits until the second is 6 away from the first, which the faster road
        // zone gives at 1.5 s.
        EngineLoop.Run(0.5f);
        Assert.Equal(2, Cars(manager).Length);
        Assert.Equal(road, cars[0].CurrentCarZone);
        // 1.2 s in: 1 s to reach z 10, then 0.2 s at 20/s, about z 14.
        Assert.InRange(cars[0].transform.position.z, 13f, 15f);
        EngineLoop.Run(0.4f);
        Assert.Equal(3, Cars(manager).Length);

        EngineLoop.Run(1f);
        // The first car reaches z 20 at 1.5 s and the end of the end zone, z 30, at 2.5 s, so by
        // 2.6 s it is destroyed.
        Assert.True(cars[0] == null);
        Assert.Equal(end, cars[1].CurrentCarZone);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AnEmptyModelBagRefillsSoEachModelComesOnceARound()
    {
        EngineLoop.Reset();
        // One zone 100 long at 1/s is both start and end, so no car leaves; a car every 0.1 s
        // gives at least four by 0.45 s.
        CarZone start = Zone(0f, 100f, 1f);
        StationsManager manager = Manager(start, start, 0.1f, 0f, new[] {NewCar(Car.CarModel.Model1), NewCar(Car.CarModel.Model2)});

        EngineLoop.Run(0.45f);
        Car.CarModel[] models = Cars(manager).Select(car => car.ModelType).ToArray();
        Assert.True(models.Length >= 4);
        // With two models in the bag, each pair of draws, first–second and third–fourth, takes
        // both before the bag refills.
        Assert.NotEqual(models[0], models[1]);
        Assert.NotEqual(models[2], models[3]);
    }

    [Fact]
    public void ASecondVipRequestWhileOneIsAliveWaitsForItsDeletion()
    {
        EngineLoop.Reset();
        // The zone is 25 long at 10/s, so each car lives 2.5 s; one spawns each second.
        CarZone start = Zone(0f, 25f, 10f);
        StationsManager manager = Manager(start, start, 1f, 0f, new[] {NewCar(Car.CarModel.Model1)}, new[] {NewCar(Car.CarModel.ModelVIP, vip: true)});
        // Requested before the first spawn, so the first car is the VIP.
        manager.RequestVIPCar();

        EngineLoop.Run(0.1f);
        Assert.True(Assert.Single(Cars(manager)).HasVipSpec);
        // This second request comes while the VIP is still alive.
        manager.RequestVIPCar();

        EngineLoop.Run(2f);
        Assert.Equal(new[] {true, false, false}, Cars(manager).Select(car => car.HasVipSpec));

        // The VIP car is deleted at 2.5 s; the waiting request gives the car spawned at 3 s.
        EngineLoop.Run(1f);
        Assert.Equal(new[] {false, false, true}, Cars(manager).Select(car => car.HasVipSpec));
        Assert.Empty(EngineLoop.Exceptions);
    }

    static AudioData Sound(string name)
    {
        AudioData data = ScriptableObject.CreateInstance<AudioData>();
        data.name = name;
        data.clip = AudioClip.Create(name, 44100, 1, 44100, false);
        data.channel = Channels.GetWithName("SFX");
        // Full volume, with the manager's global volume also at 1.
        data.volume = 1f;
        return data;
    }

    [Fact]
    public void ACarShowsItsRequestAndReactionPlaysItsSoundsAndExitsItsStandAfterItsDelay()
    {
        EngineLoop.Reset();
        AudioData happy = Sound("FEEDBACK_POSITIVE_SOUND"), waiting = Sound("WAITING_CLIENT_SOUND");
        GameObject audio = new GameObject("AudioManager");
        audio.SetActive(false);
        AudioManager manager = audio.AddComponent<AudioManager>();
        manager.globalVolume = 1f;
        manager.channelsData = new List<AudioManager.ChannelData>
        {
            new AudioManager.ChannelData {name = "SFX", maxAudioSources = 2, audioDataList = new List<AudioData> {happy, waiting}}
        };
        audio.SetActive(true);
        // A sound counts as playing when any source under the manager plays its clip.
        bool Playing(AudioData data) => audio.GetComponentsInChildren<AudioSource>().Any(source => source.isPlaying && source.clip == data.clip);
        Car car = NewCar(Car.CarModel.Model1, prefab: false, setup: c =>
        {
            // The waiting sound comes 0.5 s after the reaction; the stand exit delay is 1 s.
            TestUtil.Set(c, "_audioWaitingDelay", 0.5f);
            TestUtil.Set(c, "_exitStantDelay", 1f);
        });
        Car.SBubble bubble = TestUtil.Get<Car.SBubble>(car, "_bubble");

        // A fuel request and a paint request each light only their own effect, under the main
        // bubble that is now shown.
        car.DisplayBubbleRequest(CarData.EFuelType.Yellow);
        car.DisplayBubbleRequest(CarData.EPaintType.Green);
        Assert.True(bubble._mainBubble.gameObject.activeSelf);
        Assert.True(bubble._yellowFuel.isPlaying && bubble._greenPaint.isPlaying);
        Assert.False(bubble._redFuel.isPlaying || bubble._bluePaint.isPlaying);

        car.DisplayBubbleReaction(Car.BubbleFeedback.Happy);
        Assert.True(Playing(happy));
        // The Win effect plays as an instantiated copy, named "Win(Clone)".
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), fx => fx.name == "Win(Clone)");
        car.DisplayBubbleReaction(Car.BubbleFeedback.Waiting);
        // The waiting sound is absent at once and playing 0.6 s later, past the 0.5 s delay.
        Assert.False(Playing(waiting));
        EngineLoop.Run(0.6f);
        Assert.True(Playing(waiting));

        int exits = 0, callbacks = 0;
        car.ExitEvent += () => exits++;
        // The callback adds the exit count at the moment it runs, so callbacks equal to 1 shows
        // that ExitEvent fired before it.
        car.ExitStand(0.5f, () => callbacks += exits);
        // The exit comes between 1.4 and 1.6 s after the call; the 0.5 s argument plus the 1 s
        // _exitStantDelay, 1.5 s, lies in that range.
        EngineLoop.Run(1.4f);
        Assert.Equal(0, exits);
        EngineLoop.Run(0.2f);
        Assert.Equal((1, 1), (exits, callbacks));
    }

    [Fact]
    public void AVipCarOffersItsWindowAndLeavesWhenItsSpecSaysItIsGone()
    {
        EngineLoop.Reset();
        Car car = NewCar(Car.CarModel.ModelVIP, prefab: false, vip: true);
        // Init gives the car the Id "1".
        car.Init("1");
        VIPCarSpec spec = car.VIPSpec;
        (VIPCarSpec, Car) gone = default;
        int left = 0;
        spec.VipCarGoneAway += (vip, goneCar) => gone = (vip, goneCar);
        spec.OnLeftLane += () => left++;
        GameObject hand = TestUtil.Get<GameObject>(spec, "_handVisual");

        // Parking shows the hand. 1.5 s later the spec has not yet reported the car gone, and the
        // window has moved below zero.
        car.Parked(null);
        Assert.True(hand.activeSelf);
        EngineLoop.Run(1.5f);
        Assert.Equal(default((VIPCarSpec, Car)), gone);
        Assert.True(TestUtil.Get<Transform>(spec, "_window").localPosition.y < 0f);

        // The first VIP of the profile waits its first-time delay.
        EngineLoop.Run(0.6f);
        Assert.Equal((spec, car), gone);

        // An immediate exit hides the hand and raises OnLeftLane exactly once.
        car.ExitStand(0f, null);
        Assert.False(hand.activeSelf);
        Assert.Equal(1, left);
    }

    [Fact]
    public void ATrafficLightSwitchesItsLampsAndPlaysTheLitOnesEffect()
    {
        EngineLoop.Reset();
        GameObject go = new GameObject("TraficLight");
        go.SetActive(false);
        MeshRenderer mesh = go.AddComponent<MeshRenderer>();
        // Material 0 is the body, material 1 the red lamp and material 2 the green lamp.
        mesh.materials = new[] {new Material(Shader.Find("Body")), new Material(Shader.Find("Red")) {color = Color.red}, new Material(Shader.Find("Green")) {color = Color.green}};
        TraficLight light = go.AddComponent<TraficLight>();
        TestUtil.Set(light, "_mesh", mesh);
        // Colours for unlit lamps: black for the green one, gray for the red one.
        TestUtil.Set(light, "_inactifGreenLight", Color.black);
        TestUtil.Set(light, "_inactifRedLight", Color.gray);
        ParticleSystem green = Child(go, "GreenFX", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        ParticleSystem red = Child(go, "RedFX", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        TestUtil.Set(light, "_greenFX", green);
        TestUtil.Set(light, "_redFX", red);
        go.SetActive(true);

        // Red: the green lamp shows its unlit black and the red lamp its own red; withFX false
        // keeps the red effect off.
        light.SetLight(false, withFX: false);
        Assert.Equal((Color.black, Color.red), (mesh.materials[2].color, mesh.materials[1].color));
        Assert.False(red.isPlaying);

        // Green: the green lamp is lit, the red lamp gray, and only the green effect plays.
        light.SetLight(true);
        Assert.Equal((Color.green, Color.gray), (mesh.materials[2].color, mesh.materials[1].color));
        Assert.True(green.isPlaying);
        Assert.False(red.isPlaying);
    }

    [Fact]
    public void ATriggerEventRelaysEnterStayAndExitOnlyForItsLayers()
    {
        EngineLoop.Reset();
        TriggerEvent trigger = new GameObject("Trigger", typeof(BoxCollider)).AddComponent<TriggerEvent>();
        // Only layer 8 is relayed: the player on layer 8 is reported, the other body on layer 9 is
        // not.
        trigger.TriggerWithLayers = 1 << 8;
        var events = new List<string>();
        trigger.OnTriggerEnterEvent += (other, t) => events.Add("enter " + other.name);
        trigger.OnTriggerStayEvent += (other, t) => events.Add("stay " + other.name);
        trigger.OnTriggerExitEvent += (other, t) => events.Add("exit " + other.name);
        GameObject Body(string name, int layer)
        {
            GameObject body = new GameObject(name, typeof(BoxCollider), typeof(Rigidbody)) {layer = layer};
            // Kinematic so gravity does not move them, while the rigidbody still lets physics
            // report trigger contacts.
            body.GetComponent<Rigidbody>().isKinematic = true;
            return body;
        }
        GameObject player = Body("Player", 8), other = Body("Other", 9);

        EngineLoop.Run(0.05f);
        // Both bodies start at the origin inside the trigger; moving them to x 10 ends the overlap
        // and gives the exit.
        player.transform.position = other.transform.position = new Vector3(10f, 0f, 0f);
        EngineLoop.Run(0.05f);

        Assert.True(trigger.Collider.isTrigger);
        // Distinct keeps first-seen order, while stay events repeat each physics step.
        Assert.Equal(new[] {"enter Player", "stay Player", "exit Player"}, events.Distinct());
        Assert.Equal("exit Player", events.Last());
    }

    [Fact]
    public void ACarSplineControllerDrivesTheCarAlongItsRoadAndReportsItsLastPoint()
    {
        EngineLoop.Reset();
        CurvySpline spline = new GameObject("Spline").AddComponent<CurvySpline>();
        // Two points at z 0 and z 20: a straight road 20 long.
        spline.Add().transform.position = Vector3.zero;
        spline.Add().transform.position = new Vector3(0f, 0f, 20f);
        Road road = new GameObject("Road").AddComponent<Road>();
        TestUtil.Set(road, "_spline", spline);
        Car car = NewCar(Car.CarModel.Model1, prefab: false);
        CarSplineController controller = car.SplineController;
        var reached = new List<CarSplineController>();
        controller.OnLastPointReached += reached.Add;

        car.MoveWithSplineOnRoad(road, reached.Add);
        Assert.Equal(road, car.FrontLane.Road);
        EngineLoop.Run(1f);
        // At NewCar's speed of 10, the car is about z 10 after 1 s.
        Assert.InRange(car.transform.position.z, 9f, 11f);
        Assert.Empty(reached);

        // The remaining 10 units at 20/s take 0.5 s, within the 0.6 s run.
        controller.SetSpeed(20f);
        EngineLoop.Run(0.6f);
        // Two entries: one from the OnLastPointReached handler and one from the callback given to
        // MoveWithSplineOnRoad.
        Assert.Equal(new[] {controller, controller}, reached);
        Assert.Equal(20f, car.transform.position.z, 1);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
