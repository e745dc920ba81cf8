using DalbeNix.Core.DesignPatterns;
using UnityEngine;

/// <summary>
/// The running game's shared state. Money is the amount kept in PlayerPrefs under "Money".
/// </summary>
public class Game : SingletonAutoInitialize<Game>
{
    public float Money => PlayerPrefs.GetInt(nameof(Money));

    /// <summary>
    /// The player's character.
    /// </summary>
    public CAR.CharacterController MainCharacter => CAR.CharacterController.I;
}
