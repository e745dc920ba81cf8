/*
 * Defines transform-based tween components, the abstract DOTweenAnimation base they extend, and
 * DOSequence, which combines several animations into one DOTween Sequence. Each subclass's DOTween
 * builds a raw tween toward its end value, or toward its start value when playing backward. The
 * base's Play kills any previous tweener and then applies ease, an optional curve, loops and an
 * optional random delay. SequencePart wraps one animation together with how it is added to a
 * sequence, and reading its Tweener property restarts that animation.
 */
using System;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.UI;

namespace DOTweenAnimations {
	public class DOLocalRotateQuaternion : DOTweenAnimation {

		#region Variables

		public Quaternion startRotation = new Quaternion();
		public Quaternion endRotation = new Quaternion();

		#endregion
		
		#region DOTweenAnimation Methods
		
		public override Tweener DOTween( bool forward = true ) {
			// FastBeyond360 lets the tween turn past a full revolution instead of taking the
			// shortest path to the target Euler angles.
			return transform.DOLocalRotate(forward ? endRotation.eulerAngles : startRotation.eulerAngles, duration, RotateMode.FastBeyond360);
		}
		public override void SetToStartValue( bool forward = true ) {
			transform.localRotation = forward ? startRotation : endRotation;
		}
		public override void MoveToStartValue( float duration ) {
			transform.DOLocalRotateQuaternion(startRotation, duration).SetEase(ease);
		}

		#endregion
	}

	public class DOMove : DOTweenAnimation {

		#region Variables

		public Vector3 startPosition = new Vector3();
		public Vector3 endPosition = new Vector3();

		#endregion
		
		#region DOTweenAnimation Methods
		
		public override Tweener DOTween( bool forward = true ) {
			return transform.DOMove(forward ? endPosition : startPosition, duration);
		}
		public override void SetToStartValue( bool forward = true ) {
			transform.position = forward ? startPosition : endPosition;
		}
		public override void MoveToStartValue( float duration ) {
			transform.DOMove(startPosition, duration).SetEase(ease);
		}
		#endregion
	}

	public class DORotate : DOTweenAnimation {

		#region Variables

		public Vector3 startRotation = new Vector3();
		public Vector3 endRotation = new Vector3();
		public RotateMode rotateMode = RotateMode.Fast;

		#endregion
		
		#region DOTweenAnimation Methods
		
		public override Tweener DOTween( bool forward = true ) {
			return transform.DORotate(forward ? endRotation : startRotation, duration, rotateMode);
		}
		public override void SetToStartValue( bool forward = true ) {
			// Converts the stored Euler angles into the local rotation that a tween in the chosen
			// direction starts from.
			transform.localRotation = Quaternion.Euler(forward ? startRotation : endRotation);
		}
		public override void MoveToStartValue( float duration ) {
			transform.DORotate(startRotation, duration).SetEase(ease);
		}
		#endregion
	}

	public class DORotateQuaternion : DOTweenAnimation {

		#region Variables

		public Quaternion startRotation = new Quaternion();
		public Quaternion endRotation = new Quaternion();

		#endregion
		
		#region DOTweenAnimation Methods
		
		public override Tweener DOTween( bool forward = true ) {
			return transform.DOLocalRotate(forward ? endRotation.eulerAngles : startRotation.eulerAngles, duration, RotateMode.FastBeyond360);
		}
		public override void SetToStartValue( bool forward = true ) {
			transform.localRotation = forward ? startRotation : endRotation;
		}
		public override void MoveToStartValue( float duration ) {
			transform.DOLocalRotateQuaternion(startRotation, duration).SetEase(ease);
		}
		#endregion
	}

	public class DOScale : DOTweenAnimation {

		#region Variables

		public Vector3 startScale = new Vector3();
		public Vector3 endScale = new Vector3();

		#endregion
		
		#region DOTweenAnimation Methods
		
		public override Tweener DOTween( bool forward = true ) {
			return transform.DOScale(forward ? endScale : startScale, duration);
		}
		public override void SetToStartValue( bool forward = true ) {
			transform.localScale = forward ? startScale : endScale;
		}
		public override void MoveToStartValue( float duration ) {
			transform.DOScale(startScale, duration).SetEase(ease);
		}

		#endregion
	}

	[System.Serializable]
	public class SequencePart {
		#region Variables
		public AddMethod addMethod;
		public float insertAtPosition;
		public DOTweenAnimation animation;
		public float intervalDuration;
		public UnityEngine.Events.UnityEvent callback;
		/// <summary>
		/// Each read calls animation.Play, which kills and recreates that animation's tweener, so
		/// reading it twice restarts the animation. A missing animation logs an error and yields
		/// null.
		/// </summary>
		public Tweener Tweener { get {
				if ( !MustHaveAnimation() ) return null;
				return animation.Play();
			} }
		#endregion

