/*
 * Simulates a hanging rope as a chain of spline control points pinned between a start and a target
 * transform. Start adds control points until there is one more than the segment count, lays them
 * on a straight line and can coil them. Each FixedUpdate then pins both ends, relaxes the inner
 * points toward a sagging rest and pushes them out of every registered RopeCollider. It also
 * checks the straight start-to-target distance against the maximum length and turns the points so
 * the extruded mesh follows them. Lay, Coil and Relax are static so RopeShape can run the same
 * steps.
 */
using System;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Generator.Modules;
using UnityEngine;

public class Rope : MonoBehaviour
{
	[SerializeField]
	private Transform target;

	[SerializeField]
	private Transform start;

	[SerializeField]
	private CurvySpline spline;

	[SerializeField]
	private BuildShapeExtrusion mesh;

	[SerializeField]
	private float tensionParameter;

	[SerializeField]
	private float maxLenght;

	[SerializeField]
	private int segmentCount;

	[SerializeField]
	private float gravityFactor;

	[SerializeField]
	private bool wrapOnStart;

	[SerializeField]
	private int wrapTurnCount;

	/// <summary>
	/// Rest length of one segment, maxLenght divided by segmentCount, kept current by OnEnable and
	/// both setters; for example, 10 over 5 segments gives 2.
	/// </summary>
	private float _lengthBetweenSegments;

	private float _currentLength;

	/// <summary>
	/// Result of the previous FixedUpdate, so the two events fire only when the state changes and
	/// not on every step spent at or beyond the limit.
	/// </summary>
	private bool _isMaxLength;

	public event Action OnReachMaxlenght;
	public event Action OnExitMaxlenght;

	public Transform Target
	{
		get
		{
			return target;
		}
		set
		{
			target = value;
		}
	}

	public float CurrentLength
	{
		get
		{
			return _currentLength;
		}
	}

	private void Start()
	{
		// A spline of N segments needs N + 1 control points; extra points that already exist are
		// kept, not removed.
		while (spline.ControlPoints.Count < segmentCount + 1)
		{
			spline.Add();
		}

		Lay(AllPoints, start.position, target.position);
		if (wrapOnStart)
		{
			Wrap();
		}
	}

	private void OnEnable()
	{
		_lengthBetweenSegments = maxLenght / segmentCount;
	}

	private void FixedUpdate()
	{
		UpdateStartEnd();
		// Ends are pinned first so the relaxation pulls the inner points toward this step's start
		// and target.
		Relax(AllPoints, _lengthBetweenSegments, gravityFactor, tensionParameter, CheckCollision);

		// Straight distance between the two ends, not the length measured along the sagging
		// points.
		_currentLength = Vector3.Distance(start.position, target.position);
		bool isMaxLength = _currentLength >= maxLenght;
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
		FirstPoint.transform.position = start.position;
		LastPoint.transform.position = target.position;
	}

	private void CheckCollision(CurvySplineSegment segment)
	{
		// Colliders are tested in list order, and each one sees the position the previous one may
		// have moved.
		foreach (RopeCollider ropeCollider in RopeCollider.List)
		{
			if (ropeCollider.IsPointInCollider(segment.transform.position, out Vector3 position))
			{
				segment.transform.position = position;
			}
		}
	}

	/// <summary>
	/// Turns each point along the rope, so the extruded mesh follows it.
	/// </summary>
	private void UpdateDisplay()
	{
		CurvySplineSegment[] points = AllPoints;
		for (int i = 0; i < points.Length; i++)
		{
			// Direction from the previous neighbour to the next, clamped at the ends: the first
			// point looks toward the second, and the last looks away from the one before it.
			Vector3 forward = points[Mathf.Min(i + 1, points.Length - 1)].transform.position - points[Mathf.Max(i - 1, 0)].transform.position;
			// Neighbours at the same spot give no direction, so that point keeps its old rotation.
			if (forward != Vector3.zero)
			{
				points[i].transform.rotation = Quaternion.LookRotation(forward);
			}
		}
	}

