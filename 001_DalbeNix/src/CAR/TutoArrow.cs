using UnityEngine;

namespace CAR
{
    /// <summary>
    /// The tutorial arrow that shows the player where to go.
    /// </summary>
    public class TutoArrow : MonoBehaviour
    {
    }
}
