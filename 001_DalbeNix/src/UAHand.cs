using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial hand driven by an Animator; the flags below are console commands.
/// </summary>
public class UAHand : global::UnityEngine.MonoBehaviour
{
	public Animator anim;

	public RectTransform self;

	public RectTransform pivot;

	public RectTransform circleRT;

	public RectTransform handRT;

	public Image handImage;

	/// <summary>
	/// Changing this from the console does not itself run OnActiveChange, so call it after editing.
	/// </summary>
	[Command]
	public bool active;

	/// <summary>
	/// Likewise, OnCircleChange applies this flag.
	/// </summary>
	[Command]
	public bool circle;

	[Command]
	public float speed;

	[Command]
	public float size;

	/// <summary>
	/// Sprites the hand can show; index selects one and must stay within the array bounds.
	/// </summary>
	public UAHand.Asset[] assets;

	private int index;

	public void Awake()
	{
	}

	public void OnActiveChange()
	{
	}

	public void OnCircleChange()
	{
	}

	public void Update()
	{
	}

	[Command]
	public void Previous()
	{
	}

	[Command]
	public void Next()
	{
	}

	public void Hand(int _index)
	{
	}

	[Serializable]
	public class Asset
	{
		public Sprite sprite;

		/// <summary>
		/// Position shift applied with this sprite so differently drawn hands line up.
		/// </summary>
		public Vector2 offset;
	}
}
