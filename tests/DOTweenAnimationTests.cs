/*
 * Checks DOTween animation components by building each one on an inactive object, setting it, then
 * activating it, and advancing time with EngineLoop.Run in steps whose sums land either mid-tween
 * or past its end. Every test first calls EngineLoop.Reset, then reads transform, CanvasGroup or
 * Image values. Exact end values are checked with Assert.Equal, and values partway through with
 * Near.
 */
using System;
using DG.Tweening;
using DOTweenAnimations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class DOTweenAnimationTests
{
    // As a scene holds it: the settings are serialized before Awake, which plays it when playOnAwake.
    private static T Animation<T>(Action<T> settings, bool playOnAwake = true) where T : DOTweenAnimation
    {
        // The object stays inactive while the component is added and set, so Awake, and with it
        // playOnAwake, runs only at the SetActive(true) below, after the settings are in place.
        GameObject gameObject = new GameObject(typeof(T).Name);
        gameObject.SetActive(false);
        T animation = gameObject.AddComponent<T>();
        animation.playOnAwake = playOnAwake;
        // A linear ease and a one-second duration are the base for every test's numbers: t seconds
        // into the tween, the value has gone t of the way from start to end, unless the settings
        // change the duration.
        animation.ease = Ease.Linear;
        animation.duration = 1f;
        settings(animation);
        gameObject.SetActive(true);
        return animation;
    }

    /// <summary>
    /// Allows 0.02 either side, because a step of the loop need not stop exactly on the checked
    /// instant.
    /// </summary>
    private static void Near(float expected, float actual) => Assert.InRange(actual, expected - 0.02f, expected + 0.02f);

    [Fact]
    public void LocalMovePlaysFromAwakeAfterItsDelayWithItsEase()
    {
        EngineLoop.Reset();
        DOLocalMove move = Animation<DOLocalMove>(a =>
        {
            a.endPosition = new Vector3(0f, 2f, 0f);
            a.playRandomDelay = true;
            // Equal minimum and maximum turn the random delay into a fixed 0.5 s.
            a.randomMinValue = a.randomMaxValue = 0.5f;
        });

        // Trace: at 0.4 s the tween is still in its delay, so y is 0. At 1.0 s it is 0.5 s into
        // its 1 s tween, so y is 1. At 1.6 s it has ended at 1.5 s, so y is exactly 2.
        EngineLoop.Run(0.4f);
        Near(0f, move.transform.localPosition.y);
        EngineLoop.Run(0.6f);
        Near(1f, move.transform.localPosition.y);
        EngineLoop.Run(0.6f);
        Assert.Equal(new Vector3(0f, 2f, 0f), move.transform.localPosition);
    }

    [Fact]
    public void LocalRotateTakesTheShortWayInFastMode()
    {
        EngineLoop.Reset();
        DOLocalRotate rotate = Animation<DOLocalRotate>(a => { a.endRotation = new Vector3(0f, 0f, 350f); a.rotateMode = RotateMode.Fast; });

        // Fast mode turns from 0 to 350 by the short way, which is −10 degrees. Halfway, z is −5,
        // which reads back as 355.
        EngineLoop.Run(0.5f);
        Near(355f, rotate.transform.localEulerAngles.z);
        EngineLoop.Run(0.6f);
        Near(350f, rotate.transform.localEulerAngles.z);
    }

    [Fact]
    public void ScaleYoyoLoopComesBackToItsStart()
    {
        EngineLoop.Reset();
        DOScale scale = Animation<DOScale>(a => { a.endScale = Vector3.one * 2f; a.duration = 0.5f; a.loops = 2; a.loopType = LoopType.Yoyo; });

        // Each half of the yoyo lasts 0.5 s: out to 2 by 0.5 s, back to 1 by 1.0 s. With two loops
        // the tweener has stopped by 1.1 s.
        EngineLoop.Run(0.5f);
        Near(2f, scale.transform.localScale.x);
        EngineLoop.Run(0.6f);
        Assert.Equal(Vector3.one, scale.transform.localScale);
        Assert.False(scale.tweener.IsPlaying());
    }

    [Fact]
    public void FadeAndFillAmountReachTheirEndValues()
    {
        EngineLoop.Reset();
        DOFade fade = Animation<DOFade>(a => a.endAlpha = 0f);
        DOFillAmount fill = Animation<DOFillAmount>(a => a.endFillAmount = 0.25f);

        // CanvasGroup alpha starts at 1, so at half time the fade to 0 stands near 0.5.
        EngineLoop.Run(0.5f);
        Near(0.5f, fade.GetComponent<CanvasGroup>().alpha);
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, fade.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0.25f, fill.GetComponent<Image>().fillAmount);
    }

    [Fact]
    public void SequencePlaysItsPartsInTurnThenItsCallback()
    {
        EngineLoop.Reset();
        // Built with playOnAwake false, so only the sequence plays the scale and the move.
        DOScale scale = Animation<DOScale>(a => { a.endScale = Vector3.one * 2f; a.duration = 0.5f; }, false);
        DOLocalMoveX move = Animation<DOLocalMoveX>(a => { a.endX = 3f; a.duration = 0.5f; }, false);
        int called = 0;
        UnityEvent callback = new UnityEvent();
        callback.AddListener(() => called++);
        DOSequence sequence = new GameObject("Sequence").AddComponent<DOSequence>();
        sequence.sequenceParts = new[]
        {
            new SequencePart {addMethod = AddMethod.Default, animation = scale},
            new SequencePart {addMethod = AddMethod.Interval, intervalDuration = 0.5f, animation = move},
            new SequencePart {addMethod = AddMethod.Callback, callback = callback},
        };

        sequence.Play();
        // Trace: the scale runs from 0 to 0.5 s, the interval from 0.5 to 1.0, and the move from
        // 1.0 to 1.5. At 0.75 s the scale is done and x is still 0. At 1.25 s the move is half
        // done, so x is 1.5. By 1.6 s x is 3 and the callback has run once.
        EngineLoop.Run(0.75f);
        Assert.Equal(Vector3.one * 2f, scale.transform.localScale);
        Near(0f, move.transform.localPosition.x);
        EngineLoop.Run(0.5f);
        Near(1.5f, move.transform.localPosition.x);
        Assert.Equal(0, called);
        EngineLoop.Run(0.35f);
        Near(3f, move.transform.localPosition.x);
        Assert.Equal(1, called);
    }

    [Fact]
    public void KilledAnimationStopsWhereItIsAndACompletedOneStaysAtItsEnd()
    {
        EngineLoop.Reset();
        DOMove move = Animation<DOMove>(a => a.endPosition = new Vector3(4f, 0f, 0f));

        // Halfway through the 1 s move to x 4, x is 2. The kill freezes it there even as time runs
        // on.
        EngineLoop.Run(0.5f);
        move.tweener.Kill();
        EngineLoop.Run(1f);
        Near(2f, move.transform.position.x);

        move.Play().Complete();
        Assert.Equal(new Vector3(4f, 0f, 0f), move.transform.position);
        // The start value is the origin where the object first played, not the x 2 where the kill
        // left it, and it holds with time running afterwards.
        move.SetToStartValue();
        EngineLoop.Run(1f);
        Assert.Equal(Vector3.zero, move.transform.position);
    }
}
