/*
 * Runs a character's water-jet state for washing a car. Each UpdateState reads the character's
 * current car as a WashingCarSpec. When that car reports the character on its spline path,
 * FollowSplineCar moves the body along the car's water-jet spline. Otherwise nav-mesh characters
 * walk to the linked car and stop within _waterJetDistanceMax to face it. Rigidbody characters
 * either run beside a moving nav-mesh car or are pushed toward the gun anchor. ExitState hands
 * back the gun and, if a spline is attached, ResetSplineController re-parents the controller,
 * switches the jet off and clears the car's path flag.
 */
namespace CAR.CharacterStates
{
    using DG.Tweening;
    using FluffyUnderware.Curvy.Controllers;
    using DalbeNix.CharacterController.Scripts.Runtime;
    using DalbeNix.PhysicMovement.SimpleMovement;
    using Tools;
    using Lofelt.NiceVibrations;
    using UnityEngine;

    public class WaterJetState : BaseState, IPlayerMovement, IAIMovement, IUpdatable
    {
        [SerializeField] private WaterJetTool _gun;
        [SerializeField] protected float _visualFollowSpeedWithWaterGunOn;
        [SerializeField] private float _carDistanceMax;
        [SerializeField] private float _waterJetDistanceMax;
        [SerializeField] private float _waterJetTargetSpeed;
        [SerializeField] private float _speed;
        [SerializeField] private float _hideWaterJetDelay = 1f;
        [SerializeField] private float _displayWaterJetDelay = 0.2f;
        /// <summary>
        /// While following, this controller is detached from the character; ResetSplineController
        /// parents it back under the rigidbody.
        /// </summary>
        [SerializeField, Space(20)] private SplineController _splineController;
        [SerializeField] private float _splineFollowSpeed = 1;
        
        private static readonly int WaterGun = Animator.StringToHash("WaterGun");
        private Vector3 _currentCarTangent;
        private Transform _followTransform;
        /// <summary>
        /// Reassigned every UpdateState and null when the current car is not a WashingCarSpec;
        /// ResetSplineController, called from ExitState, uses whatever the last update left here.
        /// </summary>
        private WashingCarSpec _washingCarSpec;
        
        public float HideWaterJetDelay => _hideWaterJetDelay;
        public float DisplayWaterJetDelay => _displayWaterJetDelay;

        public override Transform ToolTransform => _gun.Gun.transform;

        protected override void Awake()
        {
            base.Awake();
            // Created once per Awake and kept for every later entry.
            _followTransform = new GameObject().transform;

            _gun.Gun.SetActive(false);
            _gun.Anchor.SetActive(false);   
        }

        private void FollowSplineCar(float dt)
        {
            // Unity's bool check also catches a follow transform that has been destroyed.
            if (!_followTransform)
                return;

            // The state's spline controller runs along the car's water-jet spline and the
            // character follows it, jet on.
            if (_splineController.Spline != _washingCarSpec.WaterJetSpline)
            {
                // On the first frame on a new spline, the controller is given to the car spec and
                // restarted at position 0. It is unparented so that the character's movement
                // cannot drag the point it is following.
                _washingCarSpec.splineController = _splineController;
                _splineController.Spline = _washingCarSpec.WaterJetSpline;
                _splineController.Speed = _splineFollowSpeed;
                _splineController.Position = 0;
                _splineController.Transform.parent = null;
                _gun.TurnOn(true);
            }

            _followTransform.position = _splineController.Transform.position;

            Vector3 dir = _followTransform.position - MyCharacter.Rigidbody.transform.position;
            dir.y = 0;

            float dist = dir.magnitude;

            // normalized * dist is just the flat offset, so the speed scales with distance; 2
            // units away with dt 0.02 gives 0.2 units per second, slowing as the gap closes.
            MyCharacter.Rigidbody.velocity = dir.normalized * dist * dt * 5;

            _gun.Gun.transform.position = MyCharacter.Rigidbody.transform.position;

            // The nearest point on the spline to the character is turned into a distance and
            // stored on the car. The flattened tangent at that distance then levels the gun and
            // the visual along the path.
            _washingCarSpec.currentSplineDistance = _washingCarSpec.splineController.TFtoDistance(
                _washingCarSpec.splineController.Spline.GetNearestPointTF(MyCharacter.Rigidbody.transform.position));
            Vector3 currentTangent =
                _washingCarSpec.splineController.InterpolateTangentByDistance(_washingCarSpec.currentSplineDistance);
            currentTangent.y = 0;
            _gun.Gun.transform.forward = currentTangent;
            MyCharacter.VisualTransform.forward = currentTangent;
        }

        public override void EnterState(float dt, CharacterStateBase fromState)
        {
            // Both entry and exit restore the inherited rotate speed.
            currentRotateSpeed = _rotateSpeed;
            MyCharacter.ToolGiver.TakeWaterGun();
        }

        public override void ExitState(float dt, CharacterStateBase toState)
        {
            currentRotateSpeed = _rotateSpeed;
            MyCharacter.ToolGiver.ReleaseWaterGun();

            _gun.Gun.SetActive(false);

            // Kills any DOTween tweens targeting the character.
            MyCharacter.DOKill();
            // A reset is only needed while a spline is attached, since ResetSplineController
            // dereferences the car spec.
            if (_splineController.Spline != null)
                ResetSplineController();
        }

