/*
 * Checks the animation presets and the players, sequencer, service, rotator and collect effect
 * that drive them. Presets are ScriptableObject assets whose private fields are set by name in
 * name-value pairs. Time only moves when EngineLoop.Run or Step is called. Each test therefore
 * asserts once partway through, to see a delay or progress, and once after enough time for every
 * animation to end. Several asserts compare where a rotation sends the x axis and use a distance
 * tolerance instead of exact equality.
 */
using System;
using System.Collections.Generic;
using DalbeNix.Menus.Animations;
using UnityEngine;
using Xunit;

public class MenuAnimationTests
{
    static RectTransform Element(bool active = true)
    {
        var go = new GameObject("Element", typeof(RectTransform));
        go.SetActive(active);
        return (RectTransform)go.transform;
    }

    static T Settings<T>(float duration, params object[] fields) where T : AnimationSettings => (T)Settings(typeof(T), duration, fields);

    /// <summary>
    /// fields alternates names and values: entry i is a field name and entry i + 1 is its value, so
    /// the array must have an even length.
    /// </summary>
    static AnimationSettings Settings(Type type, float duration, params object[] fields)
    {
        var settings = (AnimationSettings)ScriptableObject.CreateInstance(type);
        TestUtil.Set(settings, "_duration", duration);
        for (int i = 0; i < fields.Length; i += 2)
            TestUtil.Set(settings, (string)fields[i], fields[i + 1]);
        return settings;
    }

    /// <summary>
    /// A ScaleSettings asset used only as a carrier: its poses are set directly and only LocMove is
    /// valid, so the step is expected to move local position from one point to the other with
    /// rotation and scale at rest.
    /// </summary>
    static AnimationSettings Move(Vector3 from, Vector3 to, float duration)
    {
        var settings = Settings<ScaleSettings>(duration);
        settings.From = new AnimationSettings.TransformPose { Position = from, Rotation = Quaternion.identity, Scale = Vector3.one, Matrix = Matrix4x4.identity };
        settings.To = new AnimationSettings.TransformPose { Position = to, Rotation = Quaternion.identity, Scale = Vector3.one, Matrix = Matrix4x4.identity };
        settings.Curves = new AnimationSettings.PoseChannels { LocMove = new AnimationSettings.PoseChannel { isValid = true } };
        return settings;
    }

    /// <summary>
    /// A total distance under 0.01 counts as equal, since tweened values rarely land exactly.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, $"expected {expected}, got {actual}");

    [Fact]
    public void EachPresetReachesItsEndAfterItsDelayAndDurationThenCallsBack()
    {
        // Shared slide fields: an absolute offset of 100 played outward, which ends at (0, 100) in
        // every slide row.
        var slideOut = new object[] { "_absolute", true, "_offset", 100f, "_type", AnimationSettings.AnimationDirection.Out };
        // Each row gives the preset type, its extra fields, and the anchored position, z angle in
        // degrees, uniform scale and alpha expected at the end. Alpha 0.5 means the preset leaves
        // the 0.5 set below untouched; FadeSettings ends at 1 and the spin with an outward fade
        // ends at 0.
        var cases = new (Type type, object[] fields, Vector2 position, float angle, float scale, float alpha)[]
        {
            (typeof(BounceSettings), new object[] { "_amount", 0.5f }, Vector2.zero, 0, 1.5f, 0.5f),
            (typeof(ScaleSettings), new object[] { "_to", 2f }, Vector2.zero, 0, 2, 0.5f),
            (typeof(FadeSettings), new object[0], Vector2.zero, 0, 1, 1),
            (typeof(SlideSettings), slideOut, new Vector2(0, 100), 0, 1, 0.5f),
            (typeof(SlideScaleSettings), new List<object>(slideOut) { "_to", 2f }.ToArray(), new Vector2(0, 100), 0, 2, 0.5f),
            (typeof(SlideSpinSettings), new List<object>(slideOut) { "_to", 90f }.ToArray(), new Vector2(0, 100), 90, 1, 0.5f),
            (typeof(SlideSpinScaleSettings), new List<object>(slideOut) { "_to", 90f, "_toScale", 2f }.ToArray(), new Vector2(0, 100), 90, 2, 0.5f),
            (typeof(SpinSettings), new object[] { "_to", 90f, "_fade", true, "_fadeDuration", 0.2f, "_fadeDirection", AnimationSettings.AnimationDirection.Out }, Vector2.zero, 90, 1, 0),
            (typeof(SpinScaleSettings), new object[] { "_to", 90f, "_toScale", 2f, "_fade", true }, Vector2.zero, 90, 2, 1),
        };
        foreach (var c in cases)
        {
            EngineLoop.Reset();
            var rt = Element();
            var group = rt.gameObject.AddComponent<CanvasGroup>();
            group.alpha = 0.5f;
            bool ended = false;
            // Duration 0.5 after a 0.25 delay: nothing may change during the first 0.2 s, and
            // everything must be done by 1.2 s, since it ends at 0.75 s.
            Settings(c.type, 0.5f, c.fields).Play(rt, 0.25f, () => ended = true);

            EngineLoop.Run(0.2f);
            Near(Vector3.one, rt.localScale);
            // Still 0.5: even the fading presets must leave alpha alone during the delay.
            Assert.Equal(0.5f, group.alpha);
            Assert.False(ended);

            EngineLoop.Run(1f);
            Assert.True(ended, c.type.Name);
            Near(c.position, rt.anchoredPosition);
            // Comparing where the x axis is sent avoids quaternion sign, since q and -q are the
            // same rotation.
            Near(Quaternion.Euler(0, 0, c.angle) * Vector3.right, rt.localRotation * Vector3.right);
            Near(new Vector2(c.scale, c.scale), (Vector2)rt.localScale);
            Assert.Equal(c.alpha, group.alpha, 3);
            // The per-element AnimationInstance is expected to be removed once the animation ends.
            Assert.Null(rt.GetComponent<AnimationInstance>());
        }
    }

