using UnityEngine;

namespace CAR
{
    // CarSpec is base class for all processes in the game
    public abstract class CarSpec : MonoBehaviour
    {
        [SerializeField] private Transform _targetPosition;
        /// <summary>
        /// Subclasses set these two flags themselves; outside code can only read them.
        /// </summary>
        protected bool _isUsed;
        protected bool _isDone;

        public Transform TargetPosition => _targetPosition;
        public Car Car { get; protected set; }
        public bool IsUsed => _isUsed;
        public bool IsDone => _isDone;

        public virtual void Init(Car car)
        {
            Car = car;
            car.ParkedEvent += OnCarParked;
            car.ExitEvent += OnCarExit;
        }

        // CarSpec specific logic
        // It can be different for all specs in the game
        protected abstract void OnCarParked(Lane lane);

        // Callback when car exit to the station and next spec
        protected abstract void OnCarExit();
    }
}
