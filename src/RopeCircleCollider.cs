using UnityEngine;

public class RopeCircleCollider : RopeCollider
{
	private const float MIN_RADIUS = 1f;

	[SerializeField]
	private float _radius;

	private float _sqrRadius;

	/// <summary>
	/// normalizedPosition is an out value, so it must be assigned even when the point lies outside.
	/// </summary>
	public override bool IsPointInCollider(Vector3 position, out Vector3 normalizedPosition)
	{
		// A vertical cylinder: a point inside is pushed out to the circle at its own height.
		Vector3 offset = position - transform.position;
		offset.y = 0f;
		normalizedPosition = position;
		if (offset.sqrMagnitude >= _sqrRadius)
		{
			return false;
		}

		normalizedPosition += offset.normalized * _radius - offset;
		return true;
	}

	/// <summary>
	/// Overrides the base OnEnable; Unity calls only this override, so base registration runs only
	/// if it is called from here.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		Radius = _radius;
	}

	public float Radius
	{
		get
		{
			return _radius;
		}
		set
		{
			_radius = Mathf.Max(value, MIN_RADIUS);
			_sqrRadius = _radius * _radius;
		}
	}
}
