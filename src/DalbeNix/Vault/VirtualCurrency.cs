using UnityEngine;

namespace DalbeNix.Vault
{
	/// <summary>
	/// A currency kept in accounts only: it has no pickup in the world.
	/// </summary>
	[CreateAssetMenu(fileName = "New Virtual Currency", menuName = "Vault/New Virtual Currency")]
	public class VirtualCurrency : Currency
	{
	}
}
