/*
 * Drives the player each Update by reading the joystick, expiring the speed and magnet bonuses
 * against Time.time, and then handing the input to Walk. A tool bench runs a timed gauge whose
 * tween is kept so it can be killed. A press-and-hold station registers finger handlers and runs
 * PressingInputRoutine until the gauge fills or drains. Touching an unlock zone starts a coroutine
 * that attaches the player to that zone once no other zone is in use, locking movement while the
 * zone takes money. The ICollecter members expose the player's position, activity and Vault
 * account to collectibles and zones.
 */
using DG.Tweening;
using DalbeNix.TouchInput;
using DalbeNix.Vault;
using DalbeNix.UnlockZone;
using DalbeNix.VirtualJoysticks;
using System;
using System.Collections;
using UnityDALTERO.PerfectZone;
using UnityEngine;
using DalbeNix.AudioManager;
using DalbeNix.PhysicMovement.SimpleMovement;

namespace CAR
{
    /// <summary>
    /// Player-side character: joystick movement, timed speed and magnet bonuses, station
    /// interactions and money spending at unlock zones.
    /// Runs before its state manager, so the state moves with the speed and input set this frame.
    /// </summary>
    [DefaultExecutionOrder(-1001)]
    public class PlayerController : CharacterController, ICollecter
    {
        /// <summary>
        /// Read only to decide whether the mining animation trigger fires when a press interaction
        /// starts.
        /// </summary>
        [SerializeField] protected StationsManager _stationManager;
        [SerializeField] protected VirtualJoystick _joystick;

        /// <summary>
        /// While the speed bonus runs this becomes _mecanimSpeed. With 1.5 and the stick fully
        /// tilted, Walk gives 1.5 × DefaultSpeed.
        /// </summary>
        [Space, SerializeField] protected float _speedBonusRatio;
        [SerializeField] protected float _speedBonusDuration;
        [SerializeField] protected GameObject[] _speedBonusVisuals;

        [Space, SerializeField] protected MagnetCollecter _magnetCollecter;
        [SerializeField] protected float _magnetBonusDuration;

        [SerializeField] private InteractionUI _interactionUI = default;
        [SerializeField] private float _interactionDelay = default;

        [Space, SerializeField] private PressedInteractionUI _pressedInteractionUI = default;
        [SerializeField] private AudioData _useMoneyAudio;

        public float InteractionDelay { get => _interactionDelay; }
        public float SpeedBonusDuration => _speedBonusDuration;
        public float MagnetBonusDuration => _magnetBonusDuration;

        /// <summary>
        /// Tween returned by the bench gauge, kept so a new interaction or StopAutoInteractionBench
        /// can kill it.
        /// </summary>
        private Tweener _interactionUITween;
        
        //INTERACTION W/ UNLOCKZONE
        private UnlockZone _currentUnlockZone;
        /// <summary>
        /// True from attaching to a zone until its condition succeeds or the player leaves it. It
        /// blocks other zones' coroutines from attaching and is exposed as InteractWithZone.
        /// </summary>
        private bool _usingUnlockZone;

        /// <summary>
        /// Compared with Time.time in Update; calling a bonus again resets its start time, which
        /// extends it.
        /// </summary>
        private float _speedBonusStartTime;
        private float _magnetBonusStartTime;

        private bool _isMagnetBonusActive;

        /// <summary>
        /// Set by the finger handlers and by the press UI's ready callback, and read every frame by
        /// PressingInputRoutine.
        /// </summary>
        private bool _isPressed;

        private float _perfectRatio;

        public event Action FillingUpFailEvent;

        /// <summary>
        /// Only unlocking touches the rigidbody, restoring interpolation; locking just sets the
        /// flag.
        /// </summary>
        public void SetLock(bool value)
        {
            if (value == false)
            {
                GetRigidbody().interpolation = RigidbodyInterpolation.Interpolate;
            }

            _isLocked = value;
        }

        public void BonusMagnet()
        {
            SetActiveBonusMagnetVisual(true);

            _isMagnetBonusActive = true;
            // The timer restarts even when the bonus is already running.
            _magnetBonusStartTime = Time.time;
            _magnetCollecter.Activate();
        }

        private void EndMagnetBonus()
        {
            SetActiveBonusMagnetVisual(isAcquired: false);
            _isMagnetBonusActive = false;
            _magnetCollecter.Deactivate();
        }

        public void BonusSpeed()
        {
            _isSpeedBonusActive = true;
            _speedBonusStartTime = Time.time;
            // The animator is sped up at once; from the next Update on, _mecanimSpeed holds the
            // ratio for as long as the bonus lasts.
            _mecanimAnimator.SetFloat(_mecanimForwardSpeedAnimatorID, _speedBonusRatio);

            SetActiveSpeedBonusVisual(value: true);
        }

