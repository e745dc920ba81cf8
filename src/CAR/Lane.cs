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
        private List<Car> _waitingCars = new List<Car>();
        private List<CurrencyCollectible> _moneyDropped;
        private Collider _collider;
        private Collider Collider => _collider;

        private UnityEvent<Car> _carAssignedEvent = new UnityEvent<Car>();
        private UnityEvent<Car> _carIsParkedEvent = new UnityEvent<Car>();
        private UnityEvent<Car> _carFinishedEvent = new UnityEvent<Car>();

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
                return (float)NbWaitingCars / _maxWaitingCars;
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

        /// <summary>
        /// The front and back roads are shown only in the modes that use them; Exit opens both.
        /// </summary>
        public void SetRoadUsed(ERoadUsed roadUsed)
        {
            RoadUsed = roadUsed;
            _frontRoad.gameObject.SetActive(roadUsed == ERoadUsed.FrontAndInside || roadUsed == ERoadUsed.All || roadUsed == ERoadUsed.FrontAndVisualInside || roadUsed == ERoadUsed.Exit);
            _backRoad.gameObject.SetActive(roadUsed == ERoadUsed.BackAndInside || roadUsed == ERoadUsed.All || roadUsed == ERoadUsed.BackAndVisualInside || roadUsed == ERoadUsed.Exit);
        }

        public Vector3 GetParkingPos() => _pos.position;

        /// <summary>
        /// Run by the station at its Start, for locked lanes too: the lane's revenue is linked to its
        /// account and money stack, its benches get the lane, and it follows its worker and revenue
        /// zones. The revenue zone unlocks the lane: paying it raises UnlockLaneEvent, and a zone paid
        /// in an earlier session unlocks the lane at once, without animation. A lane left locked (not
        /// opened by another) is closed: hidden with its benches, its worker zone locked. The zones
        /// must have loaded their save (their Awake) before.
        /// </summary>
        public void InitLockFromSave(Action<bool> unlockCallback) => InitLockFromSave(() => unlockCallback(false));

        public void InitLockFromSave(Action unlockCallback)
        {
            _account.stats = _revenueStat;
            _moneyDroppedStack.Link(_account);
            foreach (ToolBench bench in _characterToolBenches)
                bench.Lane = this;
            _workerZone.UnlockZoneEvent += WorkerLevelUp;
            _revenueZone.ConditionSuccess += OnRevenueZoneUnlocked;
            UpdateRevenueDisplay();
            if (_revenueZone.IsActive)
                unlockCallback();
            else if (!IsActive)
                SetActive(false, false);
        }

        public void AddCarParkedListener(UnityAction<Car> callback) => _carIsParkedEvent.AddListener(callback);

        public void RemoveCarParkedListener(UnityAction<Car> callback) => _carIsParkedEvent.RemoveListener(callback);

        public void AddCarAssignedListener(UnityAction<Car> callback) => _carAssignedEvent.AddListener(callback);

        public void RemoveCarAssignedListener(UnityAction<Car> callback) => _carAssignedEvent.RemoveListener(callback);

        public void AddCarFinishedListener(UnityAction<Car> callback) => _carFinishedEvent.AddListener(callback);

        public void RemoveCarFinishedListener(UnityAction<Car> callback) => _carFinishedEvent.RemoveListener(callback);

        /// <summary>
        /// Hiding the lane's GameObject also stops its Update and its collider, so IsActive and the
        /// object's state always change together here.
        /// </summary>
        protected virtual void SetActive(bool value)
        {
            IsActive = value;
            gameObject.SetActive(IsActive);
        }

        /// <summary>
        /// The worker zone can be paid and the hired workers work only while the lane is active.
        /// </summary>
        public virtual void SetActive(bool value, bool withAnim)
        {
            SetActive(value);
            if (withAnim)
                _pufFX.Play();
            _workerZone.SetLocked(!value, withAnim);
            TryToUnlockWorker();
            ActiveLaneEvent?.Invoke(this, value);
        }

        #region Events

        public void OnCarIsParkedEvent()
        {
            CarIsParked = true;
            _traficLight.SetLight(false);
            _carIsParkedEvent.Invoke(_currentCar);
        }

        /// <summary>
        /// The served car frees the benches' characters, pays, and leaves its stand after its delay.
        /// </summary>
        public void OnCarFinished()
        {
            Car car = _currentCar;
            foreach (ToolBench bench in _characterToolBenches)
                bench.OnCarUpdated(true);
            AudioManager.Play(_audioObjectToolFinished, gameObject);
            DropMoney(car);
            car.ExitStand(0f, () => _carFinishedEvent.Invoke(car));
        }

        /// <summary>
        /// The stand is free again once the car has driven off, after exitMoveDuration.
        /// </summary>
        public void OnCarIsExiting(float exitMoveDuration)
        {
            CarIsParked = false;
            _traficLight.SetLight(true);
            TryToOpenExitDoor();
            Invoke(nameof(UpdateCurrentCar), exitMoveDuration);
        }

        private void TryToOpenExitDoor()
        {
            if (_exitWall != null)
                SetActiveExitWall(false, true, null);
        }

        #endregion

        /// <summary>
        /// Tells the lane's followers that its stand has a new car.
        /// </summary>
        public void OnCarUpdated() => CarUpdatedEvent?.Invoke(_currentCar);

        /// <summary>
        /// Frees the stand, which the first waiting car then takes.
        /// </summary>
        public void UpdateCurrentCar()
        {
            _currentCar = null;
            IsBusy = false;
            if (_exitWall != null)
                SetActiveExitWall(true, true, null);
            if (_waitingCars.Count > 0)
                TryToAddCar(_waitingCars[0]);
        }

        /// <summary>
        /// A free stand takes the car (out of the queue it waited in); else the car waits in this
        /// lane's queue if it has room. Returns null when the lane can't take the car.
        /// </summary>
        public Lane TryToAddCar(Car car)
        {
            if (IsThereACar)
                return TryAddWaitingCar(car);

            car.CurrentLane?._waitingCars.Remove(car);
            _currentCar = car;
            car.SetCurrentLane(this);
            foreach (ToolBench bench in _characterToolBenches)
                bench.OnCarAssigned(car);
            OnCarUpdated();
            _carAssignedEvent.Invoke(car);
            return this;
        }

        private Lane TryAddWaitingCar(Car car)
        {
            if (NbCarSlotAvailables <= 0)
                return null;

            car.CurrentLane?._waitingCars.Remove(car);
            _waitingCars.Add(car);
            car.SetCurrentLane(this);
            return this;
        }

        public void SetActiveExitWall(bool value, bool withAnim, Action callback) => _exitWall.SetActive(value, withAnim, callback);

        #region Drop Money

        /// <summary>
        /// Drops value (the lane's revenue by default) at the car.
        /// </summary>
        public void DropMoney(Car car, int value = -1) => StartCoroutine(DropMoneyRoutine(car, value));

        /// <summary>
        /// Credits the lane's account one stack item at a time over _moneyDropDuration; the linked
        /// stack turns each credit into a pickup flying from the car to its slot.
        /// </summary>
        private IEnumerator DropMoneyRoutine(Car car, int nbMoney = -1)
        {
            float amount = nbMoney < 0 ? Revenue : nbMoney;
            float itemValue = _moneyDroppedStack.ItemValue;
            int count = Mathf.CeilToInt(amount / itemValue);
            Vector3 position = car.MoneySpawnTarget.position;
            for (int i = 0; i < count; i++)
            {
                _account.Gain(_currencyType, Mathf.Min(itemValue, amount - i * itemValue), position);
                AudioManager.Play(_audioObjectDropMoney, gameObject);
                yield return new WaitForSeconds(_moneyDropDuration / count);
            }
        }

        #endregion

        #region Worker

        private void WorkerLevelUp() => TryToUnlockWorker();

        /// <summary>
        /// Each level paid in the worker zone hires the next worker.
        /// </summary>
        private void TryToUnlockWorker()
        {
            for (int i = 0; i < _workers.Length; i++)
                _workers[i].gameObject.SetActive(IsActive && i < _workerZone.Level);
        }

        #endregion

        /// <summary>
        /// Each level paid raises the revenue (the zone levels its stat); the first also unlocks the lane.
        /// </summary>
        private void OnRevenueZoneUnlocked(UnlockZone revenueZone)
        {
            if (!IsActive)
                UnlockLaneEvent?.Invoke(true);
            UpdateRevenueDisplay();
        }

        private void UpdateRevenueDisplay() => _revenueDisplay.text = Vault.FormatCurrencyAmount(Revenue);

        protected virtual void Awake() { }

        private void Update() { }

        protected virtual void Start() { }

        protected virtual void OnDestroy() { }
    }
}
