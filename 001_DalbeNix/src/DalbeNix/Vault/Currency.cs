using UnityEngine;

namespace DalbeNix.Vault
{
	/// <summary>
	/// Each currency is a separate asset created from the Assets menu.
	/// </summary>
	[CreateAssetMenu(fileName = "New Currency", menuName = "Vault/New Currency")]
	public class Currency : ScriptableObject
	{
		public Sprite icon;

		public GameObject prefab;

		public CurrencyCollectible collectible;

		public Color color;

		public bool hideIfZero;
	}
}
