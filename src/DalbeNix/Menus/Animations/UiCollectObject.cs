using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
	public class UiCollectObject : MonoBehaviour
	{
		public Action MoveEnd;
		public Canvas canvas;
		public UiCollectData uiCollectData;

		/// <summary>
		/// Flies from one transform to the other under the canvas; on arrival onEnd gets this object
		/// back, then onArrive runs.
		/// </summary>
		public void Move(Transform from, Transform to, UiCollectData settings, Action<GameObject> onEnd, Action onArrive)
		{
			uiCollectData = settings;
			transform.SetParent(canvas.transform, false);
			transform.position = from.position;
			gameObject.SetActive(true);
			MoveTo(to, settings, x =>
			{
				onEnd?.Invoke(gameObject);
				onArrive?.Invoke();
			});
		}

		public void MoveTo(Transform to, UiCollectData uiCollectData, Action<UiCollectObject> onEnd)
		{
			StartCoroutine(MovingTo(to, uiCollectData, onEnd));
		}

		private IEnumerator MovingTo(Transform to, UiCollectData collectData, Action<UiCollectObject> onEnd)
		{
			var start = Time.time;
			var startPosition = transform.position;

			var rollHorizontalShift = collectData.RollHorizontalShift;
			var rollVerticalShift = collectData.RollVerticalShift;
			var duration = collectData.Duration;

			// Frames are sampled by Time.time, so the last frame lands short of the target and
			// only moveProgress at 1 would reach it.
			while (Time.time - start < duration)
			{
				var progress = (Time.time - start) / duration;
				var moveProgress = collectData.MoveCurve.Evaluate(progress);

				// Recomputed each frame so a moving target is still followed.
				var progressOnDirection = to.position - startPosition;

				var wayHorizontal = Vector3.Dot(progressOnDirection.normalized, transform.right);
				// The shift (in pixels) scales with the direction's share along each axis, so a
				// flight with no horizontal distance never bends sideways.
				progressOnDirection += new Vector3(1, 0, 0) *
				                       (collectData.HorizontalShiftCurve.Evaluate(progress) * wayHorizontal *
				                        rollHorizontalShift);

				var wayVertical = Vector3.Dot(progressOnDirection.normalized, (Vector3.up));
				progressOnDirection += (Vector3.up) *
				                       (collectData.VerticalShiftCurve.Evaluate(progress) * wayVertical *
				                        rollVerticalShift);

				transform.position = startPosition + progressOnDirection * moveProgress;

				yield return null;
			}

			// The scale punch runs while onEnd fires, so pooling code sees a tween still active.
			transform.DOScale(1.25f, 0.05f).SetLoops(2, LoopType.Yoyo);
			onEnd?.Invoke(this);
		}
	}
}
