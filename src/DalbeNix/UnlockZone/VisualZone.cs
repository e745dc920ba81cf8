/*
 * Drives the on-screen display of one unlock zone: the level label, one remaining-price widget per
 * currency, the hard-lock fill bar, the enter-timer countdown and a success effect with sound.
 * Awake clones one price widget per zone price. Start sets the initial visibility and subscribes
 * to global events, and OnEnable ties visibility to whether the player is inside the zone. Most
 * updates go through Refresh, which waits one frame and then copies the zone's timer, fill and
 * remaining-price values into the widgets. Player entry and exit swap the idle view (level and
 * prices) for the timer, and Update counts the timer down each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DalbeNix.AudioManager;
using DalbeNix.Core.Save;
using DalbeNix.Vault;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.UnlockZone
{
	public class VisualZone : MonoBehaviour
	{
		[SerializeField]
		private UnlockZone _unlockZone;

		[SerializeField]
		private GameObject _root;

		[SerializeField]
		private GameObject _levelDisplay;

		[SerializeField]
		private TextMeshProUGUI _levelText;

		[SerializeField]
		private GameObject _priceRenderer;

		[SerializeField]
		private Transform _parentTransform;

		[SerializeField]
		private Image _visualFillAmount;

		/// <summary>
		/// Holds a ProgressBarRender and a CounterRender among its children; both are looked up
		/// each time they are needed rather than cached.
		/// </summary>
		[SerializeField]
		private GameObject _enterTimerDisplay;

		[SerializeField]
		private ParticleSystem _onConditionSuccessFX;

		[SerializeField]
		private AudioData _onConditionSuccessAudio;

		/// <summary>
		/// Built in Init with one entry per price clone that carries a PriceRender, and read by
		/// index alongside PriceList.
		/// </summary>
		private List<PriceRender> _priceDisplayList;

		public bool IsActive { get; private set; }

		private void Awake()
		{
			// Runs in Awake, before OnEnable wires the inside-zone handler, so the widget list
			// exists before anything iterates it.
			this.Init();
		}

		private void OnDestroy()
		{
			// Removes the three global listeners that Start adds; they stay attached across
			// disable and enable, not just while enabled.
			EventManager.RemoveListener<float>(EventID.OnUnlockZoneTimerUpdated, this.UpdateTimer);
			EventManager.RemoveListener<Currency, int>(EventID.OnUnlockZonePriceUpdated, this.UpdatePrice);
			EventManager.RemoveListener<UnlockZone>(EventID.OnUnlockZoneConditionSuccess, this.OnConditionSuccess);
		}

		private void OnPlayerInsideZoneChanged(bool _value)
		{
			if (_value)
			{
				this.PlayerEnter();
				return;
			}
			this.PlayerExit();
		}

		private void Start()
		{
			// The state-based call below runs second, so whether the zone is Active decides the
			// initial visibility.
			this.SetDisplay(this._unlockZone.IsPlayerInsideZone.Value);
			this.SetDisplay(this._unlockZone.State.Value == UnlockZone.States.Active);
			if (this._levelDisplay)
			{
				// Shown when the zone has its own level or belongs to an area; the zone's own
				// level wins in the text, so Level 2 gives "LVL2".
				this._levelDisplay.SetActive(this._unlockZone.Level > 0 || this._unlockZone.AreaLevel != null);
				if (this._unlockZone.Level > 0)
				{
					this._levelText.text = "LVL" + this._unlockZone.Level;
				}
				else if (this._unlockZone.AreaLevel != null)
				{
					this._levelText.text = "LVL" + this._unlockZone.AreaLevel.Level;
				}
			}
			// The countdown exists only for zones with an enter delay.
			this._enterTimerDisplay.SetActive(this._unlockZone.TriggerDelay > 0f);
			EventManager.AddListener<float>(EventID.OnUnlockZoneTimerUpdated, this.UpdateTimer);
			EventManager.AddListener<Currency, int>(EventID.OnUnlockZonePriceUpdated, this.UpdatePrice);
			EventManager.AddListener<UnlockZone>(EventID.OnUnlockZoneConditionSuccess, this.OnConditionSuccess);
			// First fill of the widgets, without the success effect.
			this.Refresh(false);
		}

		public void Init()
		{
			this._priceDisplayList = new List<PriceRender>(this._unlockZone.PriceList.Count);
			foreach (Vault.Vault.Price price in this._unlockZone.PriceList)
			{
				GameObject clone = Instantiate<GameObject>(this._priceRenderer);
				clone.name = string.Format("{0}Text", price.Currency.ToString());
				// Falls back to this object when no parent is set; the template's local transform
				// is then copied so every clone sits where the template does.
				clone.transform.SetParent((this._parentTransform != null) ? this._parentTransform : base.transform);
				clone.transform.localPosition = this._priceRenderer.transform.localPosition;
				clone.transform.localRotation = this._priceRenderer.transform.localRotation;
				clone.transform.localScale = this._priceRenderer.transform.localScale;
				// Hidden until SetDisplay or PlayerEnter decides visibility, and rendered with 0
				// until the first refresh.
				clone.SetActive(false);
				PriceRender priceRender = clone.GetComponent<PriceRender>();
				if (priceRender)
				{
					priceRender.Render(price.Currency, 0, false);
					this._priceDisplayList.Add(priceRender);
				}
			}
		}

		private void Refresh(bool isCallback)
		{
			// Each call starts its own coroutine, so several events in one frame give several
			// refreshes.
			base.StartCoroutine(this.RefreshRoutine(isCallback));
		}

		private void RefreshAfterLoadingSave()
		{
			// After a save loads, a player standing in an already unlocked zone gets the outside
			// view with the timer hidden; level and prices stay hidden because PlayerExit restores
			// them only for an Active zone.
			if (!this._unlockZone.IsPlayerInsideZone.Value)
			{
				return;
			}
			if (this._unlockZone.IsUnlocked)
			{
				this.PlayerExit();
			}
		}

		private IEnumerator RefreshRoutine(bool isCallback)
		{
			// Waits one frame before reading the zone's values.
			yield return null;
			if (this._enterTimerDisplay)
			{
				this._enterTimerDisplay.GetComponentInChildren<ProgressBarRender>(true).FillAmount = this._unlockZone.NormalizedTime;
			}
			if (this._visualFillAmount)
			{
				this._visualFillAmount.fillAmount = this._unlockZone.NormalizedHardLockAmount;
			}
			// Each price shows what the zone still lacks of it.
			List<Vault.Vault.Price> prices = this._unlockZone.PriceList;
			// Bounded by both lists, since the widget list can be shorter than PriceList.
			for (int i = 0; i < this._priceDisplayList.Count && i < prices.Count; i++)
			{
				// Remaining equals price minus what the zone's account holds, rounded up: a price
				// of 100 with 37.5 held renders 63.
				this._priceDisplayList[i].Render(prices[i].Currency, Mathf.CeilToInt(prices[i].Get() - this._unlockZone.Account.Get(prices[i].Currency)), isCallback);
			}
			// Only a condition-success refresh plays the effect and the sound.
			if (isCallback && this._onConditionSuccessFX)
			{
				this._onConditionSuccessFX.Play();
			}
			if (isCallback && this._onConditionSuccessAudio)
			{
				this._onConditionSuccessAudio.Play();
			}
			yield break;
		}

		private void SetActive(bool value, bool withAnim)
		{
			this.IsActive = value;
			base.gameObject.SetActive(value);
		}

		private IEnumerator ActiveRootWithDelay(bool value)
		{
			yield return null;
			this.SetActiveRoot(value);
			yield break;
		}

		/// <summary>
		/// Shows or hides the root together with every price widget, and refreshes the values when
		/// showing.
		/// </summary>
		private void SetActiveRoot(bool value)
		{
			this._root.SetActive(value);
			for (int i = 0; i < this._priceDisplayList.Count; i++)
			{
				this._priceDisplayList[i].gameObject.SetActive(value);
			}
			if (value)
			{
				this.Refresh(false);
			}
		}

		public void OnEnable()
		{
			// Paired with OnDisable, so the save-loaded hook and the inside-zone handler exist
			// only while enabled.
			SaveData.RegisterToLoaded(this.RefreshAfterLoadingSave);
			this._unlockZone.IsPlayerInsideZone.OnValueChanged += this.OnPlayerInsideZoneChanged;
		}

		public void OnDisable()
		{
			SaveData.UnregisterToLoaded(this.RefreshAfterLoadingSave);
			this._unlockZone.IsPlayerInsideZone.OnValueChanged -= this.OnPlayerInsideZoneChanged;
		}

		private void SetDisplay(bool _value)
		{
			if (this._levelDisplay)
			{
				this._levelDisplay.SetActive(_value);
			}
			if (this._onConditionSuccessFX)
			{
				this._onConditionSuccessFX.Stop();
			}
			for (int i = 0; i < this._priceDisplayList.Count; i++)
			{
				// Prices show only in Price display mode and when the display is on.
				this._priceDisplayList[i].gameObject.SetActive(this._unlockZone.LiveDisplayMode == UnlockZone.LiveDisplayModes.Price && _value);
			}
			// Acts on the fill bar's parent so everything grouped with the bar hides with it;
			// there is no null check here, so _visualFillAmount has to be assigned.
			this._visualFillAmount.transform.parent.gameObject.SetActive(_value);
			if (_value)
			{
				this.Refresh(false);
			}
		}

		private void PlayerEnter()
		{
			if (this._levelDisplay)
			{
				this._levelDisplay.SetActive(false);
			}
			if (this._onConditionSuccessFX)
			{
				this._onConditionSuccessFX.Stop();
			}
			for (int i = 0; i < this._priceDisplayList.Count; i++)
			{
				// Inside the zone, prices stay visible only in Price mode and when the zone does
				// not wait for resources to be spent.
				this._priceDisplayList[i].gameObject.SetActive(this._unlockZone.LiveDisplayMode == UnlockZone.LiveDisplayModes.Price && !this._unlockZone.ShouldWaitForResourcesToBeSpent);
			}
			this._enterTimerDisplay.SetActive(true);
		}

		private void PlayerExit()
		{
			// Level and prices come back only for a zone that is still Active; the timer hides in
			// every case.
			if (this._unlockZone.State.Value == UnlockZone.States.Active)
			{
				if (this._levelDisplay)
				{
					this._levelDisplay.SetActive(true);
				}
				for (int i = 0; i < this._priceDisplayList.Count; i++)
				{
					this._priceDisplayList[i].gameObject.SetActive(this._unlockZone.LiveDisplayMode == UnlockZone.LiveDisplayModes.Price);
				}
			}
			this._enterTimerDisplay.SetActive(false);
		}

		private void UpdateTimer(float _value)
		{
			// The event is global and carries no zone, so each display checks its own zone and
			// refreshes only when the player is inside or the zone is visible.
			if (!this._unlockZone.IsPlayerInsideZone.Value && !this._unlockZone.IsVisible)
			{
				return;
			}
			this.Refresh(false);
		}

		private void UpdatePrice(Currency currency, int _value)
		{
			// The arguments are ignored; every price is re-read from the zone.
			this.Refresh(false);
		}

		private void OnConditionSuccess(UnlockZone unlockZone)
		{
			// The event is global, so only this display's own zone is handled.
			if (unlockZone != this._unlockZone)
			{
				return;
			}
			if (this._levelDisplay)
			{
				// Rewrites the label with the zone's own Level, even if Start showed the area
				// level.
				this._levelText.text = "LVL" + unlockZone.Level;
			}
			this.Refresh(true);
		}

		private void Update()
		{
			if (!this._unlockZone.IsPlayerInsideZone.Value)
			{
				return;
			}
			// The countdown runs while the enter delay does; then the timer hides.
			if (this._unlockZone.State.Value == UnlockZone.States.Active)
			{
				if (this._unlockZone.NormalizedTime < 1f)
				{
					if (this._enterTimerDisplay.activeSelf)
					{
						// Shows whole seconds left: a ShowedTimer of 2.6 renders as 3.
						this._enterTimerDisplay.transform.GetComponentInChildren<CounterRender>().Render(Mathf.RoundToInt(this._unlockZone.ShowedTimer));
						return;
					}
				}
				else if (this._enterTimerDisplay.activeSelf)
				{
					this._enterTimerDisplay.SetActive(false);
				}
			}
		}
	}
}
