/*
 * Tests for the camera manager and its managed virtual cameras on a stepped engine loop. Manager
 * builds the main camera with its brain and a default transition. Cam wakes each virtual camera so
 * that it registers with the manager, and Output reads where the real camera ends up. Tests then
 * run transitions by time, by speed, to the live camera and one over another. They also check
 * callbacks, the ongoingTransitions entries, shakes and the example UI buttons.
 */
using Cinemachine;
using DalbeNix.CameraManager;
using DalbeNix.CameraManager.Example;
using UnityEngine;
using Xunit;

public class CameraTests
{
    /// <summary>
    /// Resets the loop itself, so each test that calls it starts clean; the private camera, brain
    /// and default transition fields are set by name.
    /// </summary>
    static CameraManager Manager()
    {
        EngineLoop.Reset();
        CameraManager manager = new GameObject("Main Camera").AddComponent<CameraManager>();
        Transition transition = Transition.Create(1f);
        transition.UpdateDuration(1f, 2f);
        TestUtil.Set(manager, "camera", manager.GetComponent<Camera>());
        TestUtil.Set(manager, "cinemachineBrain", manager.GetComponent<CinemachineBrain>());
        TestUtil.Set(manager, "defaultTransition", transition);
        return manager;
    }

    // Scene order: the camera set current at Awake wakes after the other virtual cameras.
    static ManagedCamera Cam(string name, Vector3 position, bool current = false, bool freeLook = false)
    {
        GameObject go = new GameObject(name);
        // Kept inactive until its virtual camera and fields are in place, so its Awake sees them
        // when it registers with the manager.
        go.SetActive(false);
        go.transform.position = position;
        CinemachineVirtualCameraBase vcam = freeLook ? go.AddComponent<CinemachineFreeLook>() : go.AddComponent<CinemachineVirtualCamera>();
        ManagedCamera managed = freeLook ? go.AddComponent<ManagedFreeLook>() : go.AddComponent<ManagedVirtualCamera>();
        TestUtil.Set(managed, "cinemachineVirtualCameraBase", vcam);
        TestUtil.Set(managed, "setCurrentAtAwake", current);
        go.SetActive(true);
        return managed;
    }

    /// <summary>
    /// The real camera's position after Cinemachine blends, which is what every test compares
    /// against a virtual camera's position.
    /// </summary>
    static Vector3 Output(CameraManager manager) => manager.Camera.transform.position;

    [Fact]
    public void CamerasRegisterAndTransitionBySpeedCappedByMaxDuration()
    {
        CameraManager manager = Manager();
        // B is created first, so it registers first: the list reads [b, a].
        ManagedCamera b = Cam("B", new Vector3(100, 0, 0)), a = Cam("A", Vector3.zero, true);
        EngineLoop.Step(0.1f);
        Assert.Equal(new[] { b, a }, manager.ManagedCamera);
        Assert.Equal(a, manager.CurrentManagedCamera);
        Assert.Equal(Vector3.zero, Output(manager));

        bool called = false;
        // Covering 100 units at 10 units a second would take 10 s, so the 0.5 s maximum sets the
        // duration, and the callback is due by the second 0.3 s run.
        b.TransitionBySpeed(10f, 0.5f, () => called = true);
        EngineLoop.Run(0.3f);
        Assert.Equal(b.transform.position, Output(manager));
        // The running transition is listed on A, the camera being left, and the entry is dropped
        // when the transition ends.
        Assert.Equal(1, a.ongoingTransitions.Count);
        EngineLoop.Run(0.3f);
        Assert.True(called);
        Assert.Equal(0, a.ongoingTransitions.Count);
        Assert.Equal(b.transform.position, Output(manager));
    }

    [Fact]
    public void FirstTransitionBySpeedCutsToItsCameraAndAFreeLookOneIsReached()
    {
        CameraManager manager = Manager();
        ManagedCamera b = Cam("B", Vector3.right), f = Cam("F", Vector3.up, freeLook: true);
        // With no live camera yet, the first transition cuts straight to B, and one step is enough
        // to see it.
        b.TransitionBySpeed(10f);
        EngineLoop.Step(0.1f);
        Assert.Equal(Vector3.right, Output(manager));
        // A 0.2 s transition is done inside the 0.3 s run, both into the free-look camera and back
        // out of it.
        f.Transition(0.2f);
        EngineLoop.Run(0.3f);
        Assert.Equal(Vector3.up, Output(manager));
        b.Transition(0.2f);
        EngineLoop.Run(0.3f);
        Assert.Equal(Vector3.right, Output(manager));
    }

    [Fact]
    public void TransitionToTheLiveCameraKeepsItLive()
    {
        CameraManager manager = Manager();
        Cam("B", Vector3.right);
        ManagedCamera a = Cam("A", Vector3.zero, true);
        bool called = false;
        // Nothing moves, but the callback still waits for the full 0.5 s: it has not fired by 0.3
        // s and has by 0.6 s.
        a.Transition(0.5f, () => called = true);
        EngineLoop.Run(0.3f);
        Assert.Equal(Vector3.zero, Output(manager));
        EngineLoop.Run(0.3f);
        Assert.True(called);
        Assert.Equal(Vector3.zero, Output(manager));
    }

