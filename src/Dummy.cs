/*
 * Gives fields of several types (bool, int, float, string, enum) and methods with varied
 * parameters the Command attribute. The methods log values, reload scenes or move the transform.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Command = DalbeNix.Orion.Orion.Command;

public class Dummy : MonoBehaviour
{
	[Command]
	public bool dead;

	[Command]
	public int index;

	[Command]
	public float health;

	[Command]
	public string message;

	[Command]
	public Animal animal;

	public void Awake()
	{
	}

	[Command]
	public void LogTime()
	{
		Debug.Log(Time.time);
	}

	[Command]
	public void LogMessage(string message = "Hey", bool capslock = false)
	{
		// Both parameters have defaults, so this can be called with none.
		Debug.Log(capslock ? message.ToUpper() : message);
	}

	[Command]
	public void Restart()
	{
		// Reloads the current scene by its build index.
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}

	[Command]
	public void Log(LogType type)
	{
		Debug.LogFormat(type, LogOption.None, this, "{0}", type);
	}

	[Command]
	public void GoTo(int index)
	{
		SceneManager.LoadScene(index);
	}

	[Command]
	public void TeleportCoord(Vector2 coord)
	{
		// The vector's x and y become world x and z, and the height stays the same.
		transform.position = new Vector3(coord.x, transform.position.y, coord.y);
	}

	[Command]
	public void TeleportPos(Vector3 position)
	{
		transform.position = position;
	}

	[Command]
	public void LogAnimal(Animal anim)
	{
		Debug.Log(anim);
	}

	public enum Animal
	{
		DOG,
		CAT,
		HORSE
	}
}
