/*
 * Moves the character through Unity's CharacterController using the Velocity computed by
 * SimpleJoystickCharacterController, scaled by Time.deltaTime. Enable and Disable toggle that
 * joystick controller component, which stops its Update from refreshing direction and velocity.
 */
using DG.Tweening;
using DalbeNix.AudioManager;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

namespace DalbeNix.CharacterController.Scripts.Runtime
{
    [RequireComponent(typeof(UnityEngine.CharacterController))]
    public class SimpleMover : MoverBase
    {
        private SimpleJoystickCharacterController _characterController;
        private UnityEngine.CharacterController _unityCharacterController;
        
        private Vector3 _targetDirection;
        private Vector3 _currentDirection;

        private void Awake()
        {
            _characterController = GetComponent<SimpleJoystickCharacterController>();
            _unityCharacterController = GetComponent<UnityEngine.CharacterController>();
        }

        public override void Move(Vector3 direction)
        {
            _targetDirection = direction;
            // Eases the smoothed direction toward the joystick direction at rate 18 per second. At
            // 60 fps the factor is 0.3.
            _currentDirection = Vector3.Lerp(_currentDirection, _characterController.Direction, 18 * Time.deltaTime);
            // No Move call is made on the CharacterController while there is no input.
            if (_characterController.Direction.magnitude > 0)
            {
                _unityCharacterController.Move(_characterController.Velocity * Time.deltaTime);
            }
        }
        
        public void Enable()
        {
            this._characterController.enabled = true;
        }

        public void Disable()
        {
            this._characterController.enabled = false;
        }
    }
}
