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
		bool result = default(bool);
		normalizedPosition = default(Vector3);
		return result;
	}

	/// <summary>
	/// Overrides the base OnEnable; Unity calls only this override, so base registration runs only
	/// if it is called from here.
	/// </summary>
	protected override void OnEnable()
	{
	}

	public float Radius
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
