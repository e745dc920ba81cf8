using System;
using UnityEngine;

namespace CAR
{
    /// <summary>
    /// The level's finish stand; tells when the stand stops.
    /// </summary>
    public class FinishStand : MonoBehaviour
    {
        public event Action OnStandStopChanged;
    }
}