    [Fact]
    public void SecondTransitionWhileOneRunsWinsAndBothCallBack()
    {
        CameraManager manager = Manager();
        ManagedCamera b = Cam("B", Vector3.right), c = Cam("C", Vector3.up);
        Cam("A", Vector3.zero, true);
        int calls = 0;
        b.Transition(0.5f, () => calls++);
        EngineLoop.Run(0.25f);
        // C starts 0.25 s into B's 0.5 s transition. B's callback falls at 0.5 s and C's at 0.75
        // s, so at 0.65 s there is one call, and at 1.05 s there are two.
        c.Transition(0.5f, () => calls++);
        EngineLoop.Run(0.4f);
        Assert.Equal(1, calls);
        Assert.Equal(Vector3.up, Output(manager));
        EngineLoop.Run(0.4f);
        Assert.Equal(2, calls);
        Assert.Equal(Vector3.up, Output(manager));
    }

    [Fact]
    public void TransitionKilledAfterItsEndOrPlayedAgainCallsBackOnceAndLeavesNoEntry()
    {
        CameraManager manager = Manager();
        ManagedCamera b = Cam("B", Vector3.right), a = Cam("A", Vector3.zero, true);
        // One transition asset is shared by the three calls below.
        Transition transition = Transition.Create(0.5f);
        int calls = 0;
        b.Transition(transition, () => calls++);
        EngineLoop.Run(0.6f);
        // Killing a transition that has already ended makes no second callback.
        transition.Kill(true);
        Assert.Equal(1, calls);
        a.Transition(transition, () => calls++);
        EngineLoop.Run(0.25f);
        // Replaying the same asset while it still runs for A keeps a single entry on A. Both
        // callbacks still arrive, and no entry is left once it ends.
        b.Transition(transition, () => calls++);
        EngineLoop.Run(0.3f);
        Assert.Equal(1, a.ongoingTransitions.Count);
        EngineLoop.Run(0.3f);
        Assert.Equal(3, calls);
        Assert.Equal(0, a.ongoingTransitions.Count + b.ongoingTransitions.Count);
        Assert.Equal(Vector3.right, Output(manager));
    }

    [Fact]
    public void TimedShakeMovesTheCameraThenLeavesItAtTheLiveCamera()
    {
        CameraManager manager = Manager();
        Cam("A", Vector3.zero, true);
        // A timed shake moves and turns the camera while it runs. By 0.6 s it has finished and
        // left the camera exactly on A with no rotation.
        manager.ShakePlay(Shake.SmoothTypes.Constant, Shake.NoiseTypes.Sin, Vector3.one, Vector3.one * 5f, 10f, 0.5f);
        EngineLoop.Run(0.2f);
        Assert.NotEqual(Vector3.zero, Output(manager));
        Assert.NotEqual(Quaternion.identity, manager.Camera.transform.rotation);
        EngineLoop.Run(0.4f);
        Assert.Equal(Vector3.zero, Output(manager));
        Assert.Equal(Quaternion.identity, manager.Camera.transform.rotation);
    }

    [Fact]
    public void StoppingALoopingShakeEndsIt()
    {
        CameraManager manager = Manager();
        Cam("A", Vector3.zero, true);
        // Without a duration the shake keeps going, and after 2 s the camera is still off A.
        Shake shake = manager.ShakePlay(Shake.SmoothTypes.EaseIn, Shake.NoiseTypes.Perlin, Vector3.one, Vector3.zero, 3f);
        EngineLoop.Run(2f);
        Assert.NotEqual(Vector3.zero, Output(manager));
        // Stop(true) does not end the shake at once: it is still running 0.5 s later and done by
        // 1.1 s.
        shake.Stop(true);
        EngineLoop.Run(0.5f);
        Assert.False(shake.IsDone());
        EngineLoop.Run(0.6f);
        Assert.True(shake.IsDone());
        Assert.Equal(Vector3.zero, Output(manager));
    }

    [Fact]
    public void ExampleButtonsDoWhatTheyName()
    {
        CameraManager manager = Manager();
        Cam("Camera 3", Vector3.up);
        ManagedCamera b = Cam("B", Vector3.right);
        Cam("A", Vector3.zero, true);
        CameraManagerExampleUI ui = new GameObject("UI").AddComponent<CameraManagerExampleUI>();
        TestUtil.Set(ui, "managedCamera", b);
        TestUtil.Set(ui, "transitionOverride", Transition.Create(0.2f));
        TestUtil.Set(ui, "AnimationCurve", AnimationCurve.Linear(0, 0, 1, 1));
        TestUtil.Set(ui, "shake", Shake.Create(Shake.SmoothTypes.Constant, Shake.NoiseTypes.Sin, Vector3.one, Vector3.zero, 10f, 0.3f));

        // By id the example goes to "Camera 3" (up), by index to A (zero), and skipping lands on B
        // at once.
        ui.ButtonTransitionById();
        EngineLoop.Step(0.1f);
        Assert.Equal(Vector3.up, Output(manager));
        ui.ButtonTransitionByIndex();
        EngineLoop.Step(0.1f);
        Assert.Equal(Vector3.zero, Output(manager));
        ui.ButtonSkipTransition();
        EngineLoop.Step(0.1f);
        Assert.Equal(Vector3.right, Output(manager));
        ui.ButtonTransitionById();
        EngineLoop.Step(0.1f);
        // Transitioning to the UI's managed camera B after the id button leaves the output on B
        // once the step is done.
        ui.ButtonTransitionManagerCamera();
        EngineLoop.Step(0.1f);
        Assert.Equal(Vector3.right, Output(manager));
        // The example shake moves the camera off B and is over within the next 0.4 s.
        ui.ButtonShake();
        EngineLoop.Step(0.1f);
        Assert.NotEqual(Vector3.right, Output(manager));
        EngineLoop.Run(0.4f);
        Assert.Equal(Vector3.right, Output(manager));
    }
}