    [Fact]
    public void PingPongPlaysItsSecondPassBackward()
    {
        EngineLoop.Reset();
        var rt = Element();
        // PingPong over 0.5 s: at 0.7 s the second pass is running back from 2 toward 1, so the
        // scale must lie between 1.5 and 2.
        Settings<ScaleSettings>(0.5f, "_from", 1f, "_to", 2f, "_playBackType", AnimationSettings.AnimationPlayBackType.PingPong).Play(rt, 0f);
        EngineLoop.Run(0.7f);
        Assert.InRange(rt.localScale.x, 1.5f, 2f);
    }

    [Fact]
    public void PlayerAndDispatcherPlayOnEnable()
    {
        EngineLoop.Reset();
        // Created inactive so the player runs on its first enable, after its settings are in
        // place.
        var rt = Element(false);
        rt.localPosition = new Vector3(10, 0, 0);
        var player = rt.gameObject.AddComponent<AnimationPlayer>();
        player.AnimationToPlay = Settings<BounceSettings>(0.5f);
        // Only the Scale channel is valid, so the position (10, 0, 0) set above must survive the
        // bounce.
        player.AnimationToPlay.To = new AnimationSettings.TransformPose { Rotation = Quaternion.identity, Scale = new Vector3(2, 2, 2), Matrix = Matrix4x4.identity };
        player.AnimationToPlay.Curves = new AnimationSettings.PoseChannels { Scale = new AnimationSettings.PoseChannel { isValid = true } };
        bool ended = false;
        player.OnEndCallBack += () => ended = true;

        var spun = Element();
        var dispatcher = new GameObject("Dispatcher");
        dispatcher.SetActive(false);
        var dispatch = dispatcher.AddComponent<AnimationDispatcher>();
        dispatch.PlayOnEnable = true;
        // The trailing 0.5 acts as a delay: at 0.4 s the target must still be unrotated.
        dispatch.Dispatch = new[] { new AnimationDispatcher.DispatchMember(spun, Settings<SpinSettings>(0.5f, "_to", 90f), true, 0.5f) };

        rt.gameObject.SetActive(true);
        dispatcher.SetActive(true);
        EngineLoop.Run(0.4f);
        Assert.Equal(Quaternion.identity, spun.localRotation);
        EngineLoop.Run(1f);
        Assert.True(ended);
        Near(new Vector3(2, 2, 2), rt.localScale);
        Near(new Vector3(10, 0, 0), rt.localPosition);
        // A 90 degree spin about z sends the x axis to y.
        Near(Vector3.up, spun.localRotation * Vector3.right);
    }

