using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two-state toggle whose look comes from trueSet or falseSet depending on the current value.
/// </summary>
public class NiceToggle : global::UnityEngine.MonoBehaviour
{
	public Image centerImage;

	public RectTransform centerRT;

	public Image backImage;

	public RectTransform backRT;

	public TMP_Text text;

	public NiceToggle.StateSettings trueSet;

	public NiceToggle.StateSettings falseSet;

	/// <summary>
	/// When set, the toggle jumps straight to its end state instead of sliding.
	/// </summary>
	public bool instant;

	private float offset;

	private bool value;

	private Color backColor;

	private Color textColor;

	private float position;

	private float p;

	/// <summary>
	/// Raised with the toggle's value; subscribers may be null, so invoke with a null check.
	/// </summary>
	public Action<bool> pressed;

	public void Update()
	{
	}

	public void Teleport()
	{
	}

	public void Refresh()
	{
	}

	public void Initialize(bool b)
	{
	}

	public void Press()
	{
	}

	/// <summary>
	/// Text and colours shown for one state of the toggle.
	/// </summary>
	[Serializable]
	public class StateSettings
	{
		public string text;

		public Color textColor;

		public Color backColor;
	}
}
