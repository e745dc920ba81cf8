/*
 * Collects payments from collecters standing in the zone until its unlock conditions are met, one
 * condition at a time. When a collecter starts interacting, that collecter's own coroutine calls
 * CollectRessources on a timer. Each call asks the conditions data to execute. On success it
 * empties the account, raises Level, recomputes State, activates the zone, saves the level and
 * active flag, raises the success events and restarts interaction. Awake loads the save and wires
 * the enter, exit, waiting and account-change events to the display values.
 */
using System;
using System.Collections.Generic;
using DalbeNix.Vault;
using DalbeNix;
using DalbeNix.Core.Save;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace DalbeNix.UnlockZone
{
	public class UnlockZone : CollecterZone
	{
		#region Serialized Fields
		[SerializeField] bool _isLocked = false;
		[BoxGroup("Elements")]
		[SerializeField] Vault.Vault.Account _account = default;
		[BoxGroup("Elements")]
		[SerializeField] UnlockConditionsData _unlockConditionsData = default;
		[BoxGroup("Elements")]
		[SerializeField, PropertyRange(0f,2f)] AnimationCurve _paymentCurve;
		[BoxGroup("Elements")]
		[SerializeField, PropertyRange(0.01f, 2f)] float _paymentCurveDuration = 0.1f;
		[BoxGroup("Elements")]
		[SerializeField, PropertyRange(0, 1)] float _stackPercent = 0.1f;
		[BoxGroup("Events")]
		[SerializeField] InspectorEvents _events = default;
		[BoxGroup("Display")]
		[SerializeField] LiveDisplayModes _liveDisplayMode = default;
		[BoxGroup("Display")]
		[SerializeField] bool _shouldWaitForResourcesToBeSpent = false;
		[BoxGroup("Display")]
		[SerializeField] UnlockZone _areaLevel = default;
		[BoxGroup("Elements")]
		[SerializeField] UnlockZone[] _nextZones = new UnlockZone[0];
		#endregion

		/// <summary>
		/// Maps each interacting collecter to its payment coroutine, so several collecters can pay
		/// at once and OnCollecterStopInteraction can stop just that collecter's coroutine.
		/// </summary>
		Dictionary<ICollecter, Coroutine> _gainCoroutines = new Dictionary<ICollecter, Coroutine>();
		/// <summary>
		/// Loaded in Awake; CollectRessources writes the level and active flag into it before
		/// saving.
		/// </summary>
		ZoneUtils.ZoneSaveData _save;

		public enum States
		{
			Active,
			Unlocked
		}

		public enum LiveDisplayModes
		{
			Price,
			None
		}

		/// <summary>
		/// CurrentCondition is the index of the condition being paid; EnterTimes counts the payments
		/// started in this zone.
		/// </summary>
		public class ZoneState
		{
			public States Value;
			public int CurrentCondition;
			public int EnterTimes;
		}

		#region Public Properties
		public bool IsLocked { get => _isLocked; set => _isLocked = value; }
		/// <summary>
		/// While locked this returns false without asking the base class; otherwise the base class
		/// decides.
		/// </summary>
		protected override bool UpdateCollider()
		{
			if(_isLocked)
				return false;
			return base.UpdateCollider();
		}
		public Vault.Vault.Account Account => _account;
		public UnlockConditionsData UnlockConditionsData => _unlockConditionsData;
		public InspectorEvents Events => _events;
		public ZoneState State { get; } = new ZoneState();
		public bool IsUnlocked => State.Value == States.Unlocked;
		public ZoneUtils.ObservableValue<bool> IsPlayerInsideZone { get; } = new ZoneUtils.ObservableValue<bool>();
		public UnlockZone AreaLevel => _areaLevel;
		public LiveDisplayModes LiveDisplayMode => _liveDisplayMode;
		public bool ShouldWaitForResourcesToBeSpent => _shouldWaitForResourcesToBeSpent;
		/// <summary>
		/// Builds a new list from the conditions data on each access, so the prices are queried
		/// again every time.
		/// </summary>
		public List<Vault.Vault.Price> PriceList => new List<Vault.Vault.Price>(_unlockConditionsData.GetPrices(this));
		/// <summary>
		/// How far the enter delay has run, from 0 to 1.
		/// </summary>
		public float NormalizedTime { get; private set; }
		/// <summary>
		/// Counts down as the delay runs: with TriggerDelay 2 and NormalizedTime 0.25 it shows 1.5.
		/// </summary>
		public float ShowedTimer => TriggerDelay * (1f - NormalizedTime);
		/// <summary>
		/// The share of the current prices the zone's account already holds.
		/// </summary>
		public float NormalizedHardLockAmount
		{
			get
			{
				float paid = 0f, total = 0f;
				foreach (Vault.Vault.Price price in PriceList)
				{
					total += price.Get();
					// Each currency counts at most its own price, so an overpaid currency cannot
					// make up for another. With prices of 10 gold and 10 gems and an account of 20
					// gold and 0 gems this gives 10/20 = 0.5. With no prices, or only zero prices,
					// total stays 0 and the result is 1.
					paid += Mathf.Min(_account.Get(price.Currency), price.Get());
				}
				return total > 0f ? paid / total : 1f;
			}
		}
		/// <summary>
		/// The key depends only on the account id, so zones with the same account id share one save
		/// entry.
		/// </summary>
		string SaveName => "UnlockZone_" + _account.Id;
		#endregion

		#region events
		public event Action<bool,bool> EventActive;
		public event Action EventSaveLoaded;
		public event Action UnlockZoneEvent;
		public event Action<UnlockZone> ConditionSuccess;
		public event Action<bool> UpdateLockStatus;
		public event Action<CollecterZone> RestartZone { add => EventRestartTrigger += value; remove => EventRestartTrigger -= value; }
		/// <summary>
		/// Level and State.CurrentCondition are the same stored number.
		/// </summary>
		public int Level { get => State.CurrentCondition; private set => State.CurrentCondition = value; }
		public bool IsActive { get; private set; } = false;
		public event Action<Currency, int> EventCharacterPaid;
		#endregion
		#region public functions
		/// <summary>
		/// Only activation fires the unlocked UnityEvent and UnlockZoneEvent and reapplies the
		/// account stats; deactivation only raises EventActive.
		/// </summary>
		public void SetActive(bool value, bool withAnim)
		{
			IsActive = value;
			EventActive?.Invoke(value,withAnim);
			if (value)
			{
				_events.EventZoneUnlocked.Invoke(withAnim);
				UnlockZoneEvent?.Invoke();
				Account.ApplyStats();
			}
		}
		/// <summary>
		/// A locked zone keeps its collider off, so no collecter can enter it.
		/// </summary>
		public void SetLocked(bool value, bool withAnim)
		{
			_isLocked = value;
			GetComponent<Collider>().enabled = !value;
			// Listeners receive the unlocked flag, which is the inverse of value.
			UpdateLockStatus?.Invoke(!value);
		}
		public void Unlock(bool withAnim) => SetLocked(false, withAnim);
		public void UnlockByNextZoneUnlocked() => SetLocked(false, withAnim: true);
		public void LockByNextZoneLocked() => SetLocked(true, withAnim: false);
		public bool IsNextZone(UnlockZone zone) => Array.IndexOf(_nextZones, zone) >= 0;
		public bool CanShowItem() => !_isLocked && !IsUnlocked;
		/// <summary>
		/// Whether the collider overlaps this zone, as when another zone stands on it.
		/// </summary>
		public bool Contains(Collider other) => Collider.bounds.Intersects(other.bounds);
		public void OnCharactePaid(Currency currency, int value)
		{
			EventCharacterPaid?.Invoke(currency, value);
		}
		#endregion
		#region ICollecterZone
		protected override void OnCollecterStartInteraction(ICollecter collecter)
		{
			// The enter delay has finished once interaction starts, so progress is set to full.
			State.EnterTimes++;
			NormalizedTime = 1f;
			_gainCoroutines[collecter] = StartCoroutine(CurveLerp(collecter));
		}
		protected override void OnCollecterStopInteraction(ICollecter collecter)
		{
			// A collecter with no stored coroutine is still removed, and its penalty is still
			// stopped.
			if (_gainCoroutines.TryGetValue(collecter, out Coroutine coroutine))
				StopCoroutine(coroutine);
			_gainCoroutines.Remove(collecter);
			collecter.StopPenalize();
		}
		#endregion
		#region UnityFunctions
		protected override void Awake()
		{
			base.Awake();
			// Throws in Awake, before any events are wired or the save is loaded.
			if (_account.stats == null)
				throw new ArgumentNullException($"Item Stats is null for Account {_account.Id} !");
			Collider.enabled = !_isLocked;
			EventCollecterEnter += () => IsPlayerInsideZone.Value = true;
			EventCollecterExit += OnCollecterExit;
			EventCollecterWaitingInteraction += OnWaitingInteraction;
			_account.Changed += OnAccountChanged;
			// Loaded here, so every Start already sees the saved level.
			_save = DataManager.Get<ZoneUtils.ZoneSaveData>(SaveType.Json, SaveName);
			SetSave(_save);
		}
		void Start()
		{
		}
		void OnCollecterExit()
		{
			IsPlayerInsideZone.Value = false;
			// Leaving resets the delay progress, so the shown timer starts over on the next entry.
			NormalizedTime = 0f;
		}
		void OnWaitingInteraction(float progress)
		{
			NormalizedTime = progress;
			EventManager.TriggerEvent(EventID.OnUnlockZoneTimerUpdated, progress);
		}
		void OnAccountChanged(Currency currency, float amount, Vector3 position)
		{
			// The amount is truncated toward zero before it is passed on, so 2.9 becomes 2.
			OnCharactePaid(currency, (int)amount);
			EventManager.TriggerEvent(EventID.OnUnlockZonePriceUpdated, currency, (int)amount);
		}
		#endregion
		#region enumerator
		/// <summary>
		/// Runs once per frame for as long as the collecter reports InteractWithZone and the zone is
		/// not unlocked; it collects a payment at once, then every _paymentCurveDuration seconds.
		/// </summary>
		System.Collections.IEnumerator CurveLerp(ICollecter collecter)
		{
			// Starting at the current time makes the first loop pass pay at once.
			float nextPayment = Time.time;
			while (collecter.InteractWithZone && !IsUnlocked)
			{
				if (Time.time >= nextPayment)
				{
					nextPayment = Time.time + _paymentCurveDuration;
					if (CollectRessources(collecter))
						yield break;
				}
				// This check runs every frame, separate from the payment timer; at Level 0 no
				// count of zero or more is penalized.
				if(collecter.ResourceCount < Level)
				{
					collecter.PenalizeCollecterPaymant();
				}
				yield return null;
			}
		}
		protected virtual bool CollectRessources(ICollecter collecter) 
		{
			var args = new UnlockConditionsByPriceData.UnlockPriceConditionArgs { Collecter = collecter, UnlockZone = this, StackPercent = _stackPercent };
			// Nothing more happens while the current condition is not fully paid.
			if (_unlockConditionsData.TryExecute(args) != UnlockConditionsData.EReturnCondition.Executed)
				return false;
			// Emptying after the condition executes starts the next condition's progress from
			// zero.
			_account.Empty();
			Level++;
			// State is recomputed after Level is raised, so IsUnlocked is up to date and the loops
			// of other collecters' coroutines end once the last condition is paid.
			UpdateState();
			SetActive(true, true);
			_save.unlockZoneData.level = Level;
			_save.unlockZoneData.IsActive = IsActive;
			// The save is written only after both fields are updated, so the level and the active
			// flag are stored together.
			DataManager.Save(SaveType.Json, SaveName);
			ConditionSuccess?.Invoke(this);
			_events.EventCurrentConditionSuccess.Invoke(this);
			EventManager.TriggerEvent(EventID.OnUnlockZoneConditionSuccess, this);
			RestartInteraction();
			// Returning true makes CurveLerp leave with yield break.
			return true;
		}
		void UpdateState()
		{
			State.Value = _unlockConditionsData.IsFinished(this) ? States.Unlocked : States.Active;
		}
		#endregion
		#region zone function
		/// <summary>
		/// The level and active flag are set directly rather than through SetActive, so loading
		/// fires no unlock events, only EventSaveLoaded.
		/// </summary>
		public void SetSave(ZoneUtils.ZoneSaveData zoneSaveData)
		{
			var data = zoneSaveData.unlockZoneData;
			Level = data.level;
			IsActive = data.IsActive;
			UpdateState();
			EventSaveLoaded?.Invoke();
		}
		public UnlockConditionsData GetConditionsData()
		{
			return _unlockConditionsData;
		}
		#endregion
		/// <summary>
		/// Serializable so that Unity can show and store these UnityEvents in the inspector.
		/// </summary>
		[System.Serializable]
		public class InspectorEvents
		{
			public UnityEvent<bool> EventZoneUnlocked = default;
			public UnityEvent<UnlockZone> EventCurrentConditionSuccess = default;
		}
	}
}
