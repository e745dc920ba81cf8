using System;
using System.Collections.Generic;
using CAR;
using CAR.CharacterStates;
using CAR.Tools;
using DalbeNix.AudioManager;
using DalbeNix.CharacterController.Scripts.Runtime;
using DalbeNix.LevelManager;
using DalbeNix.LevelManager.Levels.Scenes;
using PaintIn3D;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Xunit;
using static TestUtil;

public class WorkerTests
{
    FuelWorkerController worker;
    Transform idle;
    Lane lane;

    // A level being played and a fuel worker of a lane, idling at (0,0,-5).
    void NewGame()
    {
        EngineLoop.Reset();
        var level = ScriptableObject.CreateInstance<SceneLevelData>();
        Set(level, "<Level>k__BackingField", new GameObject("Level").AddComponent<SceneLevel>());
        Set(new GameObject("Levels").AddComponent<LevelManager>(), "<ActiveLevelData>k__BackingField", level);
        new GameObject("Game").AddComponent<GameManager>().enabled = false;
        var audio = new GameObject("Audio");
        audio.SetActive(false);
        audio.AddComponent<AudioManager>().channelsData = new List<AudioManager.ChannelData>();
        audio.SetActive(true);
        lane = new GameObject("Lane").AddComponent<Lane>();
        idle = new GameObject("Idle").transform;
        idle.position = new Vector3(0, 0, -5);

        var go = new GameObject("Worker");
        go.SetActive(false);
        worker = go.AddComponent<FuelWorkerController>();
        go.AddComponent<AIMover>();
        go.GetComponent<NavMeshAgent>().stoppingDistance = 0.5f;
        go.AddComponent<CharacterAnimator>();
        var noTool = go.AddComponent<NoToolState>();
        var states = go.AddComponent<CharacterStateManager>();
        Set(states, "currentState", noTool);
        Set(states, "onStateChange", new UnityEvent<CharacterStateBase, CharacterStateBase>());
        foreach (var (field, value) in new (string, object)[] { ("_characterStateManager", states), ("_defaultLane", lane),
            ("_idleTarget", idle), ("_painter", go.AddComponent<P3dPaintSphere>()) })
            Set(worker, field, value);
        go.SetActive(true);
    }

    [Fact]
    public void WorkerWaitsAtItsIdleTargetWithoutACar()
    {
        NewGame();
        EngineLoop.Run(3f);
        Assert.True(Vector3.Distance(worker.transform.position, idle.position) <= 0.5f);
        EngineLoop.Run(1f);
        Assert.True(Vector3.Distance(worker.transform.position, idle.position) <= 0.5f);
        Assert.False(worker.HasATool);
    }

    [Fact]
    public void FuelWorkerWalksToThePumpForAParkedCar()
    {
        NewGame();
        var pumpGo = new GameObject("Pump");
        pumpGo.SetActive(false);
        pumpGo.transform.position = new Vector3(6, 0, 0);
        var pump = pumpGo.AddComponent<FuelToolBench>();
        Set(pump, "_characterState", worker.GetComponent<NoToolState>());
        pumpGo.SetActive(true);
        var carGo = new GameObject("Car");
        carGo.SetActive(false);
        carGo.transform.position = new Vector3(0, 0, 6);
        var car = carGo.AddComponent<Car>();
        Set(car, "_repairZones", new[] { new Car.SRepairZone { Trigger = carGo.AddComponent<TriggerEvent>() } });
        carGo.SetActive(true);
        EngineLoop.Step(0.02f);

        // The lane tells its worker a car has parked (the lane's own listeners land with #17).
        typeof(WorkerController).GetMethod("OnCarParked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(worker, new object[] { car });
        EngineLoop.Run(3f);

        Assert.Same(pump, worker.CurrentToolBench);
    }
}
