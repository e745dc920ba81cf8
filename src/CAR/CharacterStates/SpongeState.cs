/*
 * Runs the washing phase. The sponge is shown only while this state is active, and while a car is
 * linked its follow transform is steered over the car by drag input. LinkCar points the spline
 * controller at the car's spline and tweens _progress toward the exit threshold. UpdateState
 * treats the spline's end as full progress and refreshes the link flag. UpdateInput unlinks once
 * progress is enough and the input points away from the car's path. EnterState and ExitState add
 * and remove the DragWash handlers and toggle the soap animation, and ExitState reports the car
 * when progress reached the threshold.
 */
using CAR.Managers;
using FluffyUnderware.Curvy.Controllers;
using DalbeNix.CharacterController.Scripts.Runtime;
using DalbeNix.PhysicMovement.SimpleMovement;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.AI;
using CAR.Tools;
using Ticket;
using DG.Tweening;
using Lofelt.NiceVibrations;
using PaintIn3D;
using HapticPatterns = KetchappAdventure.Runtime.Utility.HapticPatterns;
using SharedManager = CAR.Managers.SharedManager;

namespace CAR.CharacterStates
{
    public class SpongeState : BaseState, IPlayerMovement, IAIMovement
    {
        [SerializeField] private SpongeTool _sponge;
        
        [SerializeField] private SplineController _splineController;
        
        [SerializeField] private float _splineFollowSpeed;
        
        /// <summary>
        /// _progress must reach this for ExitState to report the car done.
        /// </summary>
        [SerializeField] [Range(0, 1)] private float _exitThreshold;
        [SerializeField] private float _hideSpongeDelay;
        [SerializeField] private float _displaySpongeDelay;

        private static readonly int Soap = Animator.StringToHash("Soap");

        #region Animator
        

        private static readonly int LinkToACar = Animator.StringToHash("LinkToACar");
        #endregion

        private Vector3 _currentCarTangent;

        private Vector2 _lastIntput;

        public bool IsLinkedToCar => _isLinkedToACar;

        private bool _isLinkedToACar;

        /// <summary>
        /// Driven by the tween started in LinkCar and forced to 1 at the spline's end. UpdateInput
        /// and ExitState both compare it with _exitThreshold.
        /// </summary>
        private float _progress;
        /// <summary>
        /// Dot of the turned car tangent and the last input; a negative value means the input
        /// points against the car's path.
        /// </summary>
        private float _dotDirection;
        private float _dotExit;

        public float HideSpongeDelay => _hideSpongeDelay;

        public float DisplaySpongeDelay => _displaySpongeDelay;

        public MovementDirection MovementDirection => _splineController.MovementDirection;

        public override Transform ToolTransform => null;

        private float _dt;
        /// <summary>
        /// Null until LinkCar takes it from the sponge; FollowSplineCar and Wash both dereference
        /// it, so a car must be linked before either runs.
        /// </summary>
        Transform _followTransform;

        /// <summary>
        /// Maps the flag to the animator's Soap integer: 1 for on, 0 for off.
        /// </summary>
        public void SetSoapAnimation(bool value)
        {
            _animator.SetInteger(Soap, value ? 1 : 0);
        }

        /// <summary>
        /// Notifies the menu and ticket managers, plays haptics, starts the progress tween and
        /// attaches the spline controller to the car's follow spline from its start. The sponge's
        /// follow transform is then detached so it moves in world space.
        /// </summary>
        public void LinkCar(Car car)
        {
            DalbeNix.Menus.MenuManager.Instance.OnDragPanePainting();
            TicketManager.GetCarPaint();
            HapticPatterns.PlayEmphasis();

            // Drives _progress toward _exitThreshold over the spin duration while the car is
            // linked.
            DOTween.To(() => _progress, x => _progress = x, _exitThreshold, GameManager.SpinDuration);

            DalbeNix.VibrationManager.VibrationManager.Instance.Vibrate(Lofelt.NiceVibrations.HapticPatterns.PresetType.HeavyImpact);

            _splineController.SplineRoot = car.FollowSplineTransform.gameObject;

            _splineController.Position = 0;

            // Resets the per-car counters so each car starts from zero.
            _progress = 0;
            _dotDirection = 0;
            _dotExit = 0;

            _isLinkedToACar = true;

            _followTransform = _sponge.FollowTransform;
            _followTransform.parent = null;
            _sponge.OnClose();
        }

