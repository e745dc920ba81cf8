/*
 * Moves a car along a Road's spline, measured by distance travelled. StartMove sets the road,
 * resets Distance to zero, takes the spline length, stores a callback and turns movement on. Each
 * Update then advances Distance unless the nearest car ahead on the same road is within
 * DistanceBetweenCars, and it smooth-damps position and facing toward the spline point and
 * tangent. On reaching Length the car stops and raises EndReachedEvent, then OnLastPointReached,
 * then the stored callback. StopMove halts the car without raising those.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CAR
{
    [RequireComponent(typeof(Rigidbody))]
    public class CarSplineController : MonoBehaviour
    {
        [field: SerializeField] public float Speed { get; set; }
        /// <summary>
        /// StartMove overwrites this with the spline length, and Distance is clamped to it.
        /// </summary>
        [field: SerializeField] public float Length { get; set; }
        [field: SerializeField] public float SmoothDuration { get; set; }

        [field: SerializeField] public Road Road { get; private set; }
        /// <summary>
        /// Other controllers read this value to keep their spacing.
        /// </summary>
        [field: SerializeField] public float Distance { get; private set; }

        /// <summary>
        /// Measured as distance along the spline, not in world space.
        /// </summary>
        public float DistanceBetweenCars { get; set; }

        private bool IsMoving { get; set; }
        public Car Car => _car;

        public event System.Action<CarSplineController> EndReachedEvent;
        public event System.Action<CarSplineController> OnLastPointReached;

        public UnityAction<Car> OnExitStation;

        private Car _car;

        private Transform _transform;

        private Vector3 _positionToFollow;
        /// <summary>
        /// SmoothDamp carries this velocity from frame to frame through ref, and the car relies on
        /// it for continuous motion.
        /// </summary>
        private Vector3 _currentPositionVelocity;

        private Vector3 _rotationToFollow;
        private Vector3 _currentRotationVelocity;

        private System.Action<CarSplineController> _onEndReachedCallback;

        private List<CarSplineController> _carSplineControllers;
        private CarSplineController _nearestCar;
        private float _endReachedTime;

        private void Awake()
        {
            _car = GetComponent<Car>();
            _transform = transform;
        }

        /// <summary>
        /// Calling this again restarts from the beginning of the new road; the smoothing velocities
        /// are kept, so the move from the current transform stays smooth.
        /// </summary>
        public void StartMove(Road road, System.Action<CarSplineController> onEndReachedCallback)
        {
            Road = road;
            Distance = 0f;
            Length = road.Spline.Length;
            _onEndReachedCallback = onEndReachedCallback;
            IsMoving = true;
        }

        private void Update()
        {
            if (!IsMoving)
                return;

            // The car advances at its speed unless the car ahead on the same road is too close.
            _nearestCar = GetNearestCar();
            // Example: the car ahead is at 10, this car at 7, with a gap of 2 allowed; 3 > 2, so
            // the car advances by Speed*deltaTime (5*0.02 = 0.1). At a gap of 1.5 it holds this
            // frame. Min clamps Distance to Length so that the end check below is exact.
            if (_nearestCar == null || _nearestCar.Distance - Distance > DistanceBetweenCars)
                Distance = Mathf.Min(Distance + Speed * Time.deltaTime, Length);

            // The target is refreshed even when the car is held, so the transform keeps damping
            // toward it.
            _positionToFollow = Road.Spline.InterpolateByDistance(Distance);
            _rotationToFollow = Road.Spline.InterpolateTangentByDistance(Distance);
            _transform.position = Vector3.SmoothDamp(_transform.position, _positionToFollow, ref _currentPositionVelocity, SmoothDuration);
            _transform.forward = Vector3.SmoothDamp(_transform.forward, _rotationToFollow, ref _currentRotationVelocity, SmoothDuration);

            // Because of the clamp, Distance equals Length exactly at the end. IsMoving is cleared
            // first, so the end sequence runs once per StartMove, and damping stops here, possibly
            // short of the final point.
            if (Distance < Length)
                return;

            IsMoving = false;
            _endReachedTime = Time.time;
            EndReachedEvent?.Invoke(this);
            OnLastPointReached?.Invoke(this);
            _onEndReachedCallback?.Invoke(this);
        }

        private CarSplineController GetNearestCar()
        {
            CarSplineController nearestCar = null;
            // Scans every active controller each frame. A car never counts as ahead of itself, and
            // neither does a car at exactly the same Distance.
            foreach (CarSplineController carSplineController in FindObjectsOfType<CarSplineController>())
            {
                if (carSplineController.Road == Road && carSplineController.Distance > Distance &&
                    (nearestCar == null || carSplineController.Distance < nearestCar.Distance))
                    nearestCar = carSplineController;
            }

            return nearestCar;
        }

        public void SetSpeed(float speed)
        {
            // Takes effect on the next Update; a speed of zero stops progress but never raises the
            // end events.
            Speed = speed;
        }

        public void StopMove()
        {
            // Keeps Distance, but resuming needs StartMove, which resets it to zero.
            IsMoving = false;
        }
    }
}
