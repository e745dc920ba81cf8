/*
 * Movement state for a character with no tool in hand: input or a target fills _direction, and the
 * shared step moves the character while gameplay is Ongoing.
 */
using CAR.Tools;
using Cinemachine;
using DG.Tweening;
using DalbeNix.CharacterController.Scripts.Runtime;
using DalbeNix.PhysicMovement.SimpleMovement;
using UnityEngine;

namespace CAR.CharacterStates
{
    public class NoToolState : BaseState,IPlayerMovement, IAIMovement
    {
        private Vector2 _startInput;
        private Vector3 _startDirection;
        private bool _isFollowingStartDirection;

       

        public override void EnterState(float dt, CharacterStateBase fromState)
        {
            base.EnterState(dt, fromState);
        }
        

        public override void UpdateState(float dt)
        {
            base.UpdateState(dt);
           if (GameManager.Instance.GameplayState == EGameplayState.Ongoing)
               UpdateMovement(dt);
        }


        

        public void UpdateInput(Vector2 input)
        {
            _input = input;
            // Sets the flag on every call, including for a zero input vector.
            _isFollowingStartDirection = true;
            // Uses the same mapping as the fuel state: x stays x and y becomes z.
            _direction = new Vector3(input.x, 0, input.y);
        }
        public void UpdateTarget(Vector3 target)
        {
            _direction = target;
        }
    }
}
