using System.Collections.Generic;
using System.Linq;
using CAR;
using CAR.Tools;
using DalbeNix.AudioManager;
using FluffyUnderware.Curvy;
using UnityEngine;
using Xunit;

public class WashingTests
{
    static GameObject Child(Transform parent, string name, Vector3 position, params System.Type[] components)
    {
        GameObject child = new GameObject(name, components);
        child.transform.SetParent(parent, false);
        child.transform.localPosition = position;
        return child;
    }

    static ParticleSystem Fx(Transform parent) => Child(parent, "FX", Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

    static void Audio()
    {
        GameObject go = new GameObject("Audio");
        go.SetActive(false);
        go.AddComponent<AudioManager>().channelsData = new List<AudioManager.ChannelData>();
        go.SetActive(true);
    }

    // A car as its prefab holds it, with a washing spec of six zones two apart along +x, each a
    // trigger with its foam (renderer and particles), and the water-jet spline along them.
    static WashingCarSpec DirtyCar(out Car car)
    {
        GameObject go = new GameObject("Car");
        go.SetActive(false);
        go.AddComponent<CarSplineController>();
        car = go.AddComponent<Car>();
        TestUtil.Set(car, "_repairZones", new Car.SRepairZone[0]);
        TestUtil.Set(car, "_playerSpline", Child(go.transform, "PlayerSpline", Vector3.zero, typeof(CurvySpline)).GetComponent<CurvySpline>());
        TestUtil.Set(car, "_bubble", new Car.SBubble {_mainBubble = Fx(go.transform), _emojiWin = Fx(go.transform)});
        WashingCarSpec spec = Child(go.transform, "Washing", Vector3.zero, typeof(WashingCarSpec)).GetComponent<WashingCarSpec>();
        MeshRenderer body = Child(spec.transform, "Body", Vector3.zero, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        body.material = new Material(Shader.Find("Standard"));
        CurvySpline spline = Child(go.transform, "JetSpline", Vector3.zero, typeof(CurvySpline)).GetComponent<CurvySpline>();
        var zones = new WashingCarSpec.SWashingZone[6];
        for (int i = 0; i < zones.Length; i++)
        {
            GameObject zone = Child(go.transform, "Zone" + i, new Vector3(2f * i, 0f, 0f), typeof(BoxCollider), typeof(TriggerEvent));
            zone.GetComponent<TriggerEvent>().TriggerWithLayers = -1;
            Transform foam = Child(zone.transform, "Foam", Vector3.zero, typeof(MeshRenderer)).transform;
            Fx(foam);
            zones[i] = new WashingCarSpec.SWashingZone {Trigger = zone.GetComponent<TriggerEvent>(), VisualFoam = foam, OptionalMeshRenderers = new MeshRenderer[0]};
            spline.Add().transform.position = new Vector3(2f * i, 0f, 0f);
        }
        TestUtil.Set(spec, "_washingZone", zones);
        TestUtil.Set(spec, "_waterJetSpline", spline);
        TestUtil.Set(spec, "_waterFX", Fx(spec.transform));
        TestUtil.Set(spec, "_cleanFX", Fx(spec.transform));
        TestUtil.Set(spec, "_foamMinReduceSpeed", 1f);
        TestUtil.Set(spec, "_maskControllerName", "_Mask");
        TestUtil.Set(spec, "_dirtMaskName", "_Dirt");
        TestUtil.Set(spec, "_dirtRange", new Vector2(0.2f, 0.9f));
        go.SetActive(true);
        car.Init("1");
        return spec;
    }

    static WashingCarSpec.SWashingZone[] Zones(WashingCarSpec spec) => TestUtil.Get<WashingCarSpec.SWashingZone[]>(spec, "_washingZone");

    // A body moved over the zones: a sponge (tagged for foam) or a water jet.
    static GameObject Mover(string name, bool jet)
    {
        GameObject go = new GameObject(name, typeof(Rigidbody), typeof(BoxCollider));
        go.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
        go.transform.position = Vector3.down * 10f;
        if (!jet)
        {
            go.tag = ETag.TagFoam.ToString();
            return go;
        }
        go.SetActive(false);
        WaterJetTool tool = go.AddComponent<WaterJetTool>();
        TestUtil.Set(tool, "_gun", Child(go.transform, "Gun", Vector3.zero));
        TestUtil.Set(tool, "_gunFollow", Child(go.transform, "Follow", Vector3.zero).transform);
        go.SetActive(true);
        return go;
    }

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

    [Fact]
    public void RinsingAZoneWithoutFoamDoesNothingAndLeavingTheStandMidWashStopsIt()
    {
        EngineLoop.Reset();
        Random.InitState(0);
        Audio();
        WashingCarSpec spec = DirtyCar(out Car car);
        int[] dirt = Enumerable.Range(0, 6).Where(i => Zones(spec)[i].IsDirt).ToArray();
        Assert.Equal(2, dirt.Length);
        GameObject sponge = Mover("Sponge", false), jet = Mover("Jet", true);

        // Before the car is parked nothing foams.
        Pass(sponge, dirt[0]);
        Assert.True(Zones(spec)[dirt[0]].IsDirt);

        car.Parked(null);
        Pass(jet, dirt[0], 5);
        Assert.True(Zones(spec)[dirt[0]].IsDirt);
        Assert.False(Zones(spec)[5].IsWaterJet);
        Assert.False(spec.IsDone);

        // One zone foamed, then the car leaves: the wash stops where it is.
        Pass(sponge, dirt[0]);
        Assert.Equal(WashingCarSpec.FoamPresence.Yes, Zones(spec)[dirt[0]].IsFoam);
        Assert.True(Zones(spec)[dirt[0]].VisualFoam.GetComponent<MeshRenderer>().enabled);
        car.ExitStand(0f, null);
        Pass(sponge, dirt[1]);
        Pass(jet, dirt[0]);
        Assert.True(Zones(spec)[dirt[1]].IsDirt);
        Assert.True(Zones(spec)[dirt[0]].IsWaterJet);
        Assert.False(TestUtil.Get<ParticleSystem>(spec, "_waterFX").isPlaying);
        Assert.False(spec.IsDone);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