        private void EndSpeedBonus()
        {
            _isSpeedBonusActive = false;
            // Back to 1, so Walk's speed returns to DefaultSpeed × stick tilt.
            _mecanimSpeed = 1f;

            SetActiveSpeedBonusVisual(value: false);
        }

        private void SetActiveSpeedBonusVisual(bool value)
        {
            for (int i = 0; i < _speedBonusVisuals.Length; ++i)
            {
                _speedBonusVisuals[i].SetActive(value);
            }
        }

        /// <summary>
        /// The player takes a bench's tool once the interaction gauge has filled; holding a tool,
        /// only as the bench allows (the gun with a bucket in hand).
        /// </summary>
        public override void OnNewToolInteraction(Tools.ToolBench toolBench)
        {
            if (HasATool && !toolBench.IsUsable(this)) return;
            // SwitchTool runs only from the gauge's completion callback, after _interactionDelay.
            StartAutoInteraction(true, () => SwitchTool(toolBench), _interactionDelay);
        }

        // interaction autoStop (bench)
        public override void StartAutoInteraction(bool isInteractible, Action callback, float duration = -1f)
        {
            // Interruption possible
            if (_interactionUITween != null && _interactionUITween.IsPlaying())
            {
                // A gauge still playing is killed before the new one starts, so the field always
                // holds the latest tween.
                _interactionUITween.Kill();
            }

            _interactionUITween = _interactionUI.StartInteraction(isInteractible, (x) =>
            {
                callback();
            }, duration);
        }

        // interaction perfectZone
        public override void StartPressedInteraction(bool withPerfectZone, Action<bool, bool> callback)
        {
            // Nothing starts, neither the UI nor the finger handlers, when the character isn't
            // interactible.
            if (_isInteractibleWithCharacter == false) return;

            // The routine starts when the UI signals ready, which it does once a finger is down
            // (possibly since before this call, as when the player walks in holding the stick).
            _pressedInteractionUI.StartInteraction(withPerfectZone, () =>
            {
                _isPressed = true;
                StartCoroutine(PressingInputRoutine(withPerfectZone, callback));
            });

            FingerDown fingerDown = TouchInputManager.GetEvent<FingerDown>();
            FingerUp fingerUp = TouchInputManager.GetEvent<FingerUp>();
            // Both handlers are registered on every call. They are removed when the gauge fills,
            // when it drains, or in StopPerfectZoneInteraction.
            fingerDown.Register(OnDown);
            fingerUp.Register(OnUp);
        }
        private void OnUp(FingerTouch finger)
        {
            _isPressed = false;
        }
        private void OnDown(FingerTouch finger)
        {
            _isPressed = true;
        }

        /// <summary>
        /// Each frame, holding fills the gauge through the UI and replays the money sound, while
        /// releasing drains it. Filling to 1 reports (true, false). Draining to 0 reports (false,
        /// false), or, with a perfect zone, raises FillingUpFailEvent and tears down without
        /// calling back.
        /// </summary>
        public IEnumerator PressingInputRoutine(bool withPerfectZone, Action<bool, bool> callback)
        {
            SetActiveFillAmount(value: true);
            SetLock(value: true);
            // Movement stays locked until the routine ends or a stop method unlocks it.
            if (_stationManager != null) _mecanimAnimator.SetTrigger(_miningMecanimTriggerID);

            float intervalTimer = 0.0f;

            float value = 0.0f;
            while (value < 1.0f)
            {
                if (_isPressed)
                {
                    if (intervalTimer <= 0.0f)
                    {
                        _audioManager.Play(_useMoneyAudio);
                        // The sound repeats once per clip length. With a 0.5 s clip it plays on
                        // the first pressed frame and again once 0.5 s have elapsed, because the
                        // timer also counts down while released.
                        intervalTimer = _useMoneyAudio.clip.length;
                    }

                    value = _pressedInteractionUI.FillingUp(Time.deltaTime);

                    if (value >= 1.0f)
                    {
                        _pressedInteractionUI.EndPressEvent(toBePressed: true);
                        _isPressed = false;

                        TouchInputManager.UnregisterEvent(OnUp);
                        TouchInputManager.UnregisterEvent(OnDown);

                        callback(true, false);
                        break;
                    }
                }
                else
                {
                    value = _pressedInteractionUI.RemovingProgress(Time.deltaTime);
                    if (value <= 0.0f)
                    {
                        if (withPerfectZone)
                        {
                            FillingUpFailEvent?.Invoke();
                            StopAutoInteractionBench();
                            StopPerfectZoneInteraction();
                            _pressedInteractionUI.HidePowerBarAndImpulseScreen();
                            // Leaves before the cleanup after the loop; the two stop calls above
                            // do the unregistering and unlocking instead.
                            yield break;
                        }

                        _pressedInteractionUI.EndPressEvent(toBePressed: false);
                        _isPressed = false;

                        TouchInputManager.UnregisterEvent(OnUp);
                        TouchInputManager.UnregisterEvent(OnDown);

                        // Draining to zero without a perfect zone reports a failure.
                        callback(false, false);
                        break;
                    }
                }

                intervalTimer -= Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }

            // Reached after either break. The handlers are already unregistered there, so this
            // repeats the removal, then the bench gauge is stopped and movement unlocked.
            TouchInputManager.UnregisterEvent(OnUp);
            TouchInputManager.UnregisterEvent(OnDown);

            StopAutoInteractionBench();

            _isPressed = false;

            SetLock(value: false);

            yield break;
        }

