/*
 * Shows one of several hand sprites at its own offset. Each frame it copies speed to the animator
 * and size to a uniform scale. Awake applies the asset at index 0 and the active and circle flags.
 * Later flag changes take effect only when OnActiveChange or OnCircleChange is called, while speed
 * and size are applied every Update. Previous and Next step through assets with wrapping.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Command = DalbeNix.Orion.Orion.Command;

public class UAHand : MonoBehaviour
{
	public Animator anim;

	public RectTransform self;

	public RectTransform pivot;

	public RectTransform circleRT;

	public RectTransform handRT;

	public Image handImage;

	[Command]
	public bool active;

	[Command]
	public bool circle;

	[Command]
	public float speed;

	[Command]
	public float size;

	public UAHand.Asset[] assets;

	private int index;

	public void Awake()
	{
		Hand(index);
		OnActiveChange();
		OnCircleChange();
	}

	public void OnActiveChange()
	{
		pivot.gameObject.SetActive(active);
	}

	public void OnCircleChange()
	{
		circleRT.gameObject.SetActive(circle);
	}

	public void Update()
	{
		anim.speed = speed;
		self.localScale = Vector3.one * size;
	}

	[Command]
	public void Previous()
	{
		Hand(index - 1);
	}

	[Command]
	public void Next()
	{
		Hand(index + 1);
	}

	/// <summary>
	/// Shows the asset at _index, wrapped into the array's bounds.
	/// </summary>
	public void Hand(int _index)
	{
		// With 3 assets, Previous from 0 gives (-1 + 3) % 3 = 2. assets must not be empty, and
		// _index must be at least -assets.Length.
		index = (_index + assets.Length) % assets.Length;
		handImage.sprite = assets[index].sprite;
		handRT.anchoredPosition = assets[index].offset;
	}

	[Serializable]
	public class Asset
	{
		public Sprite sprite;

		public Vector2 offset;
	}
}
