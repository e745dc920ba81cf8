/*
 * Holds an asset, created from the Orion/Settings entry of the Assets menu, that groups general,
 * logging, theme, color and font settings as plain public fields with no logic of its own.
 */
using System;
using TMPro;
using UnityEngine;

namespace DalbeNix.Orion
{
	[CreateAssetMenu(fileName = "Settings", menuName = "Orion/Settings")]
	public class Settings : ScriptableObject
	{
		[Header("General")]
		public string logReceiver;

		public bool hideButton;

		public bool freezeTime;

		[Header("Shared logging settings")]
		public LogType severity;

		public bool showTime;

		public bool showTrace;

		[Header("Theme")]
		public Sprite[] palettes;

		[Header("Colors")]
		public Color front;

		public Color back;

		public Color dark;

		public Color textColor;

		public Color buttonColor;

		[Header("Size")]
		public TMP_FontAsset basic;

		/// <summary>
		/// The Inspector limits size to 0.1–2.5; values assigned from code are not clamped.
		/// </summary>
		[Range(0.1f, 2.5f)]
		public float size;

		/// <summary>
		/// Unlike size, the font sizes have no Range attribute, so the Inspector accepts any float
		/// here, zero or negative included.
		/// </summary>
		public float headerFontSize;

		public float parapgraphFontSize;
	}
}
