/*
 * Turns on the scooter's joystick controller when it is ridden, so the controller's Update starts
 * computing Direction and Velocity from the stick.
 */
using DalbeNix.CharacterController.Scripts.Runtime;
using UnityEngine;

namespace DalbeNix.CharacterController.Examples.Scripts
{
    public class Scooter : MonoBehaviour
    {
        private SimpleJoystickCharacterController _scooterCharacterController;

        private void Awake()
        {
            _scooterCharacterController = GetComponent<SimpleJoystickCharacterController>();
        }

        /// <summary>
        /// Calling Ride before Awake has run leaves the cached controller null.
        /// </summary>
        public void Ride()
        {
            // Nothing here disables it again; Awake only caches the reference.
            _scooterCharacterController.enabled = true;
        }
    }
}
