using UnityEngine;
using Command = DalbeNix.Orion.Orion.Command;

public class Dummy2 : global::UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Marked fields here cover float, vector and colour types, giving the console one member of
	/// each to parse.
	/// </summary>
	[Command]
	public float euh;

	[Command]
	public global::UnityEngine.Vector2 coord;

	[Command]
	public global::UnityEngine.Vector3 pos;

	[Command]
	public global::UnityEngine.Color color;

	public void Test()
	{
	}

	public void Start()
	{
	}
}
