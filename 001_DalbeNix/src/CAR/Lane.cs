using System;
using System.Collections;
using System.Collections.Generic;
using CAR.Tools;
using DalbeNix.AudioManager;
using DalbeNix.IncremenTool;
using DalbeNix.UnlockZone;
using DalbeNix.Vault;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Vault = DalbeNix.Vault.Vault;

namespace CAR
{
    /// <summary>
    /// The collider is required so the component can always find one on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class Lane : MonoBehaviour
    {
        public event Action<Car> CarUpdatedEvent;
        public event Action<Lane, bool> ActiveLaneEvent;

        #region Fields

        [SerializeField] protected Station _station = default;
        [SerializeField] private Transform _pos = default;
        [SerializeField, Space] private Road _frontRoad = default;
        [SerializeField] private Road _insideRoad = default;
        [SerializeField] private Road _backRoad = default;
        [SerializeField, Space] private ToolBench[] _characterToolBenches = default;
        [SerializeField, Space] private TraficLight _traficLight = default;
        [SerializeField, Space] private VaultStack _moneyDroppedStack = default;
        [SerializeField, Space] private ExitWall _exitWall = default;
        [SerializeField, Space] private ParticleSystem _pufFX = default;
        [SerializeField, Space] private int _maxWaitingCars = default;
        [SerializeField, Space] protected Currency _currencyType = default;
        [SerializeField] private IncrementalStat _revenueStat = default;
        [SerializeField] private UnlockZone _revenueZone = default;
        [SerializeField] private TextMeshProUGUI _revenueDisplay = default;
        [SerializeField] private Vault.Account _account = default;
        [SerializeField] private float _moneyDropDuration = default;
        [SerializeField] private SplineMeshInstantiator _precomputedSplineMesh = default;
        [SerializeField] private Color _color = default;
        /// <summary>
        /// The sides of the parked car that the lane's right-hand benches reach.
        /// </summary>
        [SerializeField, Space] private bool _rightCanAccessFrontCar = default;
        [SerializeField] private bool _rightCanAccessSideFrontCar = default;
        [SerializeField] private bool _rightCanAccessSideBackCar = default;
        [SerializeField] private bool _rightCanAccessBackCar = default;

        [SerializeField, Space]
        protected UnlockZone _workerZone = default;
        [SerializeField]
        private WorkerController[] _workers = default;

        [SerializeField, Space] private Transform[] _rvBonusSpawnSpots = default;
        [SerializeField, Space] protected AudioObject _audioObjectDropMoney = default;
        [SerializeField] protected AudioObject _audioObjectToolFinished = default;

        private Car _currentCar;
        private List<Car> _waitingCars;
        private List<CurrencyCollectible> _moneyDropped;
        private Collider _collider;
        private Collider Collider => _collider;

        private UnityEvent<Car> _carAssignedEvent;
        private UnityEvent<Car> _carIsParkedEvent;
        private UnityEvent<Car> _carFinishedEvent;

        /// <summary>
        /// Values start at 1, so a default of 0 matches no member; _roadUsed holds 0 until RoadUsed
        /// is assigned.
        /// </summary>
        public enum ERoadUsed
        {
            OnlyInside = 1,
            FrontAndInside,
            BackAndInside,
            All,
            FrontAndVisualInside,
            OnlyVisualInside,
            BackAndVisualInside,
            Exit
        }

        private ERoadUsed _roadUsed;
        public ERoadUsed RoadUsed
        {
            get => _roadUsed;

            set => _roadUsed = value;
        }

        /// <summary>
        /// True from the moment a car is assigned, before it has parked; CarIsParked tracks the
        /// parked state separately.
        /// </summary>
        public bool IsThereACar => _currentCar != null;

        public Car CurrentCar => _currentCar;
        public UnlockZone RevenueZone => _revenueZone;
        public Road FrontRoad => _frontRoad;
        public Road InsideRoad => _insideRoad;
        public Road BackRoad => _backRoad;
        /// <summary>
        /// Reads the first tool bench, so _characterToolBenches needs at least one entry or this
        /// throws.
        /// </summary>
        public Vector3 CarTarget => _characterToolBenches[0].CharacterTarget;

        /// <summary>
        /// The lane's path runs from the start of the front road to the end of the back road.
        /// </summary>
        public Vector3 StartPosition => _frontRoad.StartPosition;
        public Vector3 EndPosition => _backRoad.EndPosition;

        public bool CarIsParked { get; private set; }

        /// <summary>
        /// Returns a copy, so callers cannot add to or reorder the queue through it.
        /// </summary>
        public Car[] WaitingCars => _waitingCars.ToArray();
        public int NbWaitingCars => _waitingCars.Count;

        /// <summary>
        /// Goes negative when more cars wait than _maxWaitingCars allows, so callers testing for
        /// free slots should compare with greater than zero.
        /// </summary>
        public int NbCarSlotAvailables => _maxWaitingCars - _waitingCars.Count;

        public float WaitingQueueRatio
        {
            get
            {
                // An empty queue returns 0 up front, so a lane whose _maxWaitingCars is 0 reports
                // 0 rather than dividing by zero.
                if (NbWaitingCars == 0)
                {
                    return 0;
                }

                // Example: with 3 waiting cars and _maxWaitingCars at 4 this gives 0.75; it can
                // pass 1 if the queue outgrows the limit.
                return (float)NbWaitingCars / (float)(_maxWaitingCars);
            }
        }

        /// <summary>
        /// Revenue is read from the vault account on each access rather than cached in the lane.
        /// </summary>
        public int Revenue => _account.GetValue();

        public bool IsActive { get; private set; }

        public Station Station => _station;
        public Transform[] RvBonusSpawnSpots => _rvBonusSpawnSpots;

        public int Id { get; set; }

        public bool IsBusy { get; set; }
        public CarZone Zone => _station;
        public SplineMeshInstantiator PrecomputedSplineMesh => _precomputedSplineMesh;
        /// <summary>
        /// The colour of the lane's portal.
        /// </summary>
        public Color Color => _color;
        public int LaneIndex => _station.GetIndexOf(this);
        public bool IsLastLane => LaneIndex == _station.GetLanes(false).Length - 1;

        public bool RightCanAccessFrontCar => _rightCanAccessFrontCar;
        public bool RightCanAccessSideFrontCar => _rightCanAccessSideFrontCar;
        public bool RightCanAccessSideBackCar => _rightCanAccessSideBackCar;
        public bool RightCanAccessBackCar => _rightCanAccessBackCar;

        public event Action<bool> UnlockLaneEvent;

        #endregion

        public void SetRoadUsed(ERoadUsed roadUsed) => RoadUsed = roadUsed;

        public Vector3 GetParkingPos() => _pos.position;

        public void InitLockFromSave(Action<bool> unlockCallback) { }

        public void InitLockFromSave(Action unlockCallback) { }

        public void AddCarParkedListener(UnityAction<Car> callback) { }

        public void RemoveCarParkedListener(UnityAction<Car> callback) { }

        public void AddCarAssignedListener(UnityAction<Car> callback) { }

        public void RemoveCarAssignedListener(UnityAction<Car> callback) { }

        public void AddCarFinishedListener(UnityAction<Car> callback) { }

        public void RemoveCarFinishedListener(UnityAction<Car> callback) { }

        /// <summary>
        /// Hiding the lane's GameObject also stops its Update and its collider, so IsActive and the
        /// object's state always change together here.
        /// </summary>
        protected virtual void SetActive(bool value)
        {
            IsActive = value;
            gameObject.SetActive(IsActive);
        }

        public virtual void SetActive(bool value, bool withAnim) { }

        #region Events

        public void OnCarIsParkedEvent() { }

        public void OnCarFinished() { }

        public void OnCarIsExiting(float exitMoveDuration) { }

        private void TryToOpenExitDoor() { }

        #endregion

        public void OnCarUpdated() { }

        public void UpdateCurrentCar() { }

        public Lane TryToAddCar(Car car)
        {
            return null;
        }

        private Lane TryAddWaitingCar(Car car)
        {
            return null;
        }

        public void SetActiveExitWall(bool value, bool withAnim, Action callback) { }

        #region Drop Money

        public void DropMoney(Car car, int value = -1) { }

        private IEnumerator DropMoneyRoutine(Car car, int nbMoney = -1)
        {
            yield break;
        }

        #endregion

        #region Worker

        private void WorkerLevelUp() { }

        private void TryToUnlockWorker() { }

        #endregion

        private void UpdateRevenueDisplay() { }

        protected virtual void Awake() { }

        private void Update() { }

        protected virtual void Start() { }

        protected virtual void OnDestroy() { }
    }
}
