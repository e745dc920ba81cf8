/*
 * Runs the same rope simulation as Rope through its static Lay, Coil and Relax, but shows the
 * result by moving one polyline curve point onto each control point. OnEnable sizes the spline,
 * lays it out and can coil it. FixedUpdate pins the ends, relaxes the inner points against the
 * registered colliders, fires the max-length events when the state changes and copies the
 * positions onto the curve.
 */
using System;
using System.Linq;
using FluffyUnderware.Curvy;
using UnityEngine;

public class RopeShape : MonoBehaviour
{
	[SerializeField]
	private Curve.PolylineCurve _polylineCurve;

	[SerializeField]
	private Transform _target;

	[SerializeField]
	private Transform _start;

	[SerializeField]
	private CurvySpline _spline;

	[SerializeField]
	private float _tensionParameter;

	[SerializeField]
	private float _maxLenght;

	[SerializeField]
	private int _segmentCount;

	[SerializeField]
	private float _gravityFactor;

	[SerializeField]
	private bool _wrapOnStart;

	[SerializeField]
	private int wrapTurnCount;

	private float _lengthBetweenSegments;

	private float _currentLength;

	private bool _isMaxLength;

	/// <summary>
	/// Curve points created on the first UpdateDisplay, one for each control point present at that
	/// time, and reused on later steps.
	/// </summary>
	private Curve.CurvePoint[] _shapePoints;

	public event Action OnReachMaxlenght;
	public event Action OnExitMaxlenght;

	public Transform Target
	{
		get
		{
			return _target;
		}
		set
		{
			_target = value;
		}
	}

	public float CurrentLength
	{
		get
		{
			return _currentLength;
		}
	}

	/// <summary>
	/// Read only: the value comes from the polyline curve and is not set here.
	/// </summary>
	public float Thickness
	{
		get
		{
			return _polylineCurve.Thickness;
		}
	}

	private void OnEnable()
	{
		_lengthBetweenSegments = _maxLenght / _segmentCount;
		// A spline that already holds segmentCount + 1 points or more, as after a previous enable,
		// is left in place with no new layout and no coil.
		if (_spline.ControlPoints.Count > _segmentCount)
		{
			return;
		}

		while (_spline.ControlPoints.Count < _segmentCount + 1)
		{
			_spline.Add();
		}

		Rope.Lay(AllPoints, _start.position, _target.position);
		if (_wrapOnStart)
		{
			Wrap();
		}
	}

	private void FixedUpdate()
	{
		UpdateStartEnd();
		Rope.Relax(AllPoints, _lengthBetweenSegments, _gravityFactor, _tensionParameter, CheckCollision);

		_currentLength = Vector3.Distance(_start.position, _target.position);
		// Same transition logic as Rope: the events fire only when the straight start-to-target
		// distance crosses _maxLenght.
		bool isMaxLength = _currentLength >= _maxLenght;
		if (isMaxLength && !_isMaxLength)
		{
			OnReachMaxlenght?.Invoke();
		}
		if (!isMaxLength && _isMaxLength)
		{
			OnExitMaxlenght?.Invoke();
		}
		_isMaxLength = isMaxLength;

		UpdateDisplay();
	}

	private void UpdateStartEnd()
	{
		FirstPoint.transform.position = _start.position;
		LastPoint.transform.position = _target.position;
	}

	private void CheckCollision(CurvySplineSegment segment)
	{
		foreach (RopeCollider ropeCollider in RopeCollider.List)
		{
			if (ropeCollider.IsPointInCollider(segment.transform.position, out Vector3 position))
			{
				segment.transform.position = position;
			}
		}
	}

	/// <summary>
	/// The polyline curve draws the rope: one curve point on each control point.
	/// </summary>
	private void UpdateDisplay()
	{
		CurvySplineSegment[] points = AllPoints;
		_shapePoints ??= points.Select(point => _polylineCurve.AddPoint()).ToArray();
		for (int i = 0; i < points.Length; i++)
		{
			// Curve point i follows control point i, matched by index.
			_shapePoints[i].transform.position = points[i].transform.position;
		}
	}

	private void Wrap()
	{
		Rope.Coil(AllPoints, _start.position, _maxLenght, wrapTurnCount);
	}

	private CurvySplineSegment FirstPoint
	{
		get
		{
			return _spline.ControlPoints[0];
		}
	}

	private CurvySplineSegment BeforeLastPoint
	{
		get
		{
			return _spline.ControlPoints[^2];
		}
	}

	private CurvySplineSegment LastPoint
	{
		get
		{
			return _spline.ControlPoints[^1];
		}
	}

	public Vector3 BeforeLastPointPosition
	{
		get
		{
			return BeforeLastPoint.transform.position;
		}
	}

	public CurvySplineSegment[] AllPoints
	{
		get
		{
			return _spline.ControlPoints.ToArray();
		}
	}

	public float MaxLength
	{
		get
		{
			return _maxLenght;
		}
		set
		{
			_maxLenght = value;
			_lengthBetweenSegments = _maxLenght / _segmentCount;
		}
	}

	public int SegmentCount
	{
		get
		{
			return _segmentCount;
		}
		set
		{
			_segmentCount = value;
			// Only the rest length changes here; the spline gains points only in OnEnable.
			_lengthBetweenSegments = _maxLenght / _segmentCount;
		}
	}
}
