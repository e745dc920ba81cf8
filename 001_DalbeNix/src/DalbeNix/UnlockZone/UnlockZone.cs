using System;
using System.Collections.Generic;
using DalbeNix.Vault;
using DalbeNix;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace DalbeNix.UnlockZone
{
	/// <summary>
	/// Unlock zone; the collider stays off while locked, and the level and active state come from
	/// the save.
	/// </summary>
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
		#endregion

		Dictionary<ICollecter, Coroutine> _gainCoroutines = new Dictionary<ICollecter, Coroutine>();

		#region Public Properties
		public bool IsLocked { get => _isLocked; set => _isLocked = value; }
		/// <summary>
		/// While locked this always returns false without calling the base, so the collider stays
		/// off whatever the base would decide.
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
		#endregion

		#region events
		public event Action<bool,bool> EventActive;
		public event Action EventSaveLoaded;
		public int Level { get; private set; } = 0;
		public bool IsActive { get; private set; } = false;
		public event Action<Currency, int> EventCharacterPaid;
		#endregion
		#region public functions
		/// <summary>
		/// Raises EventActive for every call, but the unlock event and ApplyStats only run when
		/// value is true, so deactivating never reverses the stats.
		/// </summary>
		public void SetActive(bool value, bool withAnim)
		{
			IsActive = value;
			EventActive?.Invoke(value,withAnim);
			if (value)
			{
				_events.EventZoneUnlocked.Invoke(withAnim);
				Account.ApplyStats();
			}
		}
		public void OnCharactePaid(Currency currency, int value)
		{
			EventCharacterPaid?.Invoke(currency, value);
		}
		#endregion
		#region ICollecterZone
		protected override void OnCollecterStartInteraction(ICollecter collecter)
		{
			StartCoroutine(CurveLerp(collecter));
		}
		protected override void OnCollecterStopInteraction(ICollecter collecter)
		{
			collecter.StopPenalize();
		}
		#endregion
		#region UnityFunctions
		/// <summary>
		/// Fails at load when the account has no stats, because SetActive(true) later calls
		/// ApplyStats on it.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			if (_account.stats == null)
				throw new ArgumentNullException($"Item Stats is null for Account {_account.Id} !");
		}
		void Start()
		{
		}
		#endregion
		#region enumerator
		/// <summary>
		/// Runs once per frame for as long as the collecter reports InteractWithZone, and ends by
		/// itself when that turns false.
		/// </summary>
		System.Collections.IEnumerator CurveLerp(ICollecter collecter)
		{
			while (collecter.InteractWithZone)
			{
				// A collecter holding fewer resources than Level is penalized on every frame it
				// stays in the zone, not once.
				if(collecter.ResourceCount < Level)
				{
					collecter.PenalizeCollecterPaymant();
				}
				yield return null;
			}
		}
		protected virtual bool CollectRessources(ICollecter collecter) 
		{
			// Nothing is spent or reported when the conditions cannot be paid.
			if (!_unlockConditionsData.CanPayConditions())
				return false;
			_unlockConditionsData.DecreaseMoneyNeed();
			OnCharactePaid(_unlockConditionsData.GetCurrency(), _unlockConditionsData.BaseValue);
			return true;
		}
		#endregion
		#region zone function
		/// <summary>
		/// Overwrites Level and IsActive without raising EventActive, so listeners must also handle
		/// EventSaveLoaded to see the restored state.
		/// </summary>
		public void SetSave(ZoneUtils.ZoneSaveData zoneSaveData)
		{
			var data = zoneSaveData.unlockZoneData;
			Level = data.level;
			IsActive = data.IsActive;
			EventSaveLoaded?.Invoke();
		}
		public UnlockConditionsData GetConditionsData()
		{
			return _unlockConditionsData;
		}
		#endregion
		[System.Serializable]
		public class InspectorEvents
		{
			public UnityEvent<bool> EventZoneUnlocked = default;
			public UnityEvent<UnlockZone> EventCurrentConditionSuccess = default;
		}
	}
}
