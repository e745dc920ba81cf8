using UnityEngine;

namespace CAR
{
    /// <summary>
    /// On a car: the car is ready for the next one once it is repaired.
    /// </summary>
    public class CarManager : MonoBehaviour
    {
        public bool ReadyForNextCar => GetComponentInParent<Car>().IsRepaired;
    }
}
