/*
 * Runs the paint-gun phase. While a car is linked, a follow transform taken from the gun is
 * steered over the car by drag input. Progress toward an exit threshold decides whether the job is
 * reported on exit. LinkCar points the spline controller at the car's spline and starts a tween on
 * _progress. UpdateState treats the spline's end as full progress and refreshes the link flag.
 * UpdateInput unlinks once progress is enough and the input points away from the car's path.
 * EnterState and ExitState add and remove the drag handlers, so they must be called in pairs.
 */
using CAR.Managers;
using CAR.Tools;
using DG.Tweening;
using FluffyUnderware.Curvy.Controllers;
using DalbeNix.CharacterController.Scripts.Runtime;
using DalbeNix.PhysicMovement.SimpleMovement;
using Lofelt.NiceVibrations;
using PaintIn3D;
using Ticket;
using UnityEngine;
using HapticPatterns = KetchappAdventure.Runtime.Utility.HapticPatterns;
using SharedManager = CAR.Managers.SharedManager;

namespace CAR.CharacterStates
{
    public class PaintGunState : BaseState, IPlayerMovement, IAIMovement
    {
        [SerializeField] private PaintGunTool _paintGun;
        [SerializeField] private SplineController _splineController;
        /// <summary>
        /// Used by Paint as a distance per call, with no frame time applied.
        /// </summary>
        [SerializeField] private float _splineFollowSpeed;

        /// <summary>
        /// _progress must reach this to count the job as done. Kept in 0..1 because
        /// reaching the end of the spline forces progress to 1.
        /// </summary>
        [SerializeField] [Range(0, 1)] private float _exitThreshold;

        private static readonly int GunPainter = Animator.StringToHash("gunPainter");

        #region Animator
        

        private static readonly int LinkToACar = Animator.StringToHash("LinkToACar");
        #endregion

        /// <summary>
        /// The car path's tangent at the controller's position, normalized and turned by the same
        /// -45° yaw that the drag handlers apply to input.
        /// </summary>
        private Vector3 _currentCarTangent;
        
        private Vector2 _lastIntput;
        private bool _isLinkedToACar;
        
        private float _progress;
        /// <summary>
        /// Dot of the turned tangent and the last input; a negative value means the input points
        /// against the car's path, which unlinks the car once progress is enough.
        /// </summary>
        private float _dotDirection;
        private float _dotExit;

        public override Transform ToolTransform => null;
        public bool IsLinkedToCar => _isLinkedToACar;
        public CarData.EPaintType Color => _paintGun.Color;
        public MovementDirection MovementDirection => _splineController.MovementDirection;
        private float _dt;
        /// <summary>
        /// Null until the first LinkCar takes it from the gun; FollowSplineCar and Paint both
        /// dereference it, so a car must be linked before either runs.
        /// </summary>
        Transform _followTransform;

        /// <summary>
        /// Rebuilds the follow point's position from the camera and the spline controller's right
        /// and forward axes, then steps it along the drag direction, scaled by frame time and
        /// spline speed. Example: with Speed 4 and _dt 0.02, a unit direction moves it 0.08 units.
        /// On each drag it runs after Paint, because it was subscribed second, and starts from the
        /// position Paint left.
        /// </summary>
        private void FollowSplineCar(Vector3 direction)
        {
            // In play mode this state's transform is pinned to the world origin with no rotation,
            // so the LookAt at the end aims at the origin.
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

            // Input is turned -45° about Y and then by the camera's yaw, so drag directions are
            // taken relative to the view.
            Vector3 moveDirection = Quaternion.Euler(0, -45, 0) * direction;
            moveDirection = cameraYaw * moveDirection;


            _followTransform.position = _followTransform.position + moveDirection * (_dt * _splineController.Speed);
            _followTransform.LookAt(transform);
        }

        /// <summary>
        /// Places the follow point the same way as FollowSplineCar, but with this state's right
        /// axis and world forward, and moves it by _splineFollowSpeed per call rather than per unit
        /// of time.
        /// </summary>
        private void Paint(Vector3 direction)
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

        public void SetSoapAnimation(bool value)
        {
        }

        /// <summary>
        /// Notifies the menu and ticket managers, plays haptics, starts the progress tween and
        /// attaches the spline controller to the car's follow spline from its start. The gun's
        /// follow transform is then detached so it moves in world space.
        /// </summary>
        public void LinkCar(Car car)
        {
            DalbeNix.Menus.MenuManager.Instance.OnDragPanePainting();
            TicketManager.GetCarPaint();

            HapticPatterns.PlayEmphasis();

            // Drives _progress toward _exitThreshold over the spin duration, so progress builds up
            // while the car is linked.
            DOTween.To(() => _progress, x => _progress = x, _exitThreshold, GameManager.SpinDuration);

            DalbeNix.VibrationManager.VibrationManager.Instance.Vibrate(Lofelt.NiceVibrations.HapticPatterns.PresetType.HeavyImpact);

            // SetSplineRoot is what UpdateState reads to keep _isLinkedToACar true.
            _splineController.SplineRoot = car.FollowSplineTransform.gameObject;

            _splineController.Position = 0;

            // Resets the per-car counters so each new car starts from zero.
            _progress = 0;
            _dotDirection = 0;
            _dotExit = 0;

            _isLinkedToACar = true;

            _followTransform = _paintGun.FollowTransform;
            // Unparenting keeps the follow point's world position while the character and gun
            // move.
            _followTransform.parent = null;
            _paintGun.OnClose();
        }

