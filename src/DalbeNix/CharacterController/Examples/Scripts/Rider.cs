/*
 * Tracks which Scooter a character is on and switches its CharacterStateManager between riding and
 * walking. Ride assigns Scooter before the state change because RidingState reads it on entry.
 */
using DalbeNix.CharacterController.Scripts.Runtime;
using UnityEngine;

namespace DalbeNix.CharacterController.Examples.Scripts
{
    public class Rider : MonoBehaviour
    {
        public Scooter Scooter { get; private set; }
        private SimpleJoystickCharacterController _riderCharacterController;

        private void Awake()
        {
            _riderCharacterController = GetComponent<SimpleJoystickCharacterController>();
        }

        public void Ride(Scooter scooter)
        {
            Scooter = scooter;
            // Copies the scooter's own controller Speed onto the rider, so the rider moves at
            // scooter pace while mounted.
            _riderCharacterController.Speed = Scooter.GetComponent<SimpleJoystickCharacterController>().Speed;
            GetComponent<CharacterStateManager>().SetState<RidingState>(false);
        }

        public void GetOff()
        {
            // Returns to walking; leaving RidingState unparents the rider.
            GetComponent<CharacterStateManager>().SetState<SimpleMovementState>(false);
        }
    }
}
