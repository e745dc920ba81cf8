using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One palette of the ColorPicker; its button's click selects it.
/// </summary>
public class PaletteButton : MonoBehaviour
{
	public Image image;

	private ColorPicker colorPicker;

	private int index;

	public void Initialize(ColorPicker _colorPicker, Sprite _sprite, int _index)
	{
		colorPicker = _colorPicker;
		index = _index;
		image.sprite = _sprite;
	}

	public void Select()
	{
		colorPicker.SelectPaletteButon(index);
	}
}
