using UnityEngine;

namespace CAR
{
    /// <summary>
    /// The wall closing a lane's exit.
    /// </summary>
    public class ExitWall : MonoBehaviour
    {
    }
}
