using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks a colour by moving an aim over a palette texture or by typing a hex code.
/// </summary>
public class ColorPicker : global::UnityEngine.MonoBehaviour
{
	public RectTransform textureRectTransform;

	public RectTransform aimRT;

	public Image textureImage;

	public TMP_Text text;

	public TMP_InputField inputfield;

	public GameObject paletteButtonPrefab;

	public RectTransform paletteHolder;

	public Image[] previews;

	/// <summary>
	/// Scales pointer movement before it moves the aim over the texture.
	/// </summary>
	public float sensitivity;

	public Sprite[] textures;

	private Vector2 position;

	private Texture2D texture;

	private Color color;

	/// <summary>
	/// Called with the chosen colour when the picker is confirmed; onCancel fires when it is
	/// dismissed.
	/// </summary>
	public Action<Color> onValidate;

	public Action onCancel;

	private List<global::PaletteButton> paletteButtons;

	/// <summary>
	/// Previous pointer position; movement is the difference from it on each frame.
	/// </summary>
	private Vector2 pPosition;

	private Vector2 movement;

	public void Initialize()
	{
	}

	public global::PaletteButton CreatePaletteButton(global::UnityEngine.Sprite _sprite)
	{
		return null;
	}

	public void LoadPaletteButtons()
	{
	}

	public void ClearPaletteButtons()
	{
	}

	public void SelectPaletteButon(int _index)
	{
	}

	public void Update()
	{
	}

	public void SetTexture(global::UnityEngine.Sprite _sprite)
	{
	}

	private void Move(global::UnityEngine.Vector2 movement)
	{
	}

	/// <summary>
	/// Coordinates outside the texture are rejected, leaving the current colour unchanged.
	/// </summary>
	public void TrySetColor(global::UnityEngine.Vector2Int _coord)
	{
	}

	/// <summary>
	/// A string that does not parse as a hex colour leaves the current colour unchanged.
	/// </summary>
	public void TrySetColor(string _hexa)
	{
	}

	public void Cancel()
	{
	}

	public void Validate()
	{
	}

	public void Hide()
	{
	}

	public void Show()
	{
	}

	/// <summary>
	/// Darkness ratio of the current colour, usable to pick a readable text colour over the
	/// preview.
	/// </summary>
	private float GetColorDarknessRatio()
	{
		return default(float);
	}

	public void SetColor(global::UnityEngine.Color _color)
	{
	}

	private global::UnityEngine.Color GetColor()
	{
		return default(global::UnityEngine.Color);
	}

	/// <summary>
	/// Converts a screen position to a position within the displayed image.
	/// </summary>
	private global::UnityEngine.Vector2 ImageCoordinate(global::UnityEngine.Vector2 pos)
	{
		return default(global::UnityEngine.Vector2);
	}

	/// <summary>
	/// Maps an image position to pixel coordinates of the source texture for sampling.
	/// </summary>
	private global::UnityEngine.Vector2Int TextureCoordinate(global::UnityEngine.Vector2 pos)
	{
		return default(global::UnityEngine.Vector2Int);
	}

	private bool Inside(global::UnityEngine.Vector2 pos)
	{
		return default(bool);
	}

	public global::UnityEngine.Rect Rect()
	{
		return default(global::UnityEngine.Rect);
	}
}
