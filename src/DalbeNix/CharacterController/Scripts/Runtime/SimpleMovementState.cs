/*
 * Walking state. Each update it drives the SimpleMover and turns the character toward the joystick
 * direction. The mover reads the controller's velocity itself, so this state adds only the
 * rotation.
 */
using System;
using DalbeNix.PhysicMovement.SimpleMovement;
using UnityEngine;

namespace DalbeNix.CharacterController.Scripts.Runtime
{
    public class SimpleMovementState : CharacterStateBase, IPlayerMovement, IUpdatable
    {
        private Transform _mainCamera;

        private static readonly int Run = Animator.StringToHash("Run");

        private SimpleMover _mover;
        private Vector2 _input;
        public Transform MainCamera => _mainCamera;

        protected override void Awake()
        {
            base.Awake();
            _mover = GetComponent<SimpleMover>();
        }

        public void PreUpdateState(float dt)
        {
            
        }

        public void UpdateState(float dt)
        {
            _mover.Move(dt);
            var characterController = this._mover.GetComponent<SimpleJoystickCharacterController>();
            // With no input the facing is left unchanged, which also avoids normalizing a zero
            // vector.
            if (characterController.Direction.sqrMagnitude > 0f)
            {
                Vector3 targetDirection = characterController.Direction;
                targetDirection.Normalize();
                // Slerp by TurnSpeed * dt turns the character partway each frame. With TurnSpeed
                // 10 and dt 0.02 the factor is 0.2, and a factor of 1 or more snaps straight to
                // the target.
                this._mover.transform.forward = Vector3.Slerp(this._mover.transform.forward, targetDirection,
                    characterController.TurnSpeed * dt);
            }
        }

        public void PostUpdateState(float dt)
        {
        }

        public void UpdateInput(Vector2 input)
        {
            _input = input;
        }
    }
}