    [Fact]
    public void SequencePlayerPlaysItsStepsInOrder()
    {
        EngineLoop.Reset();
        var rt = Element(false);
        var player = rt.gameObject.AddComponent<AnimationSequencePlayer>();
        player.PlayOnEnable = true;
        // Two 0.5 s steps: right by 100, then up by 100 from where the first step ended.
        player.AnimationsToPlay = new[] { Move(Vector3.zero, new Vector3(100, 0, 0), 0.5f), Move(new Vector3(100, 0, 0), new Vector3(100, 100, 0), 0.5f) };
        rt.gameObject.SetActive(true);

        EngineLoop.Run(0.3f);
        // At 0.3 s the first step is partway done and y has not moved yet.
        Assert.InRange(rt.localPosition.x, 1f, 99f);
        Assert.Equal(0f, rt.localPosition.y);
        EngineLoop.Run(0.5f);
        Assert.Equal(100f, rt.localPosition.x, 3);
        Assert.InRange(rt.localPosition.y, 1f, 99f);

        // Stop freezes the element where it is, and later time changes nothing.
        player.Stop();
        var stoppedAt = rt.localPosition;
        EngineLoop.Run(1f);
        Assert.Equal(stoppedAt, rt.localPosition);
    }

    [Fact]
    public void SequenceSelfUpdatingStepKeepsTheElementsPlace()
    {
        EngineLoop.Reset();
        var rt = Element();
        rt.localPosition = new Vector3(50, 20, 0);
        var grow = Settings<ScaleSettings>(0.2f);
        grow.From = AnimationSettings.TransformPose.Rest;
        grow.To = new AnimationSettings.TransformPose { Rotation = Quaternion.identity, Scale = new Vector3(2, 2, 2), Matrix = Matrix4x4.identity };
        grow.Curves = new AnimationSettings.PoseChannels { Scale = new AnimationSettings.PoseChannel { isValid = true } };
        grow.SelfUpdating = true;
        // The first step moves from (50, 20) to the same point; the second, self-updating, scales
        // to 2 and must not pull the element off (50, 20).
        rt.gameObject.AddComponent<AnimationSequencePlayer>().Play(new[] { Move(new Vector3(50, 20, 0), new Vector3(50, 20, 0), 0.2f), grow });

        EngineLoop.Run(1f);
        Near(new Vector3(50, 20, 0), rt.localPosition);
        Near(new Vector3(2, 2, 2), rt.localScale);
    }

    [Fact]
    public void SequenceSkipsANullStep()
    {
        EngineLoop.Reset();
        var rt = Element();
        // A null first step must be passed over, with the move that follows still played.
        rt.gameObject.AddComponent<AnimationSequencePlayer>().Play(new[] { null, Move(Vector3.zero, new Vector3(100, 0, 0), 0.2f) });
        EngineLoop.Run(1f);
        Near(new Vector3(100, 0, 0), rt.localPosition);
    }

