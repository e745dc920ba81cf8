using UnityEngine;

// Token: 0x02000002 RID: 2
public class DynamicBoneDemo1 : MonoBehaviour
{
	// Token: 0x04000001 RID: 1
	public GameObject m_Player;

	// Token: 0x04000002 RID: 2
	private float m_weight;
}