	private void Wrap()
	{
		Coil(AllPoints, start.position, maxLenght, wrapTurnCount);
	}

	/// <summary>
	/// Places the points evenly on the line from one end to the other (shared with RopeShape).
	/// </summary>
	internal static void Lay(CurvySplineSegment[] points, Vector3 from, Vector3 to)
	{
		for (int i = 0; i < points.Length; i++)
		{
			// With 5 points the factors are 0, 0.25, 0.5, 0.75 and 1, so the ends land exactly on
			// from and to.
			points[i].transform.position = Vector3.Lerp(from, to, (float)i / (points.Length - 1));
		}
	}

	/// <summary>
	/// Coils the inner points around the center in the given turns, one rope length long.
	/// </summary>
	internal static void Coil(CurvySplineSegment[] points, Vector3 center, float length, int turns)
	{
		// Turns times circumference equals the length: 10 units over 2 turns gives a radius of
		// 10/(4π), about 0.8, and zero turns counts as one for the radius.
		float radius = length / (2f * Mathf.PI * Mathf.Max(1, turns));
		// Both ends are skipped and stay where Lay or UpdateStartEnd put them.
		for (int i = 1; i < points.Length - 1; i++)
		{
			// Angles rise evenly in the horizontal plane around center, so the last inner point
			// falls just short of the full number of turns.
			float angle = 2f * Mathf.PI * turns * i / (points.Length - 1);
			points[i].transform.position = center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * radius;
		}
	}

	/// <summary>
	/// Each inner point moves by the tension toward its rest: below the middle of its neighbours by
	/// the slack its two segments leave, times the gravity factor. Then it is pushed out of the colliders.
	/// </summary>
	internal static void Relax(CurvySplineSegment[] points, float lengthBetweenSegments, float gravityFactor, float tension, Action<CurvySplineSegment> checkCollision)
	{
		for (int i = 1; i < points.Length - 1; i++)
		{
			Vector3 previous = points[i - 1].transform.position;
			Vector3 next = points[i + 1].transform.position;
			float half = Vector3.Distance(previous, next) * 0.5f;
			// If the neighbours are 1.2 apart and the rest length is 1, half is 0.6 and the sag is
			// gravityFactor times 0.8; once they are two rest lengths or more apart the slack is
			// zero.
			float sag = gravityFactor * Mathf.Sqrt(Mathf.Max(0f, lengthBetweenSegments * lengthBetweenSegments - half * half));
			// Tension is the lerp factor, where 0 leaves the point and 1 snaps it to its rest;
			// points are updated in order, so point i already sees the moved point i − 1.
			points[i].transform.position = Vector3.Lerp(points[i].transform.position, (previous + next) * 0.5f + Vector3.down * sag, tension);
			checkCollision(points[i]);
		}
	}

	private CurvySplineSegment FirstPoint
	{
		get
		{
			return spline.ControlPoints[0];
		}
	}

	private CurvySplineSegment BeforeLastPoint
	{
		get
		{
			// Counted from the end, so the spline needs at least two control points.
			return spline.ControlPoints[^2];
		}
	}

	private CurvySplineSegment LastPoint
	{
		get
		{
			return spline.ControlPoints[^1];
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
			return spline.ControlPoints.ToArray();
		}
	}

	public float MaxLength
	{
		get
		{
			return maxLenght;
		}
		set
		{
			maxLenght = value;
			// Only the rest length changes here; control points are added only in Start.
			_lengthBetweenSegments = maxLenght / segmentCount;
		}
	}

	public int SegmentCount
	{
		get
		{
			return segmentCount;
		}
		set
		{
			segmentCount = value;
			_lengthBetweenSegments = maxLenght / segmentCount;
		}
	}

	public float Thickness
	{
		get
		{
			return mesh.ScaleX;
		}
		set
		{
			// Both cross-section scales are set to the same value, while the getter returns ScaleX
			// alone.
			mesh.ScaleX = value;
			mesh.ScaleY = value;
		}
	}
}