    [Fact]
    public void AnimationServicePlaysStopsAndFades()
    {
        EngineLoop.Reset();
        var rt = Element();
        var grow = Settings<ScaleSettings>(0.5f, "_from", 1f, "_to", 2f);
        bool ended = false;
        // Play returns a non-null handle, and the element counts as animated until the animation
        // ends.
        Assert.NotNull(AnimationService.Play(rt, grow, () => ended = true));
        Assert.True(AnimationService.IsAnimated(rt));
        EngineLoop.Run(1f);
        Assert.True(ended);
        Assert.False(AnimationService.IsAnimated(rt));
        // z stays 1: the scale preset drives only x and y, as the expected (2, 2, 1) shows.
        Near(new Vector3(2, 2, 1), rt.localScale);

        AnimationService.Play(rt, Settings<ScaleSettings>(1f, "_from", 2f, "_to", 4f));
        EngineLoop.Run(0.5f);
        AnimationService.Stop(rt);
        var stoppedAt = rt.localScale;
        // Stopped halfway through 2 to 4, the scale sits strictly between those values and stays
        // there.
        Assert.InRange(stoppedAt.x, 2.1f, 3.9f);
        Assert.False(AnimationService.IsAnimated(rt));
        EngineLoop.Run(1f);
        Assert.Equal(stoppedAt, rt.localScale);

        bool firstEnded = false;
        var first = AnimationService.Play(rt, Settings<ScaleSettings>(1f, "_from", 1f, "_to", 2f), () => firstEnded = true);
        EngineLoop.Run(0.2f);
        // A second Play, delayed 0.1 s, returns a new handle and replaces the first. The first
        // callback has fired well before its 1 s run would end, and the element stays animated by
        // the new one.
        Assert.NotSame(first, AnimationService.Play(rt, Settings<ScaleSettings>(1f, "_from", 2f, "_to", 3f), 0.1f));
        EngineLoop.Run(0.2f);
        Assert.True(firstEnded);
        Assert.True(AnimationService.IsAnimated(rt));
        AnimationService.Stop(rt);

        var group = rt.gameObject.AddComponent<CanvasGroup>();
        group.alpha = 0;
        int faded = 0;
        // A 0.5 s fade is near its middle at 0.25 s and exactly 1 once done; each fade calls back
        // once, so 2 in total.
        AnimationService.Instance.FadeIn(group, 0.5f, () => faded++);
        EngineLoop.Run(0.25f);
        Assert.InRange(group.alpha, 0.2f, 0.8f);
        EngineLoop.Run(0.5f);
        Assert.Equal(1f, group.alpha);
        AnimationService.Instance.FadeOut(group, 0.5f, () => faded++);
        EngineLoop.Run(1f);
        Assert.Equal(0f, group.alpha);
        Assert.Equal(2, faded);
    }

    [Fact]
    public void AutoRotatorSpinsAtItsSpeed()
    {
        EngineLoop.Reset();
        var go = new GameObject("Rotator");
        go.SetActive(false);
        var rotator = go.AddComponent<AutoRotator>();
        // _mode is of a private enum type, so its current value supplies the type that 1 is
        // converted to.
        TestUtil.Set(rotator, "_mode", Enum.ToObject(TestUtil.Get<object>(rotator, "_mode").GetType(), 1));
        TestUtil.Set(rotator, "_axis", Vector3.forward);
        TestUtil.Set(rotator, "_angularSpeed", 90f);
        go.SetActive(true);
        EngineLoop.Run(1f);
        Assert.True(rotator.IsRotating);
        // At 90 degrees per second about z, one second turns the x axis onto y.
        Near(Vector3.up, go.transform.rotation * Vector3.right);
    }

    [Fact]
    public void UiCollectFliesEachIconToTheTargetThenEnds()
    {
        EngineLoop.Reset();
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(UiCollect));
        var from = new GameObject("From", typeof(RectTransform)).transform as RectTransform;
        var to = new GameObject("To", typeof(RectTransform)).transform as RectTransform;
        from.SetParent(canvas.transform);
        to.SetParent(canvas.transform);
        to.position = new Vector3(300, 500, 0);
        var data = ScriptableObject.CreateInstance<UiCollectData>();
        // The icon prefab is a RectTransform with UiCollectObject, and each flight takes 0.3 s.
        TestUtil.Set(data, "_prefab", EngineLoop.CreatePrefab("Coin", typeof(RectTransform), typeof(UiCollectObject)));
        TestUtil.Set(data, "_duration", 0.3f);
        var calls = new List<string>();

        // Three icons fly to the target: the per-icon callback runs once per icon, then the end
        // callback runs, in that order.
        canvas.GetComponent<UiCollect>().Play(data, 3, from, to, () => calls.Add("end"), () => calls.Add("each"));
        EngineLoop.Run(0.15f);
        // Halfway through, each icon must be within 700 units of the target, which lies about 583
        // from the origin.
        Assert.All(canvas.GetComponentsInChildren<UiCollectObject>(), c => Assert.InRange((c.transform.position - to.position).magnitude, 0f, 700f));
        EngineLoop.Run(1f);

        Assert.Equal(new[] { "each", "each", "each", "end" }, calls);
        // Icons are deactivated, not destroyed, on arrival, hence the search that includes
        // inactive objects.
        var coins = canvas.GetComponentsInChildren<UiCollectObject>(true);
        Assert.NotEmpty(coins);
        Assert.All(coins, c => Assert.False(c.gameObject.activeSelf));
    }
}
