/*
 * Picks a color by sampling the pixel of a palette sprite under a movable aim marker, then shows
 * it in every preview image and as a hex label, and hands it out through callbacks. Initialize
 * must run first: it builds one palette button per sprite in textures and selects the first, which
 * sets the texture that sampling reads. Update turns the pointer into the palette rect's local
 * space, and Move clamps the aim to that rect and maps it to a texture pixel. A typed hex string
 * is a second way in. Validate passes the current color to onValidate and Cancel calls onCancel,
 * and both hide the picker.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ColorPicker : MonoBehaviour
{
	public RectTransform textureRectTransform;

	public RectTransform aimRT;

	public Image textureImage;

	public TMP_Text text;

	public TMP_InputField inputfield;

	public GameObject paletteButtonPrefab;

	public RectTransform paletteHolder;

	public Image[] previews;

	public float sensitivity;

	public Sprite[] textures;

	private Vector2 position;

	private Texture2D texture;

	private Color color;

	public Action<Color> onValidate;

	public Action onCancel;

	private List<PaletteButton> paletteButtons;

	private Vector2 pPosition;

	private Vector2 movement;

	public void Initialize()
	{
		paletteButtons = new List<PaletteButton>();
		LoadPaletteButtons();
		// textures must hold at least one sprite, or this index throws.
		SelectPaletteButon(0);
	}

	public PaletteButton CreatePaletteButton(Sprite _sprite)
	{
		PaletteButton paletteButton = Instantiate(paletteButtonPrefab, paletteHolder).GetComponent<PaletteButton>();
		// The count is read before the new button is added, so buttons get indices 0, 1, 2 in the
		// order of textures.
		paletteButton.Initialize(this, _sprite, paletteButtons.Count);
		return paletteButton;
	}

	public void LoadPaletteButtons()
	{
		// Existing buttons are destroyed first, so reloading does not stack duplicates.
		ClearPaletteButtons();
		foreach (Sprite sprite in textures)
		{
			paletteButtons.Add(CreatePaletteButton(sprite));
		}
	}

	public void ClearPaletteButtons()
	{
		foreach (PaletteButton paletteButton in paletteButtons)
		{
			Destroy(paletteButton.gameObject);
		}
		paletteButtons.Clear();
	}

	public void SelectPaletteButon(int _index)
	{
		SetTexture(textures[_index]);
	}

	/// <summary>
	/// A press on the palette puts the aim there; holding then moves it by the pointer's movement.
	/// </summary>
	public void Update()
	{
		Vector2 pointer = Input.mousePosition;
		// The press frame also satisfies GetMouseButton, so a press outside the palette falls to
		// the drag branch instead of being ignored.
		if (Input.GetMouseButtonDown(0) && Inside(ImageCoordinate(pointer)))
		{
			position = ImageCoordinate(pointer);
			Move(Vector2.zero);
		}
		else if (Input.GetMouseButton(0))
		{
			movement = pointer - pPosition;
			Move(movement * sensitivity);
		}
		// Stored every frame, pressed or not, so a drag's first delta is measured from the
		// previous frame.
		pPosition = pointer;
	}

	public void SetTexture(Sprite _sprite)
	{
		textureImage.sprite = _sprite;
		texture = _sprite.texture;
		// A zero move re-clamps and resamples at the current aim, so the color follows the new
		// palette.
		Move(Vector2.zero);
	}

	private void Move(Vector2 movement)
	{
		Rect rect = Rect();
		position = new Vector2(Mathf.Clamp(position.x + movement.x, rect.xMin, rect.xMax), Mathf.Clamp(position.y + movement.y, rect.yMin, rect.yMax));
		aimRT.localPosition = position;
		TrySetColor(TextureCoordinate(position));
	}

	public void TrySetColor(Vector2Int _coord)
	{
		// A point on the right or top edge maps to width or height and is skipped. For example,
		// with a 200-wide rect starting at -100 and a 256-pixel texture, x = 100 gives 256, which
		// fails the bound.
		if (_coord.x >= 0 && _coord.y >= 0 && _coord.x < texture.width && _coord.y < texture.height)
		{
			SetColor(texture.GetPixel(_coord.x, _coord.y));
		}
	}

	public void TrySetColor(string _hexa)
	{
		// The '#' is trimmed and then one is added back, so both "ff0000" and "#ff0000" parse. Bad
		// input leaves the color unchanged.
		if (ColorUtility.TryParseHtmlString("#" + _hexa.TrimStart('#'), out Color parsed))
		{
			SetColor(parsed);
		}
	}

	public void Cancel()
	{
		onCancel?.Invoke();
		Hide();
	}

	public void Validate()
	{
		onValidate?.Invoke(GetColor());
		Hide();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	private float GetColorDarknessRatio()
	{
		// Uses the Rec. 601 luma weights. Pure blue has a luma of 0.114, which gives a darkness of
		// 0.886.
		return 1f - (0.299f * color.r + 0.587f * color.g + 0.114f * color.b);
	}

	public void SetColor(Color _color)
	{
		color = _color;
		foreach (Image preview in previews)
		{
			preview.color = color;
		}
		// ToHtmlStringRGB drops alpha, so the label shows six hex digits.
		text.text = "#" + ColorUtility.ToHtmlStringRGB(color);
		// Blue's darkness of 0.886 is above 0.5, so its label is white.
		text.color = GetColorDarknessRatio() > 0.5f ? Color.white : Color.black;
	}

	private Color GetColor()
	{
		return color;
	}

	private Vector2 ImageCoordinate(Vector2 pos)
	{
		return textureRectTransform.InverseTransformPoint(pos);
	}

	private Vector2Int TextureCoordinate(Vector2 pos)
	{
		Rect rect = Rect();
		// This is (pos - min) / size, scaled to pixels. Halfway across a 256-wide texture gives
		// floor(128) = 128.
		return new Vector2Int(Mathf.FloorToInt((pos.x - rect.x) / rect.width * texture.width), Mathf.FloorToInt((pos.y - rect.y) / rect.height * texture.height));
	}

	private bool Inside(Vector2 pos)
	{
		return Rect().Contains(pos);
	}

	public Rect Rect()
	{
		return textureRectTransform.rect;
	}
}
