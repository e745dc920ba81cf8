using System;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Generator.Modules;
using UnityEngine;

/// <summary>
/// MonoBehaviour whose settings come from the serialized fields below, edited in the Unity
/// inspector.
/// </summary>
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

	/// <summary>
	/// Serialized under this spelling; renaming it drops values already saved in scenes and prefabs
	/// unless FormerlySerializedAs is added.
	/// </summary>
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

	private float _lengthBetweenSegments;

	private float _currentLength;

	private bool _isMaxLength;

	/// <summary>
	/// Subscribers must unsubscribe before being destroyed, since the event keeps a reference to
	/// each handler.
	/// </summary>
	public event Action OnReachMaxlenght;
	public event Action OnExitMaxlenght;

	public Transform Target
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public float CurrentLength
	{
		get
		{
			float result = default(float);
			return result;
		}
	}

	private void Start()
	{
	}

	private void OnEnable()
	{
	}

	/// <summary>
	/// Runs on the fixed physics step, not once per rendered frame.
	/// </summary>
	private void FixedUpdate()
	{
	}

	private void UpdateStartEnd()
	{
	}

	private void CheckCollision(CurvySplineSegment segment)
	{
	}

	private void UpdateDisplay()
	{
	}

	private void Wrap()
	{
	}

	private CurvySplineSegment FirstPoint
	{
		get
		{
			return null;
		}
	}

	private CurvySplineSegment BeforeLastPoint
	{
		get
		{
			return null;
		}
	}

	private CurvySplineSegment LastPoint
	{
		get
		{
			return null;
		}
	}

	public Vector3 BeforeLastPointPosition
	{
		get
		{
			return default(Vector3);
		}
	}

	public CurvySplineSegment[] AllPoints
	{
		get
		{
			return null;
		}
	}

	public float MaxLength
	{
		get
		{
			float result = default(float);
			return result;
		}
		set
		{
		}
	}

	public int SegmentCount
	{
		get
		{
			int result = default(int);
			return result;
		}
		set
		{
		}
	}

	public float Thickness
	{
		get
		{
			float result = default(float);
			return result;
		}
		set
		{
		}
	}
}
