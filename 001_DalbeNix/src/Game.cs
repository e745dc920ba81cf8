using DalbeNix.Core.DesignPatterns;
using UnityEngine;

/// <summary>
/// The running game's shared state. Money is the amount kept in PlayerPrefs under "Money".
/// </summary>
public class Game : SingletonAutoInitialize<Game>
{
    public float Money => PlayerPrefs.GetInt(nameof(Money));
}
