/*
 * Keeps one shared static list of enabled rope colliders, joined in OnEnable and left in
 * OnDisable, which the ropes scan on every physics step.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class RopeCollider : MonoBehaviour
{
	private static List<RopeCollider> list;

	public abstract bool IsPointInCollider(Vector3 position, out Vector3 newPosition);

	public static List<RopeCollider> List
	{
		get
		{
			return list ??= new List<RopeCollider>();
		}
	}

	protected virtual void OnEnable()
	{
		List.Add(this);
	}

	protected virtual void OnDisable()
	{
		List.Remove(this);
	}
}
