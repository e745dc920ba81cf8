/*
 * Plays a collect effect on a canvas. Pooled UI objects are spawned one per frame at a source
 * RectTransform and each is sent toward a target. When an object arrives it is deactivated and
 * returned to the pool. onEnd fires once the moving list is empty. The pool is created lazily and
 * cleared when the component is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalbeNix;
using DalbeNix.Menus.Utils;

namespace DalbeNix.Menus.Animations
{
	[RequireComponent(typeof(Canvas))]
	public class UiCollect : MonoBehaviour
	{
		#region Privates
		private Canvas m_canvas;
		private UiPool m_uiPool;
		/// <summary>
		/// This list is shared by every running Play coroutine, so one play's onEnd also waits for
		/// objects started by other plays.
		/// </summary>
		private List<GameObject> _movingObjects = new List<GameObject>();
		private RenderMode _renderMode;
		#endregion

		#region Getters
		private Canvas canvas
		{
			get
			{
				if (!m_canvas)
					m_canvas = GetComponent<Canvas>();
				return m_canvas;
			}
		}

		private UiPool uiPool
		{
			get
			{
				if (m_uiPool == null)
					m_uiPool = new UiPool();
				return m_uiPool;
			}
		}
		#endregion

		/// <summary>
		/// Materials are marked dirty only when the mode actually changes, and only on objects
		/// still in flight.
		/// </summary>
		public void SetRenderMode(RenderMode renderMode)
		{
			var previousRenderMode = _renderMode;
			_renderMode = renderMode;

			if (previousRenderMode != _renderMode)
			{
				foreach (var go in _movingObjects)
					go.GetComponent<Image>().SetMaterialDirty();
			}
	    }

		private void Start()
		{
			// Start seeds _renderMode from the canvas, so the first SetRenderMode call compares
			// against the canvas's own mode.
			_renderMode = canvas.renderMode;
		}

		private void OnDisable()
		{
			// The null-conditional call avoids creating a pool just to clear it if none was used.
			m_uiPool?.Clear();
		}

		public bool CollectWasPrewarmed(UiCollectData collectData)
		{
			return uiPool.CollectWasPrewarmed(collectData, out _);
		}

		public void PrewarmCollect(UiCollectData collectData)
		{
			uiPool.PrewarmCollect(collectData);
		}

	    public void Play(UiCollectData collectData, float currency, RectTransform fromUi, RectTransform toUi, System.Action onEnd = null, System.Action onEachObjectMoveEnd = null)
	    {
	        // Mathf.RoundToInt rounds halves to even, so 12.5 gives 12 and 13.5 gives 14.
	        Play(collectData, Mathf.RoundToInt(currency), fromUi, toUi, onEnd, onEachObjectMoveEnd);
	    }

		public void Play(UiCollectData collectData, int amount, RectTransform fromUi, RectTransform toUi, System.Action onEnd = null, System.Action onEachObjectMoveEnd = null)
		{
			// The coroutine runs on this component, so it stops if the object is disabled or
			// destroyed.
			StartCoroutine(PlayingCollect(collectData, amount, fromUi, toUi, onEnd, onEachObjectMoveEnd));
		}

		
		private IEnumerator PlayingCollect(UiCollectData collectData, int amount, RectTransform fromUi, RectTransform toUi, System.Action onEnd, System.Action onEachObjectMoveEnd)
		{
			var count = 0;

			// Instantiate objects gradually, one per frame
			while (count < amount)
			{
				// Each object stands for collectStep units. For amount 10 and step 3, count goes
				// 3, 6, 9, 12, so four objects spawn. collectStep must be positive for this loop
				// to end. If amount is 0 or less, no objects spawn.
				count += collectData.collectStep;

				CreateObject(fromUi, toUi, collectData, onEachObjectMoveEnd);

				yield return null;
			}

			// Wait for all object moving is end before start coroutine for on end decision
			while (_movingObjects.Count > 0)
				yield return null;

			// If nothing is moving, onEnd runs during the Play call itself, since a coroutine runs
			// until its first yield.
			onEnd?.Invoke();
		}

		private void CreateObject(Transform at, Transform moveTo, UiCollectData collectData, System.Action onEachObjectMoveEnd)
		{
			// Make sure the pool has been initialized
			var idleObjects = uiPool.GetPool(collectData).GetIdleObjects();

			// Use a random object
			int index = Random.Range(0, idleObjects.Count);
			// Random.Range with ints excludes the upper bound, and an empty idle list would make
			// this index lookup throw.
			var go = idleObjects[index];
			idleObjects.RemoveAt(index);

			// Initialize the object
			var collectObject = go.GetComponent<UiCollectObject>();
			// The canvas is assigned on each reuse because pooled objects may have been used
			// elsewhere.
			collectObject.canvas = canvas;

			// Store the object (removed when it's been used)
			_movingObjects.Add(go);

			// Start the animation
			collectObject.Move(at, moveTo, collectData, x =>
			{
				// Remove the reference to the object
				_movingObjects.Remove(x);

				// Dropping the object from _movingObjects first lets the wait loop in
				// PlayingCollect finish once the last one lands.
				RemoveObject(x.GetComponent<UiCollectObject>());
			}, onEachObjectMoveEnd);
		}

		private void RemoveObject(UiCollectObject collectObject)
		{
			if (collectObject == null)
				return;

			collectObject.gameObject.SetActive(false);
			// The object is deactivated and handed back to the pool chosen by its own collect
			// data.
			uiPool.GetPool(collectObject.uiCollectData).ReplaceAtEnd(collectObject.gameObject);
		}
	}
}
