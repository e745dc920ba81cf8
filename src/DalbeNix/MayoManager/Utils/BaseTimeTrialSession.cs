using UnityEngine;

namespace DalbeNix.MayoManager.Utils
{
    /// <summary>
    /// The session object the store creates once; trial sessions derive from it.
    /// </summary>
    public class BaseTimeTrialSession : MonoBehaviour
    {
    }
}
