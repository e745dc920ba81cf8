/*
 * Moves the character by turning it toward a given direction and driving the Unity
 * CharacterController on the same object, reading speed, turn speed and lock flags from the game's
 * CharacterController. Enable and Disable switch on and off the Unity controller that Move drives.
 */
using DalbeNix.CharacterController.Scripts.Runtime;
using UnityEngine;

namespace CAR
{
    [RequireComponent(typeof(CharacterController))]
    public class CharacterMover : MoverBase
    {
        private CharacterController _characterController;
        private UnityEngine.CharacterController _unityCharacterController;

        private Vector3 _targetDirection;
        private Vector3 _currentDirection;

        private void Awake()
        {
            TryGetComponent(out _characterController);
            TryGetComponent(out _unityCharacterController);
        }

        public override void Move(Vector3 direction)
        {
            _targetDirection = direction;
            // A non-zero direction turns the character to face it; zero keeps the current rotation.
            gameObject.transform.forward =
                direction != Vector3.zero ? direction : gameObject.transform.forward;
            
            if (!_characterController.LockAnimationMovement)
            {
                // Velocity per second scales direction by state multiplier, turn speed and speed;
                // e.g. 1 × 2 × 5 with direction (1,0,0) gives (10,0,0).
                _currentDirection = (_characterController.CurrentState.TurnSpeedMultiplier *
                                     _characterController.TurnSpeed *
                                     _characterController.Speed) * direction;
            }
            else
            {
                _currentDirection = Vector3.zero;
            }

            // IsTurning compares forward with the controller's own Direction, not the argument;
            // when it is false, plain forward motion at Speed replaces the result above.
            if (!_characterController.IsTurning())
            {
                _currentDirection = _characterController.transform.forward * _characterController.Speed;
            }

            // Scaling by deltaTime turns per-second velocity into this frame's step; (10,0,0) at
            // 0.02 s moves 0.2 units.
            _unityCharacterController.Move(_currentDirection * Time.deltaTime);
        }

        public void Enable()
        {
            _unityCharacterController.enabled = true;
        }

        public void Disable()
        {
            _unityCharacterController.enabled = false;
        }
    }
}
