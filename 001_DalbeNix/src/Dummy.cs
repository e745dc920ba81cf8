using UnityEngine;

public class Dummy : global::UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Fields and methods marked [Command] are exposed to the debug console, so renaming one
	/// changes the command players type.
	/// </summary>
	[Command]
	public bool dead;

	[Command]
	public int index;

	[Command]
	public float health;

	[Command]
	public string message;

	[Command]
	public global::Dummy.Animal animal;

	public void Awake()
	{
	}

	[Command]
	public void LogTime()
	{
	}

	/// <summary>
	/// Both parameters have defaults, so the console command can be called with no arguments.
	/// </summary>
	[Command]
	public void LogMessage(string message = "Hey", bool capslock = false)
	{
	}

	[Command]
	public void Restart()
	{
	}

	[Command]
	public void Log(global::UnityEngine.LogType type)
	{
	}

	[Command]
	public void GoTo(int index)
	{
	}

	[Command]
	public void TeleportCoord(global::UnityEngine.Vector2 coord)
	{
	}

	[Command]
	public void TeleportPos(global::UnityEngine.Vector3 position)
	{
	}

	[Command]
	public void LogAnimal(global::Dummy.Animal anim)
	{
	}

	/// <summary>
	/// Enum members are matched by name from the console, so renaming one breaks typed commands.
	/// </summary>
	public enum Animal
	{
		DOG,
		CAT,
		HORSE
	}
}
