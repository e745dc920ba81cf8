/*
 * Character state that attaches a rider to its scooter. On entry it snaps to the scooter's
 * position and rotation and becomes its child, so it follows the scooter. On exit it is detached
 * to the scene root.
 */
using DalbeNix.CharacterController.Scripts.Runtime;
using UnityEngine;

namespace DalbeNix.CharacterController.Examples.Scripts
{
    public class RidingState : CharacterStateBase
    {
        private SimpleMover _mover;
        private Rider _rider;

        protected override void Awake()
        {
            base.Awake();
            _mover = GetComponent<SimpleMover>();
            _rider = GetComponent<Rider>();
        }

        public override void EnterState(float dt, CharacterStateBase fromState)
        {
            transform.SetPositionAndRotation(_rider.Scooter.transform.position, _rider.Scooter.transform.rotation);
            transform.SetParent(_rider.Scooter.transform);
        }

        public override void ExitState(float dt, CharacterStateBase toState)
        {
            transform.SetParent(null);
        }
    }
}
