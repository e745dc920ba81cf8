/*
 * After the base no-tool update, keeps a sitting worker snapped to its seat every frame.
 */
using CAR.Tools;
using UnityEngine;

namespace CAR.CharacterStates
{
    public class NoToolWorkerState : NoToolState
    {
        [SerializeField] private Transform _seat;
        [SerializeField] private float _seatDistance;

        private static readonly int Sitting = Animator.StringToHash(ANIMATOR_IS_SITTING_TO_WORKER_PARAMETER);

        public override void UpdateState(float dt)
        {
            base.UpdateState(dt);

            if (_character.IsSitting)
            {
                // Once the squared distance to the seat passes _seatDistance, the sitting
                // animation flag is cleared instead of snapping the character back.
                if ((_character.transform.position - _seat.position).sqrMagnitude > _seatDistance)
                {
                    _animator.SetBool(Sitting, false);
                }
                else _character.transform.position = _seat.position;

                return;
            }
        }
    }
}
