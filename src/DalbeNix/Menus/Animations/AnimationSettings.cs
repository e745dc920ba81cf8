/*
 * Provides a ScriptableObject base for UI tween presets, where a subclass picks the
 * AnimationInstance type in CreateInstance and turns a 0–1 ratio into a visual change in
 * UpdateCallback. Each Play overload creates an instance and wraps it in an AnimationDefinition
 * coroutine. That coroutine runs on AnimationManager.Instance when one exists, and otherwise
 * through the RectTransform's instance ID. Each pass advances time by Time.deltaTime, maps it
 * through the shared curve and passes the ratio to UpdateCallback, then waits Delay and either
 * repeats, flips direction or ends, depending on the playback type. When Fade is set, a separate
 * FadeAnimation coroutine drives the CanvasGroup alpha alongside the pass.
 */
using System;
using System.Collections;
using DalbeNix.Menus.Animations;
using UnityEngine;
using UnityEngine.Events;


namespace DalbeNix.Menus.Animations
{
	public abstract class AnimationSettings : ScriptableObject
	{
		/// <summary>
		/// A pass ends only once time exceeds this value, so it can overrun by up to one frame. At
		/// zero, one frame still runs, and InverseLerp over equal bounds gives 0, so UpdateCallback
		/// only sees the curve's start value.
		/// </summary>
		[Tooltip("Instance duration \n (can be slightly overestimate due to ick rate)")]
		[Min(0f), SerializeField] private float _duration = 0.3f;
		/// <summary>
		/// Waited after every pass, including the last PlayOnce pass before the end callback runs.
		/// Also used between FadeAnimation passes, and before the first pass when
		/// _delayBeforeFirstIteration is set.
		/// </summary>
		[Tooltip("Gives delay before the animation and for each sub animation")]
		[SerializeField, Min(0f)] private float _delay = 0.0f;
		
		/// <summary>
		/// Evaluated with a 0–1 input. The coroutines clamp its output to 0–1, so keys that
		/// overshoot are flattened there.
		/// </summary>
		[Tooltip("Animation curve for the animation process (0-1)")]
		[SerializeField] protected AnimationCurve _curve = AnimationCurve.EaseInOut(0,0,1,1);
		/// <summary>
		/// With Loop or PingPong the do/while loops never exit, so IsPlaying stays true and the end
		/// callback runs only for PlayOnce.
		/// </summary>
		[Tooltip("Play Back Type (Play Once by default) :" +
		         "\n-Play Once : Play only once" +
		         "\n-Loop : Replay from start every time it's done" +
		         "\n-Ping Pong : Replay the animation backward")]
		[SerializeField] protected AnimationPlayBackType _playBackType = AnimationPlayBackType.PlayOnce;
		/// <summary>
		/// Read only by the AnimationDefinition overload without a delay argument; the other
		/// overload waits its own argument instead.
		/// </summary>
		[Tooltip("Wait a period of time equals to delay at the begin of the animation")]
		[SerializeField] private bool _delayBeforeFirstIteration;

		[Space]
		[Min(0f), Tooltip("Allow fade at the same time as main animation"), SerializeField] protected bool _fade = false;
		/// <summary>
		/// Compared with the pass time before that time is advanced, so a value above _duration
		/// never starts the fade.
		/// </summary>
		[Min(0f), Tooltip("Delay between the begin of the animation and the fade begining"), SerializeField] private float _fadeDelay = 0f;
		[Min(0f), Tooltip("Fade duration"), SerializeField] private float _fadeDuration = 0.3f;
		/// <summary>
		/// In goes from alpha 0 to 1 and Out from 1 to 0; a reversed pass mirrors either one.
		/// </summary>
		[Tooltip("Value modifier for the Fade : \nIn : Fade From 0 to 1 \nOut : Fade from 1 to 0")]
		[SerializeField] private AnimationDirection _fadeDirection = AnimationDirection.In;
		
		[field: Space, SerializeField, Tooltip("Pose played by AnimationPlayer and AnimationSequence")]
		public TransformPose From { get; set; } = TransformPose.Rest;
		[field: SerializeField] public TransformPose To { get; set; } = TransformPose.Rest;
		[field: SerializeField, Tooltip("Pose channels that animate; the others hold their start")]
		public PoseChannels Curves { get; set; }
		[field: SerializeField, Tooltip("In a sequence, start from the element's pose instead of the previous step's end")]
		public bool SelfUpdating { get; set; }

