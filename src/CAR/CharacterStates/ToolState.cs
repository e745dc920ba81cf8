/*
 * Runs a character's fuel-gun state. EnterState fires the FuelGun animator trigger and shows the
 * gun, and ExitState hides the gun and joystick. Both stop the rigidbody. LinkToFuelTank sets
 * _isLinkedToACar and a speed taken from the car. UnlinkToFuelTank clears the flag. UpdateState
 * reads the flag every frame and moves the character at that speed or eases it to zero, either
 * through the nav-mesh agent or the rigidbody. UpdateInput only steers the heading from the
 * joystick when the character is neither on the nav mesh nor linked.
 */
namespace CAR.CharacterStates
{
    using DG.Tweening;
    using FluffyUnderware.Curvy.Controllers;
    using DalbeNix.CharacterController.Scripts.Runtime;
    using DalbeNix.PhysicMovement.SimpleMovement;
    using Lofelt.NiceVibrations;
    using UnityEngine;

    public class ToolState : BaseState, IPlayerMovement, IAIMovement, IUpdatable
    {
        /// <summary>
        /// Supplies the gun and joystick objects, the linked-car hookup and the fuel transform used
        /// as a nav-mesh destination.
        /// </summary>
        [SerializeField] private Tools.FuelTool _tool;
        [SerializeField] protected float _visualFollowSpeedWithWaterGunOn = 10f;
        [SerializeField] private float _speed;
        [SerializeField] private float _hideWaterJetDelay = 1f;
        [SerializeField] private float _displayWaterJetDelay = 0.2f;

        private static readonly int FuelGun = Animator.StringToHash("FuelGun");

        /// <summary>
        /// Chooses the target speed in UpdateState (_speed when true, 0 when false) and blocks
        /// joystick steering while true.
        /// </summary>
        private bool _isLinkedToACar;

        public CarData.EFuelType FuelType { get; set; }

        public Transform FuelTransform => _tool.FuelTransform;

        public float HideWaterJetDelay => _hideWaterJetDelay;
        public float DisplayWaterJetDelay => _displayWaterJetDelay;

        public bool IsLinkedToACar => _isLinkedToACar;

        
        protected override void Awake()
        {
            base.Awake();
            
            // The gun stays hidden until EnterState or LinkToFuelTank shows it.
            _tool.Gun.SetActive(false);
        }

        public override void EnterState(float dt, CharacterStateBase fromState)
        {
            MyCharacter.CharacterAnimator.SetTrigger(FuelGun);
            _tool.Gun.SetActive(true);
            
            // Starts the state from rest, so no momentum carries over from the previous state.
            MyCharacter.Rigidbody.velocity = Vector3.zero;
        }

        public override void ExitState(float dt, CharacterStateBase toState)
        {
            _tool.Joystick.SetActive(false);
            _tool.Gun.SetActive(false);

            MyCharacter.Rigidbody.velocity = Vector3.zero;
        }

        public override void UpdateState(float dt)
        {
            if (MyCharacter.IsUsingNavMesh)
            {
                // The destination is refreshed every frame, so the agent keeps chasing the linked
                // car as it drives.
                MyCharacter.SetDestination(LinkedCar.transform.position);
                float currentVelocity = MyCharacter.NavMesh.velocity.magnitude;
                float targetVelocity = _isLinkedToACar ? _speed : 0;
                // Nothing is written once the agent is at the target speed.
                if (Mathf.Approximately(currentVelocity, targetVelocity))
                    return;

                // The step is capped at Acceleration * dt; from 3 toward 5 with acceleration 10
                // and dt 0.02, the step is 0.2, giving 3.2.
                currentVelocity = Mathf.MoveTowards(currentVelocity, targetVelocity, MyCharacter.PlayerController.Acceleration * dt);

                // The speed is applied along the agent's own facing, not along its path.
                MyCharacter.NavMesh.velocity = MyCharacter.NavMesh.transform.forward * currentVelocity;
            }
            else
            {
                float currentVelocity = MyCharacter.Rigidbody.velocity.magnitude;

                // currentVelocity is passed by ref, and the value left in it becomes the new body
                // speed.
                DalbeNix.Scripts.Runtime.AnimateUtility.AnimateValue(dt, ref currentVelocity, _isLinkedToACar ? _speed : 0, MyCharacter.PlayerController.Acceleration);

                MyCharacter.Rigidbody.velocity = MyCharacter.VisualTransform.forward * currentVelocity;

                Vector3 visualforward =
                    Vector3.Lerp(MyCharacter.VisualTransform.forward, MyCharacter.Rigidbody.velocity.normalized,
                                 _visualFollowSpeedWithWaterGunOn * dt);

                // A dot above 0.99 means the heading would change by under about 8 degrees, so the
                // write is skipped.
                if (Vector3.Dot(visualforward, MyCharacter.VisualTransform.forward.normalized) > 0.99f)
                    return;

                MyCharacter.VisualTransform.forward = visualforward;
            }
        }

        public void LinkToFuelTank(Car car)
        {
            _tool.Gun.SetActive(true);
            _tool.SetLinkedCar(car);
            // The character is made 2 units faster than the car at the moment of linking, so a car
            // at 10 gives 12; this value is not refreshed later.
            _speed = car.CarController.CurrentSpeed + 2;

            _isLinkedToACar = true;
        }

        public void UnlinkToFuelTank()
        {
            // Only the flag is cleared; the gun and the tool's linked car stay as set.
            _isLinkedToACar = false;
        }

        public void UpdateInput(Vector2 input)
        {
            if (!MyCharacter.IsUsingNavMesh && !_isLinkedToACar)
            {
                // The creep speed is the product of the z scales of the gun's first child and that
                // child's first child, so scales 2 and 0.5 give 1.
                float miniDistance = _tool.Gun.transform.GetChild(0).localScale.z * _tool.Gun.transform.GetChild(0).GetChild(0).localScale.z;
                MyCharacter.Rigidbody.velocity = MyCharacter.VisualTransform.forward * miniDistance;
                
                // When the input points almost straight behind, the heading is flipped at once,
                // because a lerp between opposite vectors would pass near zero length.
                if (Vector3.Dot(new Vector3(input.x, 0, input.y), MyCharacter.VisualTransform.forward) < -0.99f )
                {
                    MyCharacter.SetVisualRotation(MyCharacter.VisualTransform.forward * -1);
                    return;
                }
                
                if (input == Vector2.zero)
                    return;
                
                // This is about 1 for any input that passed the zero check, so the Lerp below
                // keeps it at 1 and the turn rate is about _visualFollowSpeedWithWaterGunOn *
                // Time.deltaTime.
                float inputNormalized = input.normalized.magnitude;

                inputNormalized = Mathf.Lerp(inputNormalized, 1, Time.deltaTime * inputNormalized);

                Vector3 visualforward = Vector3.Lerp(MyCharacter.VisualTransform.forward, new Vector3(input.x, 0, input.y), _visualFollowSpeedWithWaterGunOn * inputNormalized *Time.deltaTime);

                if (Vector3.Dot(visualforward, MyCharacter.VisualTransform.forward.normalized) > 0.99f)
                    return;
                
                MyCharacter.SetVisualRotation(visualforward);
            }
        }

        public void UpdateTarget(Vector3 target)
        {
            _speed = 15;
            // The destination is the tool's fuel transform, at a fixed speed of 15 that
            // LinkToFuelTank later overwrites.
            MyCharacter.SetDestination(_tool.FuelTransform.position);
        }
        

    }
}