        public override void StopAutoInteractionBench()
        {
            // Does nothing unless a bench tween is playing and its UI is visible.
            if (_interactionUITween == null || _interactionUITween.IsPlaying() == false ||
                _interactionUI == null || _interactionUI.gameObject.activeInHierarchy == false) return;

            _interactionUITween.Kill();
            _interactionUI.CompleteMap();

            SetActiveFillAmount(value: false);
        }
        public override void StopPerfectZoneInteraction()
        {
            // Skips everything, unlocking included, when the press UI is already hidden.
            if (_pressedInteractionUI == null || _pressedInteractionUI.gameObject.activeInHierarchy == false) return;

            TouchInputManager.UnregisterEvent(OnUp);
            TouchInputManager.UnregisterEvent(OnDown);

            _pressedInteractionUI.ResetPressedInteractionUI();

            if (_isLocked == true) SetLock(value: false);

            SetActiveFillAmount(value: false);
        }

        protected override void Awake()
        {
            base.Awake();

            SetLock(value: false);

            _joystick.enabled = true;
        }

        private void Update()
        {
            // Reapplied every frame so Walk, which runs later in this Update, reads the bonus
            // speed. With a 5 s duration started at t = 10, the bonus ends on the first frame
            // after t = 15.
            if (_isSpeedBonusActive)
            {
                _mecanimSpeed = _speedBonusRatio;
            }

            if (_isSpeedBonusActive && Time.time - _speedBonusStartTime > _speedBonusDuration)
            {
                EndSpeedBonus();
            }

            if (_isMagnetBonusActive && Time.time - _magnetBonusStartTime > _magnetBonusDuration)
            {
                EndMagnetBonus();
            }

            // Runs after the expiry checks, so the frame a bonus ends already moves at normal
            // speed.
            Walk(_joystick.Input);
        }

        /// <summary>
        /// The joystick drives the current state; the speed follows the stick's tilt and the speed
        /// bonus, and the run animation follows the speed.
        /// </summary>
        private void Walk(Vector2 input)
        {
            // Stick x and y map to world x and z.
            Direction = new Vector3(input.x, 0f, input.y);
            SpeedRatio = input.magnitude;
            // Example: DefaultSpeed 4, _mecanimSpeed 1.5 and a half-tilted stick give Speed 3.
            // With no input the normalized direction is zero, so Velocity is zero.
            Speed = DefaultSpeed * _mecanimSpeed * SpeedRatio;
            Velocity = Direction.normalized * Speed;
            _mecanimAnimator.SetFloat(_mecanimForwardSpeedAnimatorID, _mecanimSpeed * SpeedRatio);
            (GetCurrentState() as IPlayerMovement)?.UpdateInput(input);
        }

        protected override void OnTriggerEnter(Collider other)
        {
            if (other.TryGetComponent(out UnlockZone unlockZone))
            {
                // Remembered so that, once the zone's condition succeeds, the player can re-enter
                // it while still standing inside.
                _exitingCollider = other;
                // Every entry starts its own coroutine; the _usingUnlockZone check inside stops
                // two of them attaching at once.
                StartCoroutine(InteractWithUnlockZone(unlockZone));
            }
            else if (other.TryGetComponent(out Collectible _))
            {
                //do nothing on trigger enter
            }
            else
            {
                base.OnTriggerEnter(other);
            }
        }

        private IEnumerator InteractWithUnlockZone(UnlockZone unlockZone)
        {
            // Zones that can't show their item are ignored.
            if (unlockZone.CanShowItem() == false) yield break;

            while (unlockZone.IsUnlocked == false)
            {
                // Waits while this zone is already the current one, then attaches it only when no
                // zone is in use. The loop ends once the zone is unlocked.
                while (unlockZone == _currentUnlockZone)
                {
                    yield return new WaitForEndOfFrame();
                }

                if (_usingUnlockZone == false && unlockZone.IsUnlocked == false)
                {
                    _usingUnlockZone = true;
                    SetCurrentUnlockZone(unlockZone);
                }

                yield return new WaitForEndOfFrame();
            }
        }