		#region Internal Methods
		bool MustHaveAnimation() {
			if ( animation == null ) {
				Debug.LogError("DOTween animation needed");
				return false;
			}

			return true;
		}
		#endregion
	}

	public class DOSequence : MonoBehaviour {
		#region Variables
		public SequencePart[] sequenceParts;

		[Range(0f, 1f)] public float preview;

		private Sequence sequence;
		[HideInInspector] public bool previewing;
		private float startTime;
		private float previousPreview;
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Rebuilds the sequence on every call and kills the previous one. Default parts are
		/// inserted at their absolute time; Interval parts append a gap and then the tween;
		/// Callback parts append the event. For example, Default parts at 0 and 0.5 overlap if the
		/// first lasts longer than 0.5 seconds.
		/// </summary>
		public Sequence Play()
		{
			if ( sequence != null )
				sequence.Kill();

			sequence = DOTween.Sequence();
			foreach (var part in sequenceParts)
			{
				switch (part.addMethod)
				{
					case AddMethod.Default:
						sequence.Insert(part.insertAtPosition, part.Tweener);
						break;
					case AddMethod.Interval:
						sequence.AppendInterval(part.intervalDuration);
						sequence.Append(part.Tweener);
						break;
					case AddMethod.Callback:
						// The null-conditional invoke lets a part with no UnityEvent assigned pass
						// without error.
						sequence.AppendCallback(() => part.callback?.Invoke());
						break;
				}
			}
			return sequence;
		}
		/// <summary>
		/// Skips parts without an animation. forward true snaps each animation to its start value,
		/// false to its end value.
		/// </summary>
		void SetValues( bool forward = true ) {
			foreach (var part in sequenceParts) {
				if ( part.animation != null )
					part.animation.SetToStartValue(forward);
			}
		}

		public void SetToStartValue() {
			SetValues();
		}

		public void SetToEndValue() {
			SetValues(false);
		}

		#endregion

		#region Editor

		/// <summary>
		/// In the editor, a null or empty array is replaced with two Default parts inserted at time
		/// zero, giving the inspector two entries to start from.
		/// </summary>
		void OnValidate() {
			int count = sequenceParts?.Length ?? 0;
			if ( count < 1 ) {
				sequenceParts = new[] {
					new SequencePart {addMethod = AddMethod.Default, insertAtPosition = 0},
					new SequencePart {addMethod = AddMethod.Default, insertAtPosition = 0}
				};
			}
		}

		#endregion
	}

	public abstract class DOTweenAnimation : MonoBehaviour{
		#region Variables
		
		public bool playOnAwake;
		public bool playRandomDelay;
		public float randomMinValue;
		public float randomMaxValue;
		public float duration = 0.2f;
		public Ease ease = Ease.OutQuad;
		public AnimationCurve curve;

		public int loops = 0;
		public LoopType loopType=LoopType.Restart;

		
		
		[Range(0f, 1f)]
		public float preview;
		public Tweener tweener;

		[HideInInspector] public bool previewing;
		private float startTime;
		#endregion

		#region DOTweenAnimations Methods

		public abstract Tweener DOTween( bool forward=true );
		public abstract void SetToStartValue( bool forward=true );
		public abstract void MoveToStartValue( float duration );

		/// <summary>
		/// With playOnAwake set, plays forward as soon as the component wakes, using the inspector
		/// values as they stand at that moment.
		/// </summary>
		void Awake() {
			if ( playOnAwake )
				Play();
		}

		/// <summary>
		/// Kills the tweener so it stops animating this object once it is destroyed.
		/// </summary>
		void OnDestroy() {
			if ( tweener != null )
				tweener.Kill();

			StopAllCoroutines();
		}
		/// <summary>
		/// Kills any existing tweener first, so each component runs at most one tween at a time.
		/// forward true targets the end value, false the start value.
		/// </summary>
		public Tweener Play( bool forward=true ) {
			if ( tweener != null ) {
				tweener.Kill();
			}

			SetupTweener(forward);
			return tweener;
		}

		public Tweener PlayForward() {
			return Play();
		}

		public Tweener PlayBackwards() {
			return Play(false);
		}

		void SetupTweener( bool forward=true ) {
			tweener = DOTween(forward);
			// Autokill is off, so the tweener survives completion and stays reachable through the
			// public field until Play or OnDestroy kills it.
			tweener.SetAutoKill(false);
			tweener.SetEase(ease);
			// A non-empty curve replaces the ease that was set just above.
			if (curve != null && curve.length > 0)
				tweener.SetEase(curve);

			tweener.SetLoops(loops);
			tweener.SetLoops(loops, loopType);
			// The delay is drawn again on every Play, between randomMinValue and randomMaxValue.
			if (playRandomDelay)
				tweener.SetDelay(UnityEngine.Random.Range(randomMinValue, randomMaxValue));
		}

#endregion
	}
}
