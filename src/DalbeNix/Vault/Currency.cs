using System;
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

		/// <summary>
		/// Currencies sharing one anim are the same kind of pickup (see Vault.TryGetCurrency).
		/// </summary>
		public GameObject anim;

		/// <summary>
		/// Called by accounts with where it happened and the new balance; OnEmpty replaces OnSpent
		/// when the balance reaches zero.
		/// </summary>
		public Action<Vector3, int> OnGain;
		public Action<Vector3, int> OnSpent;
		public Action<Vector3> OnEmpty;

		/// <summary>
		/// The currency the older zone code calls Karma (an enum value in that version); nothing in
		/// this version sets it.
		/// </summary>
		public static Currency Karma;

		[Serializable]
		public struct Item
		{
			public Currency currency;
			public int amount;

			public Item(Currency _currency, int _amount)
			{
				currency = _currency;
				amount = _amount;
			}
		}
	}
}