        private void OnCurrentUnlockZoneConditionSuccess(UnlockZone unlockZone)
        {
            // All three handlers are removed before the reference is cleared, so this zone stops
            // calling back.
            _currentUnlockZone.ConditionSuccess -= OnCurrentUnlockZoneConditionSuccess;
            _currentUnlockZone.UpdateLockStatus -= OnCurrentUnlockZoneUpdateLockStatus;
            _currentUnlockZone.RestartZone -= OnCurrentUnlockZoneRestart;

            _currentUnlockZone = null;
            _usingUnlockZone = false;
            SetLock(value: false);

            // If the player still stands in the zone, the same collider goes back through
            // OnTriggerEnter, which starts a fresh interaction coroutine.
            if (_exitingCollider != null && unlockZone.Contains(_exitingCollider))
            {
                OnTriggerEnter(_exitingCollider);
            }
        }

        private void OnCurrentUnlockZoneUpdateLockStatus(bool isUnlocked)
        {
            // Movement follows the zone: locked while it reports locked, free once it reports
            // unlocked.
            if (isUnlocked == false)
            {
                SetLock(value: true);
            }
            else
            {
                SetLock(value: false);
            }
        }

        private void OnCurrentUnlockZoneRestart(CollecterZone collecterZone)
        {
            // Re-attaches the restarted zone, replacing the current subscriptions with fresh ones.
            SetCurrentUnlockZone((UnlockZone)collecterZone);
        }

        private void SetCurrentUnlockZone(UnlockZone unlockZone)
        {
            // Switching zones detaches the old one; movement is locked only when no zone was
            // current before.
            if (_currentUnlockZone != null)
            {
                _currentUnlockZone.ConditionSuccess -= OnCurrentUnlockZoneConditionSuccess;
                _currentUnlockZone.UpdateLockStatus -= OnCurrentUnlockZoneUpdateLockStatus;
                _currentUnlockZone.RestartZone -= OnCurrentUnlockZoneRestart;
            }
            else
            {
                SetLock(value: true);
            }

            _currentUnlockZone = unlockZone;
            _currentUnlockZone.ConditionSuccess += OnCurrentUnlockZoneConditionSuccess;
            _currentUnlockZone.UpdateLockStatus += OnCurrentUnlockZoneUpdateLockStatus;
            _currentUnlockZone.RestartZone += OnCurrentUnlockZoneRestart;
        }

        protected override void OnTriggerExit(Collider other)
        {
            if (other.TryGetComponent(out UnlockZone unlockZone))
            {
                // The remembered collider is cleared only when it is the one being left.
                if (other == _exitingCollider) _exitingCollider = null;
                // Leaving the current zone detaches its handlers and frees the player to attach to
                // another.
                if (unlockZone == _currentUnlockZone)
                {
                    unlockZone.ConditionSuccess -= OnCurrentUnlockZoneConditionSuccess;
                    unlockZone.UpdateLockStatus -= OnCurrentUnlockZoneUpdateLockStatus;
                    unlockZone.RestartZone -= OnCurrentUnlockZoneRestart;

                    _currentUnlockZone = null;
                    _usingUnlockZone = false;
                }
            }
            else if (other.TryGetComponent(out Collectible _))
            {

            }
            else
            {
                base.OnTriggerExit(other);
            }
        }

        protected virtual void OnEnable()
        {
            // The base handlers run only once _isInstanceInstalled is set.
            if (_isInstanceInstalled == true)
            {
                base.OnEnable();

                _joystick.enabled = true;
            }
        }

        protected virtual void OnDisable()
        {
            if (_isInstanceInstalled == true)
            {
                base.OnDisable();
            }
        }

        public bool Active()
        {
            return isActiveAndEnabled;
        }

        public void OnCollect(Collectible collectible)
        {
            // Only currency collectibles credit the account, with the player's position passed to
            // Gain.
            if (collectible is CurrencyCollectible currencyCollectible)
                _account.Gain(currencyCollectible.currency, currencyCollectible.amount, transform.position);
        }

        public void OnSpend()
        {
            
        }

        public Vector3 Position()
        {
            return transform.position;
        }

        public Vault.Account Account()
        {
            return _account;
        }

        public bool IsNull => this == null;
        public GameObject Components => gameObject;
        public bool CanInteraction => Active();
        public bool InteractWithZone => _usingUnlockZone;
        /// <summary>
        /// Reads entry 0 of the account, cast to int; any fractional part is dropped.
        /// </summary>
        public int ResourceCount => (int)_account.Get(0);
        /// <summary>
        /// Explicit interface member that exposes the same account as Account().
        /// </summary>
        Vault.Account ICollecter.Vault => _account;

        public void PenalizeCollecterPaymant()
        {
        }

        public void StopPenalize()
        {
        }
    }
}