		/// <summary>
		/// Shared fallback for AnimationService.Play when it is given no settings.
		/// </summary>
		public static AnimationSettings defaultAnimation;
		public readonly AnimateCallback OnAnimateCallback = new AnimateCallback();

		public AnimationPlayBackType PlayBackType => _playBackType;
		public float Duration => _duration;
		public float Delay { get => _delay; set => _delay = value; }
		public AnimationCurve Curve => _curve;
		public bool Fade => _fade;

		/// <summary>
		/// Plays on the caster's own RectTransform with the caster hosting the routine.
		/// </summary>
		public AnimationInstance PlayAnimation(MonoBehaviour caster, Action onEnd) =>
			CreateInstance(caster, (RectTransform)caster.transform).Play(-1, onEnd);

		public AnimationInstance Animate(RectTransform rt) => rt.PlayAnimation(this);

		/// <summary>
		/// Subscribed by each instance while it plays; a hook for presets.
		/// </summary>
		public virtual void OnAnimate() { }
		
		/// <summary>
		/// Only the input is clamped, so a ratio of 1.4 returns the curve's end value, which may
		/// itself lie outside 0–1.
		/// </summary>
		public float ValueFromCurve(float ratio)
		{
			ratio = Mathf.Clamp(ratio, 0, 1);
			return _curve.Evaluate(ratio);
		}

		public AnimationInstance Play(RectTransform rt, float overrideDelay, Action onEnd = null)
		{
			AnimationInstance instance = CreateInstance(null, rt);

			// The float argument selects the overload that waits overrideDelay once, ignoring
			// _delayBeforeFirstIteration.
			IEnumerator animDef = AnimationDefinition(null, rt, instance, overrideDelay, onEnd);
			AnimationManager animationManager = AnimationManager.Instance;
				
			if (animationManager != null)
				animationManager.StartRoutine(animDef);
			else
				rt.GetInstanceID().StartRoutineWrapper(animDef);

			return instance;
		}
		
		/// <summary>
		/// Uses the overload without a delay, so _delayBeforeFirstIteration decides whether the
		/// first pass waits _delay.
		/// </summary>
		public AnimationInstance Play(RectTransform rt, Action OnEnd = null)
		{
			AnimationInstance instance = CreateInstance(null, rt);

			IEnumerator animDef = AnimationDefinition(null, rt, instance, OnEnd);
			AnimationManager animationManager = AnimationManager.Instance;
				
			if (animationManager != null)
				animationManager.StartRoutine(animDef);
			else
				rt.GetInstanceID().StartRoutineWrapper(animDef);

			return instance;
		}


		/// <summary>
		/// Receives the curve value already clamped to 0–1, given as 1 − value on reversed passes.
		/// The base version does nothing.
		/// </summary>
		public virtual void UpdateCallback(AnimationInstance instance, float ratio) { }

		public IEnumerator AnimationDefinition(MonoBehaviour caster, RectTransform rt, AnimationInstance instance,
			Action endCallback = null, bool reversed = false)
		{
			if(_delayBeforeFirstIteration)
				yield return Wait.For(_delay);

			float animationPourcentage = 0;
			float time = 0;
			bool fading = false;

			do
			{
				instance.IsPlaying = true;
				time = 0f;

				yield return RoutineExt.Empty;
				yield return RoutineExt.Empty;
				
				// With duration 0.25 and deltaTime 0.125, updates see t = 0.5, 1, 1 before time
				// 0.375 ends the pass, so the end value is always applied and may repeat.
				while (time <= _duration)
				{
					// Started once, on the first frame past the fade delay.
					if (_fade && !fading)
					{
						if (time >= _fadeDelay)
						{
							fading = caster.StartCoroutineWrapper(FadeAnimation(rt.GetComponent<CanvasGroup>())) != null;
						}
					}

					// Time is advanced before sampling, so the first update is already past t = 0
					// unless the duration is zero.
					time += Time.deltaTime;
					animationPourcentage = Mathf.Clamp01(_curve.Evaluate(Mathf.InverseLerp(0, _duration, time)));
					
					UpdateCallback(instance, reversed ? 1 - animationPourcentage : animationPourcentage);
					
					yield return null;
				}
				
				yield return Wait.For(_delay);
				// PingPong turns the direction for the next pass.
				reversed ^= _playBackType == AnimationPlayBackType.PingPong;
			} while (_playBackType != AnimationPlayBackType.PlayOnce);
			
			// Reached only in PlayOnce mode, after the trailing _delay wait.
			instance.IsPlaying = false;
			endCallback?.Invoke();
		}
		