        /// <summary>
        /// Returns the follow point to the sponge, as its child at the sponge's position. Clearing
        /// SplineRoot stops UpdateState from marking the car as linked again.
        /// </summary>
        public void UnlinkCar()
        {
            _splineController.SplineRoot = null;
            _followTransform.position = _sponge.transform.position;
            _followTransform.localRotation = Quaternion.identity;
            _followTransform.SetParent(_sponge.transform);
            _isLinkedToACar = false;
        }

        /// <summary>
        /// Places the follow point from the camera position and the spline controller's axes, then
        /// steps it by the drag direction turned -45° and by the camera's yaw, scaled by frame time
        /// and spline speed. Example: with Speed 3 and _dt 0.02, a unit direction moves it 0.06
        /// units. It is subscribed after Wash, so it starts from the position Wash left.
        /// </summary>
        private void FollowSplineCar(Vector3 direction)
        {
            // In play mode this state's transform is pinned to the world origin with no rotation,
            // so the final LookAt aims at the origin.
            if (Application.isPlaying)
            {
                transform.position = Vector3.zero;
                transform.rotation = Quaternion.identity;
            }

            Transform cameraTransform = Camera.main.transform;
            float cameraTransformYRotation = cameraTransform.eulerAngles.y;

            _lastIntput = new Vector2(direction.x, direction.z);
            Vector3 right = _splineController.transform.right;
            Vector3 forward = _splineController.transform.forward;
            // Each axis term uses the gap between the camera and the follow point's previous
            // position, less 5 units, so the result depends on where the last call left the point.
            _followTransform.position = Camera.main.transform.position +
                      right *
                      ((Camera.main.transform.position.x - _followTransform.position.x) -
                       5f) +
                      forward *
                      ((Camera.main.transform.position.z - _followTransform.position.z) -
                       5f);
            Quaternion cameraYaw = Quaternion.Euler(0, cameraTransformYRotation, 0);

            Vector3 moveDirection = Quaternion.Euler(0, -45, 0) * direction;
            moveDirection = cameraYaw * moveDirection;


            _followTransform.position = _followTransform.position + moveDirection * (_dt * _splineController.Speed);
            _followTransform.LookAt(transform);
        }

        /// <summary>
        /// Places the follow point the same way as FollowSplineCar, but with this state's right
        /// axis and world forward, and moves it by _splineFollowSpeed per call with no frame time.
        /// </summary>
        private void Wash(Vector3 direction)
        {
            if (Application.isPlaying)
            {
                transform.position = Vector3.zero;
                transform.rotation = Quaternion.identity;
            }

            Transform cameraTransform = Camera.main.transform;
            float cameraTransformYRotation = cameraTransform.eulerAngles.y;

            _lastIntput = new Vector2(direction.x, direction.z);
            Vector3 right = transform.right;
            _followTransform.position = Camera.main.transform.position +
                      right *
                      ((Camera.main.transform.position.x - _followTransform.position.x) -
                       5f) +
                      Vector3.forward *
                      ((Camera.main.transform.position.z - _followTransform.position.z) -
                       5f);

            Quaternion cameraYaw = Quaternion.Euler(0, cameraTransformYRotation, 0);

            Vector3 moveDirection = Quaternion.Euler(0, -45, 0) * direction;
            moveDirection = cameraYaw * moveDirection;


            _followTransform.position = _followTransform.position + moveDirection * _splineFollowSpeed;
            _followTransform.LookAt(transform);
        }

