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
        }

        private void OnPlayerEnterLane(Lane lane)
        {
            // Lane events are broadcast for every lane; only this tutorial's own lane is handled.
            if (lane != _lane) return;
        }

        private void OnPlayerExitLane(Lane lane)
        {
            if (lane != _lane) return;
        }

        protected void Hide(bool withAnim)
        {
            // Without animation the object is deactivated at once.
            if (!withAnim) gameObject.SetActive(false);
        }

        protected virtual bool FindToolBench()
        {
            return false;
        }

        protected virtual void UpdateCurrentTarget()
        {
        }

        protected void OnPlayerCollectMoney(Currency currency, float value, Vector3 position)
        {
        }

        protected void OnUnlockZoneCollectMoney(Currency currency, float value, Vector3 position)
        {
        }

        protected void Move()
        {
        }

        protected void OnToolTaken(CharacterController characterController)
        {
        }

        private void OnCarParked(Car car)
        {
        }

        private void OnCarFinished(Car car)
        {
        }

        private void OnCarUpdated(Car car)
        {
            // Parking is tracked only during the first-time tutorial.
            if (IsFirstTime)
            {
                car.ParkedEvent += lane => OnCarParked(car);
            }
        }
    }
}
