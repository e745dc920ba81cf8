/*
 * Exercises the virtual joystick, the joystick-driven character and its state manager, and the
 * touch/mouse gesture layer by building scene objects in code and stepping a simulated engine
 * loop. The `Joystick` and `Character` builders wire private fields through `Set` before the
 * objects wake. Each test then feeds mouse or touch input one 0.02 s frame at a time through
 * `Mouse`, `Finger` or `Fingers` and asserts on positions, input vectors, events and state. Every
 * test starts with `EngineLoop.Reset()`, so objects from one test never run in the next. Tests
 * that touch `MobileInputs` must clear its static callbacks when they finish.
 */
using System.Collections.Generic;
using DalbeNix.CharacterController.Examples.Scripts;
using DalbeNix.CharacterController.Scripts.Runtime;
using DalbeNix.MobileInputs;
using DalbeNix.TouchInput;
using DalbeNix.VirtualJoysticks;
using DalbeNix.VirtualJoysticks.Examples;
using DalbeNix.VirtualJoysticks.Skins;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static TestUtil;
using JT = DalbeNix.VirtualJoysticks.VirtualJoystick.JoystickTypes;
using DZ = DalbeNix.VirtualJoysticks.VirtualJoystick.DeadZoneTypes;

public class InputTests
{
    /// <summary>
    /// Creates an empty `RectTransform` under `parent`. Passing false to `SetParent` keeps the
    /// local position at zero, so children start exactly on their parent.
    /// </summary>
    static RectTransform Rect(string name, Transform parent)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent, false);
        return rect;
    }

    // A joystick of radius 100 resting at (200,200): its skin's knob (Center) sits under Root.
    internal static VirtualJoystick Joystick(JT type = JT.Default, DZ deadZone = DZ.None, bool stretchy = false)
    {
        // Dead zone radius 20 against movement radius 100: a finger less than 20 units from the
        // anchor is inside the dead zone, and one 100 units away gives full input.
        var joystick = new GameObject("Joystick", typeof(RectTransform)).AddComponent<VirtualJoystick>();
        Set(joystick, "activeAtStart", true);
        Set(joystick, "movementRadius", 100f);
        Set(joystick, "joystickType", type);
        Set(joystick, "deadZoneType", deadZone);
        Set(joystick, "deadZoneRadius", 20f);
        var skinRect = Rect("Skin", joystick.transform);
        // `Default` and `Stretchy` skins are wired with identical fields, so the same tests run
        // against either skin.
        Skin skin = stretchy ? skinRect.gameObject.AddComponent<Stretchy>() : skinRect.gameObject.AddComponent<Default>();
        var root = Rect("Root", skinRect);
        // Only `Root` is placed; `Center` and `Stick` are created under it at zero local offset,
        // so they also start at (200,200).
        root.position = new Vector3(200, 200, 0);
        Set(skin, "mainCanvasGroup", skinRect.gameObject.AddComponent<CanvasGroup>());
        Set(skin, "rootRectTransfrom", root);
        Set(skin, "centerRectTransfrom", Rect("Center", root));
        Set(skin, "stickRectTransfrom", Rect("Stick", root));
        // The 0.1 s fade is shorter than the 0.2 s the tests run before checking alpha, so the
        // fade has finished by then.
        Set(skin, "displayAnimationDuration", 0.1f);
        return joystick;
    }

    // A character walking with SimpleMovementState, driven by the joystick, built as a scene loads
    // it: every component in place before it wakes.
    static CharacterStateManager Character(VirtualJoystick joystick, params System.Type[] extras)
    {
        var character = new GameObject("Character");
        // Kept inactive until the end so that no component wakes before the references set below
        // are in place.
        character.SetActive(false);
        var controller = character.AddComponent<SimpleJoystickCharacterController>();
        Set(controller, "joystick", joystick);
        Set(controller, "turnSpeed", 10f);
        controller.Speed = 5f;
        character.AddComponent<SimpleMover>();
        var walking = character.AddComponent<SimpleMovementState>();
        character.AddComponent<MotionlessState>();
        foreach (var extra in extras) character.AddComponent(extra);
        var manager = character.AddComponent<CharacterStateManager>();
        // The manager starts in the walking state, and `onStateChange` is given an event object so
        // that tests can add listeners through `OnStateChange`.
        Set(controller, "_characterStateManager", manager);
        Set(manager, "currentState", walking);
        Set(manager, "onStateChange", new UnityEvent<CharacterStateBase, CharacterStateBase>());
        character.SetActive(true);
        return manager;
    }

    /// <summary>
    /// Sets the mouse position and button, then advances exactly one frame, so each call is one
    /// input sample.
    /// </summary>
    static void Mouse(float x, float y, bool down)
    {
        EngineLoop.SetMouse(new Vector3(x, y, 0), down);
        EngineLoop.Step(0.02f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DragMovesKnobReleaseRecentresItShortPressTaps(bool stretchy)
    {
        EngineLoop.Reset();
        var joystick = Joystick(stretchy: stretchy);
        int taps = 0;
        joystick.OnTap += _ => taps++;
        // 0.2 s is past the 0.1 s fade-in, so the skin's canvas group must be fully opaque.
        EngineLoop.Run(0.2f);
        Assert.Equal(1f, joystick.GetComponentInChildren<CanvasGroup>().alpha);

        Mouse(200, 200, true);
        Mouse(260, 200, true);
        // The finger is held at (260,200) for a second frame before the input is read.
        Mouse(260, 200, true);
        // Skin → Root → Center, the knob.
        var knob = joystick.transform.GetChild(0).GetChild(0).GetChild(0);
        // The drag is 60 units right of the (200,200) anchor: 60 / radius 100 = 0.6.
        Assert.Equal(0.6f, joystick.Input.x, 3);
        Assert.Equal(new Vector3(260, 200, 0), knob.position);

        Mouse(260, 200, false);
        Assert.Equal(Vector2.zero, joystick.Input);
        Assert.Equal(new Vector3(200, 200, 0), knob.position);
        // Releasing after a drag must not count as a tap. The short press and release at one spot
        // below must count as exactly one.
        Assert.Equal(0, taps);
        Mouse(200, 200, true);
        Mouse(200, 200, false);
        Assert.Equal(1, taps);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TouchDuringFadeInShowsStickAndReactivationKeepsLayout()
    {
        EngineLoop.Reset();
        var joystick = Joystick();
        // Shifts the knob by (10,10) before the first frame, so the start position recorded
        // afterwards differs from the skin's resting point.
        joystick.transform.GetChild(0).GetChild(0).GetChild(0).localPosition = new Vector3(10, 10, 0);
        EngineLoop.Step(0.02f);
        var start = joystick.StartPosition;
        joystick.Deactivate();
        EngineLoop.Run(0.2f);
        joystick.Activate();
        // The press lands while the joystick is still fading back in after `Activate`.
        Mouse(200, 200, true);
        EngineLoop.Run(0.2f);
        Assert.Equal(1f, joystick.GetComponentInChildren<CanvasGroup>().alpha);
        // Deactivating and reactivating must not reset the start position recorded before.
        Assert.Equal(start, joystick.StartPosition);
    }

    [Theory]
    [InlineData(JT.Fixed)]
    [InlineData(JT.Reset)]
    public void AnchorIsPulledToRadiusFromFinger(JT type)
    {
        EngineLoop.Reset();
        var joystick = Joystick(type);
        EngineLoop.Step(0.02f);
        Mouse(200, 200, true);
        // The finger sits 250 units right of the anchor. The anchor is dragged along so that it
        // stays one radius (100) behind: 450 − 100 = 350. Several frames are held so that the
        // anchor has time to settle.
        for (int i = 0; i < 5; i++) Mouse(450, 200, true);

        Assert.Equal(new Vector2(350, 200), joystick.StartPosition);
        Assert.Equal(new Vector2(450, 200), joystick.CurrentPosition);
        Assert.Equal(1f, joystick.Input.x, 3);
    }

    [Fact]
    public void PressInsideDeadZoneGivesNoInput()
    {
        EngineLoop.Reset();
        // Both joysticks rest at (200,200), so every mouse sample below reaches both.
        var first = Joystick(deadZone: DZ.First);
        var every = Joystick(deadZone: DZ.Every);
        EngineLoop.Step(0.02f);
        Mouse(200, 200, true);
        Mouse(210, 200, true);
        Mouse(210, 200, true);
        // A 10-unit move stays inside the 20-unit dead zone, so input is still zero.
        Assert.Equal(Vector2.zero, first.Input);

        Mouse(260, 210, true);
        Mouse(260, 210, true);
        // The offset is (60,10), about 60.8 long. The expected 0.51 equals (60.8 − 20) / (100 −
        // 20): the distance beyond the dead zone over the rest of the radius.
        Assert.Equal(0.51f, first.Input.magnitude, 2);
        Assert.Equal(0f, every.Input.y);
    }

    [Fact]
    public void JoystickWalksAndTurnsCharacterAndRollsBall()
    {
        EngineLoop.Reset();
        var joystick = Joystick();
        var character = Character(joystick).transform;
        var ball = new GameObject("Ball").AddComponent<BallControler>();
        Set(ball, "virtualJoystick", joystick);
        Set(ball, "movementFactor", 2f);
        EngineLoop.Step(0.02f);

        Mouse(200, 200, true);
        // A 100-unit drag is full right input, held for 25 frames of 0.02 s, which is 0.5 s.
        for (int i = 0; i < 25; i++) Mouse(300, 200, true);
        // The expected 2.4 equals 24 frames × 0.02 s × speed 5. The character advances along +z
        // and must end facing forward.
        Assert.Equal(2.4f, character.position.z, 3);
        Assert.True(Vector3.Dot(character.forward, Vector3.forward) > 0.99f);
        // 25 frames × 0.02 s × movementFactor 2 = 1 unit along x.
        Assert.Equal(1f, ball.transform.position.x, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RiderGetsOnScooterWithItsStateAndControllerThenOff()
    {
        EngineLoop.Reset();
        // The extra components join before the character wakes. `Animator` and `CharacterAnimator`
        // serve the riding state's controller override.
        var manager = Character(Joystick(), typeof(Animator), typeof(CharacterAnimator), typeof(RidingState), typeof(Rider));
        var animator = manager.GetComponent<CharacterAnimator>();
        // Empty lists for the animator's clip and parameter fields.
        Set(animator, "animations", new List<AnimationClip>());
        Set(animator, "parameters", new List<string>());
        var riding = manager.GetComponent<RidingState>();
        var rideController = new RuntimeAnimatorController();
        Set(riding, "overrideAnimator", true);
        Set(riding, "runtimeAnimatorController", rideController);
        var changes = new List<CharacterStateBase>();
        manager.OnStateChange.AddListener((to, from) => changes.Add(to));

        var scooter = new GameObject("Scooter");
        scooter.transform.position = new Vector3(10, 0, 0);
        var scooterController = scooter.AddComponent<SimpleJoystickCharacterController>();
        scooterController.Speed = 9f;
        // The scooter's own controller starts disabled. Its speed of 9 is what the rider's
        // controller is expected to carry once mounted.
        scooterController.enabled = false;
        scooter.AddComponent<Scooter>();
        var trigger = new GameObject("Trigger");
        trigger.transform.SetParent(scooter.transform, false);
        trigger.AddComponent<BoxCollider>().isTrigger = true;
        trigger.AddComponent<RideTrigger>();
        EngineLoop.Step(0.02f);

        // Placing the character on the scooter puts it inside the child trigger box. The 0.1 s run
        // gives the trigger time to fire.
        manager.transform.position = scooter.transform.position;
        EngineLoop.Run(0.1f);
        Assert.Same(riding, manager.CurrentState);
        // Exactly one state change was raised, into riding.
        Assert.Equal(new[] { riding }, changes);
        Assert.Same(scooter.transform, manager.transform.parent);
        Assert.Same(rideController, manager.GetComponent<Animator>().runtimeAnimatorController);
        // While riding, the character's controller must report the scooter's speed of 9, not its
        // own 5.
        Assert.Equal(9f, manager.GetComponent<SimpleJoystickCharacterController>().Speed);

        manager.GetComponent<Rider>().GetOff();
        EngineLoop.Step(0.02f);
        Assert.IsType<SimpleMovementState>(manager.CurrentState);
        Assert.Null(manager.transform.parent);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TwoTransitionsInOneFrameApplyOnePerFrame()
    {
        EngineLoop.Reset();
        var manager = Character(Joystick());
        EngineLoop.Step(0.02f);
        // Two transition requests are queued in the same frame. Each following step must apply
        // only the oldest one.
        manager.GetComponent<SimpleJoystickCharacterController>().SetState(typeof(MotionlessState));
        manager.EnqueueTransition(typeof(SimpleMovementState));

        EngineLoop.Step(0.02f);
        Assert.IsType<MotionlessState>(manager.CurrentState);
        EngineLoop.Step(0.02f);
        Assert.IsType<SimpleMovementState>(manager.CurrentState);
        Assert.IsType<MotionlessState>(manager.PreviousState);
    }

    /// <summary>
    /// Sets two touches and steps one frame. Finger 0 stays put at (100,100), and finger 1 is at
    /// `second` having moved by `moved` since the last frame.
    /// </summary>
    static void Fingers(Vector2 second, Vector2 moved)
    {
        EngineLoop.SetTouches(new Touch { position = new Vector2(100, 100), phase = TouchPhase.Moved },
            new Touch { fingerId = 1, position = second, deltaPosition = moved, phase = TouchPhase.Moved });
        EngineLoop.Step(0.02f);
    }

    static void Finger(float x, float y, TouchPhase phase)
    {
        EngineLoop.SetTouches(new Touch { position = new Vector2(x, y), phase = phase });
        EngineLoop.Step(0.02f);
    }

    [Fact]
    public void MobileInputsRaiseSwipeTapAndUpByMouseAndFingerAndPinchReportsPinchAndTurn()
    {
        EngineLoop.Reset();
        new GameObject("Touch").AddComponent<TouchInputManager>();
        // `MobileInputs` state is static, so the pressed flag is cleared in case an earlier test
        // left it set.
        MobileInputs.down = false;
        MobileInputs.SwipeInfo swipe = null;
        var taps = new List<Vector2>();
        var ups = new List<Vector2>();
        MobileInputs.onSwipe = s => swipe = s;
        MobileInputs.onTap = taps.Add;
        MobileInputs.onUp = ups.Add;
        EngineLoop.Step(0.02f);

        Mouse(100, 100, true);
        Mouse(100, 300, true);
        // A 200-unit upward drag is reported as a swipe up, not a tap.
        Mouse(110, 300, false);
        Assert.Equal(MobileInputs.SwipeInfo.Direction.UP, swipe.direction);
        Assert.Empty(taps);
        swipe = null;
        Mouse(100, 100, true);
        // A 30-unit move is short enough to count as a tap at the release point, with no swipe.
        Mouse(100, 130, false);
        Assert.Null(swipe);
        Assert.Equal(new[] { new Vector2(100, 130) }, taps);
        Mouse(300, 100, true);
        // A mostly horizontal drag of 200 units to the left.
        Mouse(100, 110, false);
        Assert.Equal((MobileInputs.SwipeInfo.Direction.LEFT, 200f), (swipe.direction, swipe.Length()));
        swipe = null;
        Mouse(100, 100, true);
        // Holding the button for 1 s before dragging 200 units gives no swipe.
        EngineLoop.Run(1f);
        Mouse(100, 300, false);
        Assert.Null(swipe);
        // One up was raised for each of the four releases, whether it ended as a swipe, a tap or
        // neither.
        Assert.Equal(4, ups.Count);

        Finger(100, 100, TouchPhase.Began);
        Finger(100, 300, TouchPhase.Moved);
        Finger(100, 300, TouchPhase.Ended);
        Finger(50, 60, TouchPhase.Began);
        Finger(50, 60, TouchPhase.Ended);
        // The touch sequence repeats the mouse swipe and tap with fingers. The extra frame runs
        // after the last touch ends.
        EngineLoop.Step(0.02f);
        Assert.Equal((MobileInputs.SwipeInfo.Direction.UP, 200f), (swipe.direction, swipe.Length()));
        Assert.Equal(new Vector2(50, 60), taps[1]);
        // The two finger releases append the fifth and sixth ups.
        Assert.Equal(new[] { new Vector2(100, 300), new Vector2(50, 60) }, ups.GetRange(4, 2));

        Fingers(new Vector2(200, 100), new Vector2(20, 0));
        // The fingers are at (100,100) and (200,100), so they are 100 apart. The second finger
        // moved (20,0), so the gap grew by 20.
        Assert.Equal(100f, PinchDetector.pinchDistance, 3);
        Assert.Equal(20f, PinchDetector.pinchDistanceDelta, 3);
        // Finger 1 goes from (200,100) to (100,200) around finger 0 at (100,100), a quarter turn
        // of the line between the fingers.
        Fingers(new Vector2(100, 200), new Vector2(-100, 100));
        Assert.Equal(90f * 1.5707964f, PinchDetector.turnAngleDelta, 2);
        // The static callbacks are cleared so that they cannot capture this test's lists in later
        // tests.
        MobileInputs.onSwipe = null;
        MobileInputs.onTap = MobileInputs.onUp = null;
    }
}