        private void ResetSplineController()
        {
            _splineController.Transform.parent = MyCharacter.Rigidbody.transform;
            // Marks the car's path distance as the full spline length.
            _washingCarSpec.currentSplineDistance = _washingCarSpec.splineController.CalculateLength;
            _splineController.Transform.position = Vector3.zero;
            _splineController.Spline = null;
            _gun.TurnOn(false);
            // The path's pull on the body ends with it.
            MyCharacter.Rigidbody.velocity = Vector3.zero;
            _washingCarSpec.IsCharacterOnSplinePath = false;
        }

        public override void UpdateState(float dt)
        {
            // The car the character joined hands itself over as its current car.
            _washingCarSpec = _character.CurrentCar as WashingCarSpec;

            // Spline following takes priority over every other movement mode.
            if (_washingCarSpec != null && _washingCarSpec.IsCharacterOnSplinePath)
            {
                FollowSplineCar(dt);
                return;
            }

            if (MyCharacter.IsUsingNavMesh)
            {
                MyCharacter.SetDestination(LinkedCar.transform.position);

                // The agent keeps accelerating toward TargetSpeed while it has no path or is
                // farther than _waterJetDistanceMax from the car.
                if (!MyCharacter.NavMesh.hasPath || MyCharacter.NavMesh.remainingDistance > _waterJetDistanceMax)
                {
                    float currentVelocity = MyCharacter.NavMesh.velocity.magnitude;
                    float finalVelocity = MyCharacter.PlayerController.TargetSpeed;

                    currentVelocity = Mathf.MoveTowards(currentVelocity, finalVelocity, MyCharacter.PlayerController.Acceleration * dt);

                    MyCharacter.NavMesh.velocity = MyCharacter.NavMesh.transform.forward * currentVelocity;
                    return;
                }
            
                // Within range, the agent stops while the anchor and visual turn toward the car.
                _gun.Anchor.transform.LookAt(LinkedCar.transform);

                MyCharacter.NavMesh.velocity = Vector3.zero;


                MyCharacter.VisualTransform.forward =
                Vector3.Slerp(MyCharacter.VisualTransform.forward, (LinkedCar.transform.position - MyCharacter.VisualTransform.position).normalized, _visualFollowSpeedWithWaterGunOn * dt);

                return;
            }
            
            // Awake hid the anchor; it is shown on the first rigidbody-branch update and left
            // active.
            if (!_gun.Anchor.activeSelf)
            {
                _gun.Anchor.SetActive(true);
            }

            // Inherited movement runs only while gameplay is Ongoing.
            if (GameManager.Instance.GameplayState == EGameplayState.Ongoing)
                UpdateMovement(dt);

            // A nav-mesh car that is moving makes the character run alongside it at
            // _waterJetTargetSpeed instead of being pulled to the anchor.
            if (LinkedCar != null && LinkedCar.IsUsingNavMesh && LinkedCar.CarController.IsMoving)
            {
                DalbeNix.Scripts.Runtime.AnimateUtility.AnimateValue(dt, ref _speed, _waterJetTargetSpeed);

                MyCharacter.Rigidbody.velocity = MyCharacter.VisualTransform.forward * _speed;

                Vector3 visualforward =
                    Vector3.Slerp(MyCharacter.VisualTransform.forward, MyCharacter.Rigidbody.velocity.normalized,
                                  _visualFollowSpeedWithWaterGunOn * dt);

                // Turns that would barely change the heading are skipped; the gun and anchor below
                // follow the car either way.
                if (Vector3.Dot(visualforward, MyCharacter.VisualTransform.forward.normalized) <= 0.99f)
                    MyCharacter.VisualTransform.forward = visualforward;
                
                _gun.Gun.transform.forward = MyCharacter.VisualTransform.forward;
                
                // The anchor closes a fixed share of its gap to the car each frame; with a follow
                // speed of 10 and dt 0.02, that is 0.2 of the gap.
                _gun.Anchor.transform.position =
                    Vector3.Lerp(_gun.Anchor.transform.position, LinkedCar.CarController.CachedTransform.position, _visualFollowSpeedWithWaterGunOn * dt);
                
                _gun.Anchor.transform.forward = _gun.Gun.transform.forward;
                
                return;
            }
            
            

            // The offset is flattened so that the facing and the push below stay horizontal.
            Vector3 offset = _gun.Anchor.transform.position - MyCharacter.CachedTransform.position;
            offset.y = 0;

            MyCharacter.VisualTransform.forward =
                Vector3.Slerp(MyCharacter.VisualTransform.forward, offset.normalized, _visualFollowSpeedWithWaterGunOn * dt);
            

            float distance = Mathf.Abs(Vector3.Distance(MyCharacter.VisualTransform.position, _gun.Anchor.transform.position));
            // Within 0.05 units of the anchor, the character snaps to face it and stops, instead
            // of overshooting under the force.
            if (distance < 0.05f)
            {
                MyCharacter.VisualTransform.forward = offset.normalized;
                MyCharacter.Rigidbody.velocity = Vector3.zero;
                return;
            }

            // The force always has magnitude Acceleration whatever the distance, and AddForce
            // applies it in the default Force mode.
            Vector3 force = offset.normalized * MyCharacter.PlayerController.Acceleration;

            MyCharacter.Rigidbody.AddForce(force);
        }

        public void UpdateInput(Vector2 input)
        {
            // Only stores the joystick input and its flat direction; this method moves nothing
            // itself.
            _input = input;
            _direction = new Vector3(input.x, 0, input.y);
        }

        public void UpdateTarget(Vector3 target)
        {
        }
    }
}
