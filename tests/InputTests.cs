using System.Reflection;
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
using JT = DalbeNix.VirtualJoysticks.VirtualJoystick.JoystickTypes;
using DZ = DalbeNix.VirtualJoysticks.VirtualJoystick.DeadZoneTypes;

public class InputTests
{
    static void Set(object target, string field, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null) { info.SetValue(target, value); return; }
        }
        throw new System.MissingFieldException(field);
    }

    static RectTransform Rect(string name, Transform parent)
    {
        var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        rect.SetParent(parent, false);
        return rect;
    }

    // A joystick resting at (200,200) with radius 100, its skin's knob (center) under the root.
    static VirtualJoystick Joystick(JT type = JT.Default, DZ deadZone = DZ.None, bool stretchy = false)
    {
        var joystick = new GameObject("Joystick", typeof(RectTransform)).AddComponent<VirtualJoystick>();
        Set(joystick, "activeAtStart", true);
        Set(joystick, "movementRadius", 100f);
        Set(joystick, "joystickType", type);
        Set(joystick, "deadZoneType", deadZone);
        Set(joystick, "deadZoneRadius", 20f);
        var skinRect = Rect("Skin", joystick.transform);
        Skin skin = stretchy ? skinRect.gameObject.AddComponent<Stretchy>() : skinRect.gameObject.AddComponent<Default>();
        var root = Rect("Root", skinRect);
        root.position = new Vector3(200, 200, 0);
        Set(skin, "mainCanvasGroup", skinRect.gameObject.AddComponent<CanvasGroup>());
        Set(skin, "rootRectTransfrom", root);
        Set(skin, "centerRectTransfrom", Rect("Center", root));
        Set(skin, "stickRectTransfrom", Rect("Stick", root));
        Set(skin, "displayAnimationDuration", 0.1f);
        return joystick;
    }

    static void Mouse(float x, float y, bool down)
    {
        EngineLoop.SetMouse(new Vector3(x, y, 0), down);
        EngineLoop.Step(0.02f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DragMovesKnobAndReleaseRecentresIt(bool stretchy)
    {
        EngineLoop.Reset();
        var joystick = Joystick(stretchy: stretchy);
        int taps = 0;
        joystick.OnTap += _ => taps++;
        EngineLoop.Step(0.02f);
        Mouse(200, 200, true);
        Mouse(260, 200, true);
        Mouse(260, 200, true);
        var knob = joystick.transform.Find("Skin/Root/Center");

        Assert.Equal(0.6f, joystick.Input.x, 3);
        Assert.Equal(new Vector3(260, 200, 0), knob.position);
        Mouse(260, 200, false);
        Assert.Equal(Vector2.zero, joystick.Input);
        Assert.Equal(new Vector3(200, 200, 0), knob.position);
        Assert.Equal(0, taps);

        Mouse(200, 200, true);
        Mouse(200, 200, false);
        Assert.Equal(1, taps);
        EngineLoop.Run(0.2f);
        Assert.Equal(1f, joystick.GetComponentInChildren<CanvasGroup>().alpha);
    }

    [Theory]
    [InlineData(JT.Fixed)]
    [InlineData(JT.Reset)]
    public void AnchorFollowsFingerPastTheRadius(JT type)
    {
        EngineLoop.Reset();
        var joystick = Joystick(type);
        EngineLoop.Step(0.02f);
        Mouse(200, 200, true);
        for (int i = 0; i < 5; i++) Mouse(450, 200, true);

        Assert.Equal(new Vector2(350, 200), joystick.StartPosition);
        Assert.Equal(1f, joystick.Input.x, 3);
    }

    [Fact]
    public void PressInsideDeadZoneGivesNoInput()
    {
        EngineLoop.Reset();
        var first = Joystick(deadZone: DZ.First);
        var every = Joystick(deadZone: DZ.Every);
        EngineLoop.Step(0.02f);
        Mouse(200, 200, true);
        Mouse(210, 200, true);
        Mouse(210, 200, true);
        Assert.Equal(Vector2.zero, first.Input);

        Mouse(250, 210, true);
        Mouse(250, 210, true);
        Assert.True(first.Input.x > 0f);
        Assert.Equal(0f, every.Input.y);
    }

    [Fact]
    public void JoystickDrivesCharacterAndBall()
    {
        EngineLoop.Reset();
        var joystick = Joystick();
        var character = new GameObject("Character");
        var controller = character.AddComponent<SimpleJoystickCharacterController>();
        Set(controller, "joystick", joystick);
        Set(controller, "turnSpeed", 10f);
        controller.Speed = 5f;
        character.AddComponent<SimpleMover>();
        var walking = character.AddComponent<SimpleMovementState>();
        var manager = character.AddComponent<CharacterStateManager>();
        Set(manager, "currentState", walking);
        var ball = new GameObject("Ball").AddComponent<BallControler>();
        Set(ball, "virtualJoystick", joystick);
        Set(ball, "movementFactor", 2f);

        EngineLoop.Step(0.02f);
        Mouse(200, 200, true);
        for (int i = 0; i < 20; i++) Mouse(300, 200, true);

        Assert.True(character.transform.position.z > 1f);
        Assert.True(Vector3.Dot(character.transform.forward, Vector3.forward) > 0.9f);
        Assert.True(ball.transform.position.x > 0.5f);
    }

    static CharacterStateManager Rider(out GameObject scooter)
    {
        var rider = new GameObject("Rider");
        rider.AddComponent<CapsuleCollider>();
        var controller = rider.AddComponent<SimpleJoystickCharacterController>();
        Set(controller, "joystick", Joystick());
        rider.AddComponent<SimpleMover>();
        rider.AddComponent<Rider>();
        var walking = rider.AddComponent<SimpleMovementState>();
        rider.AddComponent<RidingState>();
        rider.AddComponent<Animator>();
        rider.AddComponent<CharacterAnimator>();
        var manager = rider.AddComponent<CharacterStateManager>();
        Set(manager, "currentState", walking);
        Set(manager, "onStateChange", new UnityEvent<CharacterStateBase, CharacterStateBase>());

        scooter = new GameObject("Scooter");
        scooter.transform.position = new Vector3(10, 0, 0);
        scooter.AddComponent<SimpleJoystickCharacterController>().Speed = 9f;
        scooter.AddComponent<Scooter>();
        var trigger = new GameObject("Trigger");
        trigger.transform.SetParent(scooter.transform, false);
        trigger.AddComponent<BoxCollider>().isTrigger = true;
        trigger.AddComponent<RideTrigger>();
        return manager;
    }

    [Fact]
    public void RiderGetsOnScooterAndOff()
    {
        EngineLoop.Reset();
        var manager = Rider(out var scooter);
        var controllerAsset = ScriptableObject.CreateInstance<RuntimeAnimatorController>();
        var riding = manager.GetComponent<RidingState>();
        Set(riding, "overrideAnimator", true);
        Set(riding, "runtimeAnimatorController", controllerAsset);
        CharacterStateBase changedTo = null;
        manager.OnStateChange.AddListener((to, from) => changedTo = to);
        EngineLoop.Step(0.02f);

        manager.transform.position = scooter.transform.position;
        EngineLoop.Run(0.1f);
        Assert.Same(riding, manager.CurrentState);
        Assert.Same(riding, changedTo);
        Assert.Same(scooter.transform, manager.transform.parent);
        Assert.Same(controllerAsset, manager.GetComponent<Animator>().runtimeAnimatorController);
        Assert.Equal(9f, manager.GetComponent<SimpleJoystickCharacterController>().Speed);

        manager.GetComponent<Rider>().GetOff();
        EngineLoop.Step(0.02f);
        Assert.IsType<SimpleMovementState>(manager.CurrentState);
        Assert.Null(manager.transform.parent);
    }

    [Fact]
    public void TwoTransitionsInOneFrameApplyOnePerFrame()
    {
        EngineLoop.Reset();
        var manager = Rider(out _);
        EngineLoop.Step(0.02f);
        manager.EnqueueTransition(typeof(RidingState));
        manager.EnqueueTransition(typeof(SimpleMovementState));
        ...
    }
}