		/// <summary>
		/// Runs the same passes as the overload above, except that it waits the given delay once
		/// when it is positive; zero or a negative value starts at once.
		/// </summary>
		public IEnumerator AnimationDefinition(MonoBehaviour caster, RectTransform rt, AnimationInstance instance, 
			float delay, Action endCallback = null, bool reversed = false)
		{
			if(delay > 0)
				yield return Wait.For(delay);

			float animationPourcentage = 0;
			float time = 0;
			bool fading = false;

			do
			{
				instance.IsPlaying = true;
				time = 0f;

				yield return RoutineExt.Empty;
				yield return RoutineExt.Empty;
				
				while (time <= _duration)
				{
					if (_fade && !fading)
					{
						if (time >= _fadeDelay)
						{
							fading = caster.StartCoroutineWrapper(FadeAnimation(rt.GetComponent<CanvasGroup>())) != null;
						}
					}

					time += Time.deltaTime;
					animationPourcentage = Mathf.Clamp01(_curve.Evaluate(Mathf.InverseLerp(0, _duration, time)));
					
					UpdateCallback(instance, reversed ? 1 - animationPourcentage : animationPourcentage);
					
					yield return null;
				}
				
				yield return Wait.For(_delay);
				reversed ^= _playBackType == AnimationPlayBackType.PingPong;
			} while (_playBackType != AnimationPlayBackType.PlayOnce);
			
			instance.IsPlaying = false;
			endCallback?.Invoke();
		}

		/// <summary>
		/// Runs on its own timer over _fadeDuration but shares the curve, the playback type and the
		/// _delay between passes.
		/// </summary>
		public IEnumerator FadeAnimation(CanvasGroup canvasGroup, Action endCallback = null, bool reversed = false)
		{
			float time = 0;
			float startingAlpha = _fadeDirection == AnimationDirection.Out ? 1 : 0;

			float targetAlpha = 1 - startingAlpha;

			do
			{
				time = 0;
				
				while (time <= _fadeDuration)
				{
					float fadeValue = Mathf.Lerp(startingAlpha, targetAlpha,
						Mathf.Clamp01(_curve.Evaluate(Mathf.InverseLerp(0, _fadeDuration, time))));
					
					canvasGroup.alpha = reversed ? 1 - fadeValue : fadeValue;
					yield return null;
					// Time is advanced after the yield, so the first frame samples t = 0, unlike
					// the main pass.
					time += Time.deltaTime;
				}
				// Snaps to the exact target, because the last sampled time can fall short of
				// _fadeDuration.
				canvasGroup.alpha = reversed ? 1 - targetAlpha : targetAlpha;
				
				yield return new WaitForSeconds(_delay);
				reversed ^= _playBackType == AnimationPlayBackType.PingPong;
			} while (_playBackType != AnimationPlayBackType.PlayOnce);
			
			endCallback?.Invoke();
		}

		public enum AnimationDirection
		{
			In, Out
		}

		public enum AnimationPlayBackType
		{
			PlayOnce, Loop, PingPong
		}
		
		/// <summary>
		/// Must return the instance type expected by this subclass's UpdateCallback cast; the base
		/// one carries only the Data the slide and spin presets fill.
		/// </summary>
		public virtual AnimationInstance CreateInstance(MonoBehaviour caster, RectTransform rt) =>
			AnimationInstance.Create<AnimationInstance>(caster, this, rt);

		public class AnimateCallback
		{
			public Action Action;
		}

		[Serializable]
		public struct TransformPose
		{
			public Vector3 Position;
			public Quaternion Rotation;
			public Vector3 Scale;
			public Matrix4x4 Matrix;

			/// <summary>
			/// A default struct would have zero scale and a zero quaternion, so Rest supplies the
			/// neutral pose: zero position, identity rotation and matrix, and unit scale.
			/// </summary>
			public static TransformPose Rest => new TransformPose
				{ Rotation = Quaternion.identity, Scale = Vector3.one, Matrix = Matrix4x4.identity };
		}

		[Serializable]
		public struct PoseChannel
		{
			public bool isValid;
		}

		[Serializable]
		public struct PoseChannels
		{
			public PoseChannel LocMove, Rotation, Scale, Matrix;
		}
	}
}
