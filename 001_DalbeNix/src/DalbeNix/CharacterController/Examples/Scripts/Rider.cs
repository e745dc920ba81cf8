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
            _riderCharacterController = GetComponent<DalbeNix.CharacterController.Scripts.Runtime.SimpleJoystickCharacterController>();
        }

        public void Ride(Scooter scooter)
        {
            // Scooter must be set before SetState, because RidingState.EnterState reads it.
            Scooter = scooter;
            // The rider inherits the scooter's speed and keeps it after GetOff, since it is never
            // restored.
            _riderCharacterController.Speed = Scooter.GetComponent<DalbeNix.CharacterController.Scripts.Runtime.SimpleJoystickCharacterController>().Speed;
            GetComponent<DalbeNix.CharacterController.Scripts.Runtime.CharacterStateHandler>().SetState<RidingState>(false);
        }

        public void GetOff()
        {
            // Returns to walking, though the rider stays parented to the scooter.
            GetComponent<DalbeNix.CharacterController.Scripts.Runtime.CharacterStateHandler>().SetState<DalbeNix.CharacterController.Scripts.Runtime.SimpleMovementState>(false);
        }
    }
}
