/*
 * Animated on/off switch. A progress value from 0 to 1 moves the knob between -offset and +offset
 * and blends the back and text colors from falseSet to trueSet. Initialize must run before use,
 * since it computes offset and snaps to the start state. Press flips the value, snaps at once if
 * instant is set, and otherwise lets Update ease toward it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NiceToggle : MonoBehaviour
{
	public Image centerImage;

	public RectTransform centerRT;

	public Image backImage;

	public RectTransform backRT;

	public TMP_Text text;

	public NiceToggle.StateSettings trueSet;

	public NiceToggle.StateSettings falseSet;

	public bool instant;

	private float offset;

	private bool value;

	private Color backColor;

	private Color textColor;

	private float position;

	private float progress;

	public Action<bool> pressed;

	/// <summary>
	/// Slides toward the value's side, end to end in a quarter of a second.
	/// </summary>
	public void Update()
	{
		progress = Mathf.MoveTowards(progress, value ? 1f : 0f, Time.deltaTime * 4f);
		Refresh();
	}

	public void Teleport()
	{
		progress = value ? 1f : 0f;
		Refresh();
	}

	public void Refresh()
	{
		position = Mathf.Lerp(-offset, offset, progress);
		backColor = Color.Lerp(falseSet.backColor, trueSet.backColor, progress);
		textColor = Color.Lerp(falseSet.textColor, trueSet.textColor, progress);
		centerRT.anchoredPosition = new Vector2(position, centerRT.anchoredPosition.y);
		backImage.color = backColor;
		text.color = textColor;
		// The label follows value rather than progress, so it switches at once while the colors
		// are still fading.
		text.text = value ? trueSet.text : falseSet.text;
	}

	public void Initialize(bool _value)
	{
		value = _value;
		// Half the free travel. A 100-wide back with a 40-wide knob gives 30, so the knob slides
		// from -30 to 30.
		offset = (backRT.rect.width - centerRT.rect.width) * 0.5f;
		Teleport();
	}

	public void Press()
	{
		value = !value;
		if (instant)
		{
			Teleport();
		}
		// Invoked after the flip, so listeners receive the new value.
		pressed?.Invoke(value);
	}

	[Serializable]
	public class StateSettings
	{
		public string text;

		public Color textColor;

		public Color backColor;
	}
}