        protected override void Awake()
        {
            base.Awake();
            _splineController.RelocateTransformOnSplint += FollowSplineCar;
            // The sponge, and its collider, are out only while held.
            _sponge.SetActive(false);
        }

        /// <summary>
        /// Shows the sponge at its local origin, starts the soap animation and takes manual control
        /// of the spline. Wash is attached before FollowSplineCar, so it runs first on each drag.
        /// </summary>
        public override void EnterState(float dt, CharacterStateBase fromState)
        {
            base.EnterState(dt, fromState);
            _animator.SetInteger(Soap, 1);
            _sponge.SetActive(true);
            _sponge.transform.localPosition = Vector3.zero;
            _splineController.ManualControl = true;

            SharedManager.Instance.DragWash += Wash;
            SharedManager.Instance.DragWash += FollowSplineCar;
        }

        /// <summary>
        /// Detaches both drag handlers added in EnterState. Entering twice without an exit in
        /// between would attach them twice.
        /// </summary>
        public override void ExitState(float dt, CharacterStateBase toState)
        {
            base.ExitState(dt, toState);
            SharedManager.Instance.DragWash -= Wash;
            SharedManager.Instance.DragWash -= FollowSplineCar;

            TicketManager.EndCarPainting();

            // The spline is rewound, and the sponge and its follow point are put back at their
            // local origins before the sponge is hidden.
            _splineController.Position = 0;
            _sponge.transform.localPosition = Vector3.zero;
            _sponge.transform.localRotation = Quaternion.identity;
            _sponge.FollowTransform.localPosition = Vector3.zero;
            _sponge.FollowTransform.localRotation = Quaternion.identity;

            _animator.SetInteger(Soap, 0);
            _sponge.SetActive(false);

            // Reports the job only when progress reached the threshold.
            if (_progress >= _exitThreshold)
            {
                TicketManager.CarPainted();
            }
        }

        public override void UpdateState(float dt)
        {
            // Stored for FollowSplineCar, which is driven by events that carry no frame time.
            _dt = dt;
            base.UpdateState(dt);
            // Reaching the spline's end counts as finished, whatever the tween has reached.
            if (_splineController.Position == 1) _progress = 1;
            if (GameManager.Instance.GameplayState == EGameplayState.Ongoing)
                UpdateMovement(dt);

            // Recomputed each frame from SplineRoot, which LinkCar sets and UnlinkCar clears.
            _isLinkedToACar = _splineController != null && _splineController.SplineRoot != null;
        }

        /// <summary>
        /// Example: a turned tangent of (0.71, 0.71) and an input of (0, -1) give a dot of -0.71,
        /// which unlinks the car once progress has reached the threshold.
        /// </summary>
        public void UpdateInput(Vector2 input)
        {
            _lastIntput = input;
            _direction = new Vector3(input.x, 0, input.y);
            // Only a sponge linked to a car follows its path.
            if (!_isLinkedToACar) return;

            _currentCarTangent = _splineController.GetTangentPositionByDistance(_splineController.AbsolutePosition);
            _currentCarTangent.Normalize();
            _currentCarTangent = Quaternion.Euler(0, -45, 0) * _currentCarTangent;

            _dotDirection = Vector2.Dot(new Vector2(_currentCarTangent.x, _currentCarTangent.z),
                new Vector2(_lastIntput.x, _lastIntput.y));

            // Going backward flips the sign. With any progress the dot is forced to -1, so enough
            // progress always unlinks on a backward run.
            if (_splineController.MovementDirection == MovementDirection.Backward)
            {
                _dotDirection = -_dotDirection;
                if (_progress > 0) _dotDirection = -1;
            }

            if (_progress >= _exitThreshold && _dotDirection < 0) // exit car
            {
                UnlinkCar();
            }
        }

        public void UpdateTarget(Vector3 target)
        {
        }
    }
}
