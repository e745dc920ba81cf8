/*
 * Component with no logic that holds inspector-set references to a name text, a value text and a
 * bar Image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.Orion
{
	public class InfoGroupUI : MonoBehaviour
	{
		[Header("References")]
		public TMP_Text infoNameText;

		public TMP_Text infoValueText;

		public Image barImage;
	}
}