        /// <summary>
        /// Reverses LinkCar: the follow point goes back to this state's position as its child.
        /// Clearing SplineRoot stops UpdateState from setting the link flag back to true.
        /// </summary>
        public void UnlinkCar(bool updateBool = true)
        {
            _splineController.SplineRoot = null;
            _followTransform.position = transform.position;
            _followTransform.localRotation = Quaternion.identity;
            _followTransform.SetParent(transform);
            _isLinkedToACar = false;
        }

        /// <summary>
        /// The relocation handler stays attached for the object's whole lifetime, whether or not
        /// this state is current.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _splineController.RelocateTransformOnSplint += FollowSplineCar;
        }

        public void SetColor(CarData.EPaintType paintColor)
        {
            _paintGun.SetColor(paintColor);
        }

        /// <summary>
        /// Takes manual control of the spline controller, arms the gun and painter, and attaches
        /// both drag handlers. Paint is added first, so it runs before FollowSplineCar on each
        /// drag.
        /// </summary>
        public override void EnterState(float dt, CharacterStateBase fromState)
        {
            base.EnterState(dt, fromState);

            _splineController.ManualControl = true;
            
            _paintGun.SetState(1);
            _character.Painter.enabled = true;
            _animator.SetInteger(GunPainter, 1);

            SharedManager.Instance.DragPaint += Paint;
            SharedManager.Instance.DragPaint += FollowSplineCar;
        }

        /// <summary>
        /// Detaches the drag handlers, closes the ticket's painting step and rewinds the spline.
        /// The progress test below then decides between putting the gun away and reopening it.
        /// </summary>
        public override void ExitState(float dt, CharacterStateBase toState)
        {
            base.ExitState(dt, toState);
            SharedManager.Instance.DragPaint -= Paint;
            SharedManager.Instance.DragPaint -= FollowSplineCar;


            TicketManager.EndCarPainting();

            _splineController.Position = 0;

            // Finished jobs are reported and the gun put away. Otherwise the gun is reopened for
            // another try.
            if (_progress >= _exitThreshold)
            {
                TicketManager.CarPainted();
                _paintGun.SetState(0);
            }
            else
            {
                _paintGun.OnStart();
            }
        }

        public override void UpdateState(float dt)
        {
            // Stored for FollowSplineCar, which is called from events that carry no frame time.
            _dt = dt;
            base.UpdateState(dt);
            // Reaching the spline's end counts as finishing, whatever the tween has reached. A
            // value of 1 meets any threshold in the 0..1 range.
            if (_splineController.Position == 1) _progress = 1;
            if (GameManager.Instance.GameplayState == EGameplayState.Ongoing)
                UpdateMovement(dt);

            // Recomputed every frame from SplineRoot, so LinkCar and UnlinkCar effectively set the
            // flag through the spline controller.
            _isLinkedToACar = _splineController != null && _splineController.SplineRoot != null;
        }


        /// <summary>
        /// Stores the input as a ground-plane movement direction, then compares it with the car's
        /// path to decide whether to unlink. Example: a turned tangent of (0.71, 0.71) and an input
        /// of (-1, 0) give a dot of -0.71, so once progress has reached the threshold the car is
        /// released.
        /// </summary>
        public void UpdateInput(Vector2 input)
        {
            _lastIntput = input;
            _direction = new Vector3(input.x, 0, input.y);

            _currentCarTangent = _splineController.GetTangentPositionByDistance(_splineController.AbsolutePosition);
            _currentCarTangent.Normalize();
            _currentCarTangent = Quaternion.Euler(0, -45, 0) * _currentCarTangent;

            _dotDirection = Vector2.Dot(new Vector2(_currentCarTangent.x, _currentCarTangent.z),
                new Vector2(_lastIntput.x, _lastIntput.y));

            // Going backward flips the sign. Once any progress exists, the dot is forced to -1, so
            // with enough progress a backward run always unlinks.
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

        /// <summary>
        /// Uses the given vector directly as the movement direction, without the car-path checks
        /// that UpdateInput makes.
        /// </summary>
        public void UpdateTarget(Vector3 target)
        {
            _direction = target;
        }
    }
}
