using CAR.Tools;
using DG.Tweening;
using DalbeNix;
using DalbeNix.Core;
using DalbeNix.Core.Save;
using DalbeNix.HyperCasualKit;
using DalbeNix.LevelManager;
using UnityEngine;
using DalbeNix.Vault;
using Sirenix.OdinInspector;
using UnityEngine.Events;

namespace CAR
{
    /// <summary>
    /// Tutorial driver for one lane, its tool benches and money drop zone; first-run state is
    /// persisted under the "TutoFirstTime" key.
    /// </summary>
    public class TutoSequence : MonoBehaviour
    {
        [SerializeField] private TutoArrow _tutoArrow;
        [SerializeField] protected PlayerController _player;
        [SerializeField] protected Lane _lane;
        [SerializeField] protected ToolBench[] _toolBenches;
        [SerializeField] protected Transform _moneyDropZone;
        [SerializeField] protected Currency _currencyRef;
        [SerializeField] protected DalbeNix.UnlockZone.UnlockZone _unlockZone;

        [SerializeField] protected bool _startWithCar;
        [SerializeField] protected bool _checkMoney;
        [SerializeField] protected UnityEvent _hideEvent;

        private Transform _lastTarget;
        protected Transform _currentTarget;
        protected bool IsTargetCar { get; set; }
        protected int _currentTargetIndex;

        private const string FIRST_TIME = "TutoFirstTime";

        public bool IsCarFinished { get; private set; }
        protected bool CanMove
        {
            get => _player.CanMove;
        }

        protected bool IsFirstTime
        {
            // The stored value defaults to 1, so a player with no saved entry counts as
            // first-time.
            get => LongData.Get(FIRST_TIME, 1) == 1;
            // Any assignment stores 0, whatever value is assigned; this property can only end the
            // first-time state, never restore it.
            set => LongData.Set(FIRST_TIME, 0);
        }

        protected virtual void Start()
        {
            if (!IsFirstTime)
            {
                Hide(false);
                return;
            }
            _tutoArrow.gameObject.SetActive(false);
            // The player waits for the tutorial's car to park.
            _player.SetLock(true);
            _lane.CarUpdatedEvent += OnCarUpdated;
            _lane.AddCarFinishedListener(OnCarFinished);
            _player.AddOnEnterLaneListener(OnPlayerEnterLane);
            _player.AddOnExitLaneListener(OnPlayerExitLane);
            foreach (ToolBench toolBench in _toolBenches) toolBench.InteractEvent += OnToolTaken;
            // A tool of the lane's going back leads to the bench now serving the car.
            _player.OnStopTool += toolBench => { if (System.Array.IndexOf(_toolBenches, toolBench) >= 0) OnToolTaken(_player); };
            if (_startWithCar && _lane.CurrentCar != null) OnCarUpdated(_lane.CurrentCar);
        }

        private void OnPlayerEnterLane(Lane lane)
        {
            // Lane events are broadcast for every lane; only this tutorial's own lane is handled.
            if (lane != _lane) return;
            if (IsTargetCar) _tutoArrow.gameObject.SetActive(false);
        }

        private void OnPlayerExitLane(Lane lane)
        {
            if (lane != _lane) return;
            if (IsTargetCar && !IsCarFinished) _tutoArrow.gameObject.SetActive(true);
        }

        /// <summary>
        /// Whether the tutorial guides the car; the lane's other cars come and go unseen.
        /// </summary>
        protected virtual bool IsTutoCar(Car car) => true;

        protected void Hide(bool withAnim)
        {
            _hideEvent?.Invoke();
            // Without animation the object is deactivated at once.
            if (!withAnim) gameObject.SetActive(false);
            else transform.DOScale(0f, 0.3f).OnComplete(() => gameObject.SetActive(false));
        }

        /// <summary>
        /// Targets the first bench serving the car, whose tool the player can take with empty hands:
        /// a washing car's sponge while it has dirt, its jet while it has foam.
        /// </summary>
        protected virtual bool FindToolBench()
        {
            WashingCarSpec spec = _lane.CurrentCar.TryGetCarSpec<WashingCarSpec>();
            for (int i = 0; i < _toolBenches.Length; i++)
            {
                if (!_toolBenches[i].IsCarMiniGamePlaying || (spec != null && !(_toolBenches[i] is SpongeToolBench ? spec.ThereIsDirt : spec.IsWaterJetUseful))) continue;
                _currentTargetIndex = i;
                _currentTarget = _toolBenches[i].transform;
                IsTargetCar = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The car once the player holds a tool, else the bench to take one from.
        /// </summary>
        protected virtual void UpdateCurrentTarget()
        {
            if (!_player.HasATool && FindToolBench()) return;
            _currentTarget = _lane.CurrentCar != null ? _lane.CurrentCar.transform : _lane.transform;
            IsTargetCar = true;
        }

        protected void OnPlayerCollectMoney(Currency currency, float value, Vector3 position)
        {
            if (currency != _currencyRef || value <= 0f) return;
            _player.Account().Changed -= OnPlayerCollectMoney;
            _currentTarget = _unlockZone.transform;
            _unlockZone.Account.Changed += OnUnlockZoneCollectMoney;
            Move();
        }

        protected void OnUnlockZoneCollectMoney(Currency currency, float value, Vector3 position)
        {
            if (currency != _currencyRef || value <= 0f) return;
            _unlockZone.Account.Changed -= OnUnlockZoneCollectMoney;
            // The first-time state is FuelStation's to end, at its first car.
            Hide(true);
        }

        protected void Move()
        {
            if (_currentTarget == _lastTarget) return;
            _lastTarget = _currentTarget;
            _tutoArrow.Target = _currentTarget;
            _tutoArrow.gameObject.SetActive(true);
        }

        protected void OnToolTaken(CharacterController characterController)
        {
            if (characterController != _player || IsCarFinished || !IsTutoCar(_lane.CurrentCar)) return;
            UpdateCurrentTarget();
            Move();
        }

        private void OnCarParked(Car car)
        {
            // Once the tutorial's car is finished, the lane's next cars change nothing.
            if (IsCarFinished || !IsTutoCar(car)) return;
            _player.SetLock(false);
            UpdateCurrentTarget();
            Move();
        }

        private void OnCarFinished(Car car)
        {
            if (!IsTutoCar(car)) return;
            IsCarFinished = true;
            if (!_checkMoney)
            {
                IsFirstTime = false;
                Hide(true);
                return;
            }
            // The player then picks up the car's money and pays the tutorial's zone with it.
            _currentTarget = _moneyDropZone;
            _player.Account().Changed += OnPlayerCollectMoney;
            Move();
        }

        private void OnCarUpdated(Car car)
        {
            // Parking is tracked until the tutorial's car is finished (the first-time state may end
            // before, at the fuel station's first car).
            if (!IsCarFinished)
            {
                car.ParkedEvent += lane => OnCarParked(car);
            }
        }
    }
}
