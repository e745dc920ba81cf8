/*
 * Holds float, vector and color fields marked with the Command attribute. Its two methods are
 * empty.
 */
using UnityEngine;
using Command = DalbeNix.Orion.Orion.Command;

public class Dummy2 : MonoBehaviour
{
	[Command]
	public float euh;

	[Command]
	public Vector2 coord;

	[Command]
	public Vector3 pos;

	[Command]
	public Color color;

	public void Test()
	{
	}

	public void Start()
	{
	}
}
