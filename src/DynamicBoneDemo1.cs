using UnityEngine;

public class DynamicBoneDemo1 : MonoBehaviour
{
	/// <summary>
	/// Public, so Unity serializes it and it can be assigned in the Inspector.
	/// </summary>
	public GameObject m_Player;

	private float m_weight;
}
