/*
 * Character state for carrying the fuel gun. Entering it sets the animator flag and shows the gun
 * for the current FuelType; exiting hides the gun and snaps the follow transform back to its
 * origin. LinkToFuelTank and UnlinkToFuelTank attach the character to a car or detach it, moving
 * the follow transform toward the tool's held position or back again. UpdateInput and UpdateTarget
 * fill _direction for the shared movement step.
 */
using CAR.Tools;
using DG.Tweening;
using DalbeNix.CharacterController.Scripts.Runtime;
using DalbeNix.PhysicMovement.SimpleMovement;
using UnityEngine;

namespace CAR.CharacterStates
{
    public class FuelState : BaseState, IPlayerMovement, IAIMovement
    {
        [SerializeField] private FuelTool _tool;
        [SerializeField] protected float _visualFollowSpeedWithWaterGunOn = 2.5f;
        [SerializeField] private float _speed = 15;
        [SerializeField] private float _hideWaterJetDelay = 0.1f;
        [SerializeField] private float _displayWaterJetDelay = 0.1f;
        [SerializeField] private Vector3 _visualGunLocalEulerRotation = new Vector3(-80, 135, 0);

        public CarData.EFuelType FuelType { get; set; }
        public override Transform ToolTransform => _tool.transform;
        private static readonly int FuelGun = Animator.StringToHash("FuelGun");

        public float HideWaterJetDelay => _hideWaterJetDelay;

        public float DisplayWaterJetDelay => _displayWaterJetDelay;

        public bool IsLinkedToACar => _isLinkedToACar;
        
        private bool _isLinkedToACar;
        private Vector3 _positionInCarForFueling;

        protected override void Awake()
        {
            base.Awake();
           
        }

        public override void EnterState(float dt, CharacterStateBase fromState)
        {
            base.EnterState(dt, fromState);
            _animator.SetBool(FuelGun, true);
            _tool.SetActive(true, FuelType);
        }

        public override void ExitState(float dt, CharacterStateBase toState)
        {
            base.ExitState(dt, toState);

            // A zero-duration tween lands on its end value at once, so position and rotation reset
            // in one step.
            _followTransform.DOLocalMove(Vector3.zero, 0);
            _followTransform.DOLocalRotate(Vector3.zero, 0);
            _animator.SetBool(FuelGun, false);
            _tool.SetActive(false, FuelType);
        }
        
        public override void UpdateState(float dt)
        {
            base.UpdateState(dt);
            // Movement is skipped outside the Ongoing gameplay state, even though the state stays
            // active.
            if (GameManager.Instance.GameplayState == EGameplayState.Ongoing)
                UpdateMovement(dt);
        }

        public void LinkToFuelTank(Car car)
        {
            _character.enabled = true;
            _isLinkedToACar = true;
            // FuelType is taken from the car here, so the next EnterState shows the gun for that
            // car's fuel.
            FuelType = car.Data.FuelType;

            // Stores the character's position in the car's local space rather than in world space.
            _positionInCarForFueling = car.transform.InverseTransformPoint(transform.position);
            _tool.Fill(_visualGunLocalEulerRotation);

            // Held once, however many links; each game start then raises the pose again.
            GameManager.OnStartAndOngoingStateEnter -= RaiseFuelGun;
            GameManager.OnStartAndOngoingStateEnter += RaiseFuelGun;
            // The display delay is split into a quarter of waiting and three quarters of motion;
            // with a delay of 0.4 the move starts after 0.1 and lasts 0.3, and with the default of
            // 0 both happen at once.
            DOVirtual.DelayedCall(_displayToolDelay * 0.25f, () =>
            {
                _followTransform.DOLocalMove(_tool.LocalPositionWithWaterGun, _displayToolDelay * 0.75f);
            });
        }

        private void RaiseFuelGun() => _animator.SetBool(FuelGun, true);

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GameManager.OnStartAndOngoingStateEnter -= RaiseFuelGun;
        }

        public void UnlinkToFuelTank()
        {
            _isLinkedToACar = false;

            _animator.SetBool(FuelGun, false);
            // Uses the same quarter and three-quarter split as linking, returning the follow
            // transform to its local origin.
            DOVirtual.DelayedCall(_displayToolDelay * 0.25f, () =>
            {
                _followTransform.DOLocalMove(Vector3.zero, _displayToolDelay * 0.75f);
            });
        }
        
        public void UpdateInput(Vector2 input)
        {
            _input = input;
            // Stick input maps to the ground plane, x to x and y to z, so (1, 0.5) becomes (1, 0,
            // 0.5).
            _direction = new Vector3(input.x, 0, input.y);
        }

        public void UpdateTarget(Vector3 target)
        {
            _direction = target;
        }
    }
}
