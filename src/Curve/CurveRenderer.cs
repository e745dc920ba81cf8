using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Curve
{
	/*
	 * A simple curve renderer that contains a list of SimpleCurve
	 * It allows you to add curve parts
	 */
	public class CurveRenderer : MonoBehaviour
	{
		[SerializeField]
		private CurvePointType _defaultPointType;

		[SerializeField]
		private GameObject _simpleCurvePrefab;

		[SerializeField]
		private SimpleCurve _rootCurve;

		[SerializeField]
		private GameObject _handlePrefab;

		private List<SimpleCurve> _simpleCurves;

		private const string NEW_CURVE_NAME = "Curve Part ({0})";
		private const string NEW_POINT_NAME = "Point ({0})";
		private const string NEW_HANDLEA_NAME = "HandleA ({0})";
		private const string END_NAME = "End";

		private Dictionary<int, GameObject> _movedHandles = new Dictionary<int, GameObject>();

		private void Awake()
		{
			_simpleCurves = new List<SimpleCurve> { _rootCurve };
		}

		/// <summary>
		/// Needs _simpleCurves already filled with at least one curve, since the new part starts at
		/// the last point of the last curve.
		/// </summary>
		public void AddCurve()
		{
			// Instantiate all required components
			int curveIndex = _simpleCurves.Count + 1;

			GameObject simpleCurveObject = Instantiate(_simpleCurvePrefab, transform);
			GameObject point = Instantiate(_rootCurve.Points.First().Instance.gameObject, simpleCurveObject.transform);
			// The `?.` only guards a missing handle on the root point; passing null to Instantiate
			// still fails, so the root's first point needs a HandleA.
			GameObject handleA = Instantiate(_rootCurve.Points.First().HandleA.Instance?.gameObject, point.transform);

			// Update gameObject name
			simpleCurveObject.name = string.Format(NEW_CURVE_NAME, curveIndex);
			point.name = string.Format(NEW_POINT_NAME, curveIndex);

			if (handleA != null)
				handleA.name = string.Format(NEW_HANDLEA_NAME, curveIndex);

			// Simplify use of components
			SimpleCurve simpleCurve = simpleCurveObject.GetComponent<SimpleCurve>();

			// Remove cache components from the new point
			CurvePoint curvePoint = point.GetComponent<CurvePoint>();

			// The copied point still references the root point's handles, so both links are
			// cleared before the new HandleA is set.
			curvePoint.HandleA = null;
			curvePoint.HandleB = null;
			curvePoint.Point = _defaultPointType;

			// Instantiate the handles and place them correctly
			curvePoint.HandleA = handleA.GetComponent<CurveHandle>();

			// Each new point sits 3 units further along local x, so the third part's point lands
			// at x = 9.
			curvePoint.transform.localPosition = new Vector3(curveIndex * 3, 0, 0);

			// Set current curve points
			simpleCurve.Points = new List<CurvePoint>
			{
				_simpleCurves.Last().Points.Last(),
				curvePoint
			};

			// Add the curve to the ordered list
			_simpleCurves.Add(simpleCurveObject.GetComponent<SimpleCurve>());
		}

		private void ReconnectCurve(int index)
		{
			var previousPoint = _simpleCurves[index - 1].Points.Last();
			var currentPoint = _simpleCurves[index].Points.First();

			CurvePoint point = currentPoint.GetComponent<CurvePoint>();

			if (point != null)
			{
				// SetEdge resets the handle set to two nulls, so links made earlier through
				// GetLink are dropped.
				point.SetEdge();
				point.HandleA = previousPoint.HandleA.ChainedHandle;
				point.HandleB = currentPoint.HandleA;
			}

			SimpleCurve simpleCurve = _simpleCurves[index];

			// A list whose count equals its capacity is left as it is; otherwise it is rebuilt as
			// the previous curve's last point plus this curve's first point.
			if(simpleCurve.Points.Count == simpleCurve.Points.Capacity)
				return;

			simpleCurve.Points.Clear();
			simpleCurve.Points.Add(previousPoint);
			simpleCurve.Points.Add(currentPoint);
		}
		// Debug the curve
		private void OnDrawGizmos()
		{
		}

		private void Update()
		{
		}

		/*
		 * Call this method after a curve part or a point has been destroyed
		 */
		private void Refresh()
		{
		}

		/*
		 * Edit mode only. Check whether a curve part has been destroyed
		 */
		private bool CheckDestroyedParts()
		{
			return false;
		}
	}
}
