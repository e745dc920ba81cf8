/*
 * ScriptableObject asset that holds the settings for a UI collect effect: spawn and prewarm
 * values, the mapping from a currency amount to a count of flying objects, and the flight's
 * duration, easing curves and random horizontal and vertical shifts. Callers read all values
 * through its properties, and each read of a Roll property draws a fresh random value.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
	[CreateAssetMenu(menuName = "DalbeNix/Scriptables/UI/UiCollectData", fileName = "UiCollectData",
		order = 0)]
	public class UiCollectData : ScriptableObject
	{
		[SerializeField, Header("None-Gameplay Animation Settings")]
		private float _initialDelay = 0.0f;

		[SerializeField] private GameObject _prefab;

		[SerializeField] private int _prewarmObjectsCount = 0;

		[SerializeField] private float _spawnDuration = 0f;

		[SerializeField, Header("Collect Settings")]
		private Vector2 _currencyAmount = new Vector2(10.0f, 100.0f);

		[SerializeField] private Vector2Int _collectObjectsAmount = new Vector2Int(10, 20);

		/// <summary>
		/// Currency units each flying object stands for.
		/// </summary>
		[SerializeField, Min(1)] private int _collectStep = 1;

		[SerializeField, Header("Fly Animation Settings")]
		private float _duration = 0.75f;

		[SerializeField] private AnimationCurve _moveCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

		[SerializeField, Header("-- Shifts Parameters --")]
		private Vector2 _horizontalShiftBounds = new Vector2(-150f, 150f);

		[SerializeField] private AnimationCurve _horizontalShiftCurve =
			AnimationCurve.EaseInOut(0, 0, 1, 1);

		[SerializeField] private Vector2 _verticalShiftBounds = new Vector2(-250f, -50f);

		[SerializeField] private AnimationCurve _verticalShiftCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

		public float InitialDelay => _initialDelay;

		public GameObject Prefab => _prefab;

		public int PrewarmObjectsCount => _prewarmObjectsCount;

		public float SpawnDuration => _spawnDuration;

		public int collectStep => _collectStep;

		public int GetObjectsCount(float currency)
		{
			// Linear position of the currency within the configured range, not clamped. With the
			// defaults, 55 gives (55 - 10) / 90 = 0.5.
			var distance = (currency - _currencyAmount.x) / (_currencyAmount.y - _currencyAmount.x);

			// Interpolates the object count and truncates toward zero. With 0.5 this gives 10 +
			// 0.5 * 10 = 15. Because nothing is clamped, 200 gives about 2.11 and so 31 objects.
			return (int) (_collectObjectsAmount.x +
			              distance * ((float) _collectObjectsAmount.y - _collectObjectsAmount.x));
		}

		public float Duration => _duration;

		public AnimationCurve MoveCurve => _moveCurve;

		/// <summary>
		/// Float Random.Range is inclusive at both ends, so reading this twice usually gives two
		/// different shifts.
		/// </summary>
		public float RollHorizontalShift => UnityEngine.Random.Range(_horizontalShiftBounds.x, _horizontalShiftBounds.y);

		public AnimationCurve HorizontalShiftCurve => _horizontalShiftCurve;

		public float RollVerticalShift => UnityEngine.Random.Range(_verticalShiftBounds.x, _verticalShiftBounds.y);

		public AnimationCurve VerticalShiftCurve => _verticalShiftCurve;
	}
}
