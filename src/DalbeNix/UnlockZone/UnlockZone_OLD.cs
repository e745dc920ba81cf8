/*
 * A trigger zone that compares a vault account's balances with a list of currency prices and turns
 * that comparison into unlock state, timers and events. Init fills each price's CurrentAmount from
 * the vault, settles Unlock and Unlockable, then starts the CurveLerp coroutine. That coroutine
 * keeps running until Unlock becomes true and drives the enter timer, the payment timer and the
 * curve value. The trigger callbacks only set and reset the shared character and buffer fields
 * that the coroutine and Update read each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DalbeNix.Vault;
using UnityEngine;

namespace DalbeNix.UnlockZone
{
    public class UnlockZone_OLD : MonoBehaviour
    {
        /// <summary>
        /// Update raises it each frame while a character is inside, passing the enter timer buffer
        /// divided by _enterTimer.
        /// </summary>
        public delegate void CharacterTriggerStay(float fillamount);
        
        [Header("General")]
        [SerializeField] private bool _isUnlockable;
        /// <summary>
        /// CheckUnlockable overwrites this at Init, and Update calls CheckZoneIsLocked only while
        /// it is true.
        /// </summary>
        public bool Unlockable
        {
            get => _isUnlockable;
            set => _isUnlockable = value;
        }
        
        /// <summary>
        /// CurveLerp loops only while this is false, so setting it to true through CheckUnlock,
        /// CheckZoneIsLocked or SetUnlock stops the coroutine.
        /// </summary>
        public bool Unlock { get; private set; }
        
        [SerializeField] private Vault.Vault.Account _account;
        public Vault.Vault.Account Account => _account;

        [SerializeField] private Vault.Vault.SimplePrice[] _unlockPrice;
        public Vault.Vault.SimplePrice[] UnlockPrice => _unlockPrice;
        
        [SerializeField] private GameObject _objToUnlock;
        [Header("Unlock Condition")]
        [SerializeField] private float _stackPourcent;
        [SerializeField] private float _enterTimer;
        [SerializeField] private AnimationCurve _paymentCurve;
        [SerializeField] private float _curveTimer;
        [Header("Display")]
        [SerializeField] private UnlockZone.LiveDisplayModes _liveDisplayMode;
        [SerializeField] private bool _unlockOnExit;
        [SerializeField] private UnlockActivationType _activationType;
        [SerializeField] private UnlockZone _areaLevel;

        public enum UnlockActivationType
        {
            AtAnyTime,
            AfterEnterTimer
        }

        public UnlockZone.LiveDisplayModes LiveDisplayMode => _liveDisplayMode;
        public bool UnlockOnExit => _unlockOnExit;
        public UnlockActivationType ActivationType => _activationType;
        public UnlockZone AreaLevel => _areaLevel;
        public float EnterTimer => _enterTimer;
        public float NormalizedTime => _enterTimerBuffer / _enterTimer;
        public bool IsDisplayed => _currentVisualZone != null;
        /// <summary>
        /// Unlike _characterIsInside, this stays true after the enter timer fills, and it changes
        /// only on trigger enter and exit.
        /// </summary>
        public ZoneUtils.ObservableValue<bool> IsPlayerInsideZone { get; } = new ZoneUtils.ObservableValue<bool>();

        /// <summary>
        /// The share of the prices that the account's balances cover.
        /// </summary>
        public float NormalizedHardLockAmount
        {
            // Each price adds at most its own Price to the covered sum, so a surplus in one
            // currency does not make up for another. For example, prices 100 and 50 with amounts
            // 30 and 80 give covered 30+50=80 and total 150, so about 0.53. An empty array or
            // all-zero prices gives 1.
            get
            {
                float covered = 0f, total = 0f;
                for (int i = 0; i < _unlockPrice.Length; i++)
                {
                    total += _unlockPrice[i].Price;
                    covered += Mathf.Min(_unlockPrice[i].CurrentAmount, _unlockPrice[i].Price);
                }
                return total > 0f ? covered / total : 1f;
            }
        }

        private Collider _collider;
        private VisualZone_OLD _currentVisualZone;
        private VaultCharacter _currentCharacter;

        /// <summary>
        /// Set on trigger enter and cleared either on exit or by CurveLerp once the enter timer
        /// fills, so the interaction fires once per entry.
        /// </summary>
        private bool _characterIsInside;
        private bool _characterIsInteracting;
        private float _enterTimerBuffer;
        /// <summary>
        /// It moves between 0 and _curveTimer, rising while any price is unmet and falling once all
        /// are met, and it chooses the point on _paymentCurve.
        /// </summary>
        private float _paymentTimerBuffer;
        private float _curveValueBuffer;

        [SerializeField] public Events Events;
        
        public event Action OnCharacterTriggerEnter;
        public event CharacterTriggerStay OnCharacterTriggerStay;
        public event Action OnCharacterTriggerExit;
        public event Action OnCharacterInteracted;
        public event Action<bool> OnCharacterLevelChanged;
        public event Action<Currency, int> OnCharacterPaid;
    
        private void Start() => Init();

        private void OnDestroy() => StopAllCoroutines();

        /// <summary>
        /// GetPlayerRessource has to run before CheckUnlock, because CheckUnlock compares the
        /// CurrentAmount values that it writes.
        /// </summary>
        private void Init()
        {
            _collider = GetComponent<Collider>();
            GetPlayerRessource();
            CheckUnlock();
            
            CheckUnlockable();
            StartCoroutine(CurveLerp());
        }
        
        private void Update()
        {
            if (Unlockable)
            {
                CheckZoneIsLocked();
            }

            if (_characterIsInside)
            {
                OnCharacterTriggerStay?.Invoke(_enterTimerBuffer / _enterTimer);
            }
        }

        /// <summary>
        /// True as soon as any price is above zero. An empty array gives false.
        /// </summary>
        private void CheckUnlockable()
        {
            for (int i = 0; i < _unlockPrice.Length; i++)
            {
                if (_unlockPrice[i].Price > 0)
                {
                    Unlockable = true;
                    return;
                }
            }

            Unlockable = false;
        }

        /// <summary>
        /// It goes past the loop only when every price is zero or there are none. It then marks the
        /// zone unlocked and removes the visual zone and the collider.
        /// </summary>
        private void CheckZoneIsLocked()
        {
            for (int i = 0; i < _unlockPrice.Length; i++)
            {
                if (_unlockPrice[i].Price > 0)
                {
                    return;
                }
            }
            
            Vault.Vault.Account newAccount = new Vault.Vault.Account(_account.AccountName, Currency.Karma, 0);
            
            // Any exception from AddCurrency is dropped, so the unlock below still happens.
            try
            {
                Vault.Vault.Instance.AddCurrency(Currency.Karma, 0, newAccount);
            }
            catch (Exception)
            {
                
            }

            Unlock = true;
            // The visual zone is destroyed only while the collider still exists, so after the
            // first pass both removals are skipped.
            if (_collider != null)
            { 
                if (_currentVisualZone != null)
                {
                    Destroy(_currentVisualZone.gameObject);
                }
                Destroy(_collider);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Character"))
            {
                _characterIsInside = true;
                IsPlayerInsideZone.Value = true;
                // The object with the tag may have no VaultCharacter, in which case this stays
                // null and the faction step in CurveLerp is skipped.
                _currentCharacter = other.GetComponent<VaultCharacter>();
                OnCharacterTriggerEnter?.Invoke();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Character"))
            {
                _characterIsInside = false;
                IsPlayerInsideZone.Value = false;
                _currentCharacter = null;
                // CurveLerp keeps running from Init, so the enter timer drains while outside.
                _curveValueBuffer = 0f;
                _enterTimerBuffer = 0f;
                _paymentTimerBuffer = 0f;
                OnCharacterTriggerExit?.Invoke();
            }
        }

        /// <summary>
        /// Copies the current vault balance of each priced currency into CurrentAmount and reports
        /// what is still missing of it. The account is looked up by this zone's account name.
        /// </summary>
        private void GetPlayerRessource()
        {
            // Each price raises OnCharacterPaid with the missing amount, never below zero. A price
            // of 100 with a balance of 30 reports 70, and a balance of 120 reports 0.
            for (int i = 0; i < _unlockPrice.Length; i++)
            {
                _unlockPrice[i].CurrentAmount = Vault.Vault.Instance.FindAccount(_account.AccountName
                    , _unlockPrice[i].Currency).Balance;
                OnCharacterPaid?.Invoke(_unlockPrice[i].Currency, Mathf.CeilToInt(Mathf.Max(0f, _unlockPrice[i].Price - _unlockPrice[i].CurrentAmount)));
            }
        }

        private void CheckUnlock()
        {
            for (int i = 0; i < _unlockPrice.Length; i++)
            {
                if (_unlockPrice[i].CurrentAmount < _unlockPrice[i].Price)
                {
                    Unlock = false;
                    return;
                }
            }

            Unlock = true;
            // Fires only when every CurrentAmount reaches its Price, and also when the price array
            // is empty.
            Events.OnZoneUnlocked.Invoke(true);
        }

        public void SetCurrentVisualZone(VisualZone_OLD _zone) => _currentVisualZone = _zone;

        public void SetUnlock(bool _value) => Unlock = _value;

        public Vault.Vault.Account GetAccount() => _account;

        /// <summary>
        /// One pass of the loop can take up to three frames, because the faction step and the enter
        /// timer step each yield without leaving the pass.
        /// </summary>
        private IEnumerator CurveLerp()
        {
            while (Unlock == false)
            {
                if (_currentCharacter != null)
                {
                    // A character whose factions include the account name makes the zone refresh
                    // balances and re-check the unlock on every pass.
                    if (_currentCharacter.Factions.HasFaction(Account.AccountName))
                    {
                        GetPlayerRessource();
                        CheckUnlock();
                        CheckZoneIsLocked();
                        yield return default;
                    }
                }
#region ENTER TIMER
                if (_characterIsInside)
                {
                    // With _enterTimer at 2 and 60 frames per second, this adds about 0.0167 per
                    // frame and fills after about 120 frames.
                    if (_enterTimerBuffer < _enterTimer)
                    {
                        _enterTimerBuffer += Time.deltaTime;
                        yield return default;
                    }
                    else
                    {
                        // Clearing the inside flag stops the stay event in Update and lets the
                        // buffer drain on later passes, even though the character is still in the
                        // trigger.
                        _characterIsInside = false;
                        _characterIsInteracting = true;
                        OnCharacterInteracted?.Invoke();
                    }
                }
                else
                {
                    // The clamp keeps the buffer between 0 and _enterTimer.
                    _enterTimerBuffer -= Time.deltaTime;
                    _enterTimerBuffer = Mathf.Clamp(_enterTimerBuffer, 0f, _enterTimer);
                }
#endregion
                
#region PAYMENT CHECK
                bool _paymentDone = true;
                
                for (int i = 0; i < _unlockPrice.Length; i++)
                {
                    if (_unlockPrice[i].CurrentAmount < _unlockPrice[i].Price)
                    {
                        _paymentDone = false;
                        break;
                    }
                }
                
                // While any price stays unmet, the buffer grows each frame until it reaches
                // _curveTimer. After that, the interacting flag is cleared.
                if (_paymentDone == false)
                {
                    if (_paymentTimerBuffer < _curveTimer)
                    {
                        _paymentTimerBuffer += Time.deltaTime;
                    }
                    else
                    {
                        _characterIsInteracting = false;
                    }
                }
                else
                {
                    if (_paymentTimerBuffer > 0)
                    {
                        _paymentTimerBuffer -= Time.deltaTime;
                    }
                    
                    _paymentTimerBuffer = Mathf.Clamp(_paymentTimerBuffer, 0f, _curveTimer);
                }
#endregion
#region CURVE STUFF
                // The buffer is scaled to 0..1 before it is evaluated. With _curveTimer at 1.5 and
                // the buffer at 0.75, the curve is read at 0.5.
                _curveValueBuffer = _paymentCurve.Evaluate(_paymentTimerBuffer * (1 / _curveTimer));
                
                // Raised on every pass, so listeners get the interacting flag each time, even when
                // it has not changed.
                OnCharacterLevelChanged?.Invoke(_characterIsInteracting);
#endregion
                yield return default;
            }
        }
    }
}
