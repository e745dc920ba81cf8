/*
 * Hands the Scooter found on this object or its parents to any Rider whose collider enters this
 * trigger, so a character boards on contact.
 */
using UnityEngine;

namespace DalbeNix.CharacterController.Examples.Scripts
{
    public class RideTrigger : MonoBehaviour
    {
         private Scooter _scooter;
        private void Awake()
        {
            _scooter = GetComponentInParent<Scooter>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.TryGetComponent<Rider>(out var rider))
            {
                rider.Ride(_scooter);
            }
        }
    }
}
