/*
 * Older variant of the zone display, driven by events on its parent UnlockZone_OLD rather than by
 * global events. Start finds the zone, registers with it, builds the price widgets and subscribes,
 * then sets visibility from the player's presence and the unlock state. Progress is shown by
 * scaling the fill image: x tracks the enter timer and y the hard-lock amount. Most of these
 * changes queue a layout rebuild one frame later. A payment re-renders only the widget for the
 * paid currency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DalbeNix.Vault;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.UnlockZone
{
	public class VisualZone_OLD : MonoBehaviour
	{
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

		[SerializeField]
		private GameObject _enterTimerDisplay;

		private UnlockZone_OLD _unlockZoneScript;

		private List<PriceRender> _priceDisplayList;

		private void Start()
		{
			// The display sits under its zone, which removes it once unlocked.
			this._unlockZoneScript = this.GetComponentInParent<UnlockZone_OLD>();
			this._unlockZoneScript.SetCurrentVisualZone(this);
			// Has to run before the handlers are wired and before SetDisplay, since both iterate
			// the list Init builds.
			this.Init();
			this._unlockZoneScript.IsPlayerInsideZone.OnValueChanged += this.OnPlayerInsideZoneChanged;
			this._unlockZoneScript.OnCharacterInteracted += this.PlayerInteracted;
			this._unlockZoneScript.OnCharacterTriggerStay += this.UpdateTimer;
			this._unlockZoneScript.OnCharacterPaid += this.UpdatePrice;
			this._unlockZoneScript.Events.OnZoneUnlocked.AddListener(this.ZoneUnlocked);
			// The unlock check runs second and sets the final visibility.
			this.SetDisplay(this._unlockZoneScript.IsPlayerInsideZone.Value);
			this.SetDisplay(!this._unlockZoneScript.Unlock);
			if (this._levelDisplay)
			{
				// The older zone has no level of its own; it shows its area's.
				this._levelDisplay.SetActive(this._unlockZoneScript.AreaLevel != null);
				if (this._unlockZoneScript.AreaLevel != null)
				{
					this._levelText.text = "LVL" + this._unlockZoneScript.AreaLevel.Level;
				}
			}
			// The timer is shown only when the zone has an enter delay.
			this._enterTimerDisplay.SetActive(this._unlockZoneScript.EnterTimer > 0f);
		}

		public void Init()
		{
			this._priceDisplayList = new List<PriceRender>(this._unlockZoneScript.UnlockPrice.Length);
			foreach (Vault.Vault.SimplePrice price in this._unlockZoneScript.UnlockPrice)
			{
				GameObject clone = MonoBehaviour.Instantiate<GameObject>(this._priceRenderer);
				clone.name = string.Format("{0}Text", price.Currency.ToString());
				clone.transform.SetParent((this._parentTransform != null) ? this._parentTransform : base.transform);
				// Unlike the newer display, clones get an identity local transform rather than the
				// template's.
				clone.transform.localPosition = new Vector3(0f, 0f, 0f);
				clone.transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);
				clone.transform.localScale = new Vector3(1f, 1f, 1f);
				clone.SetActive(false);
				PriceRender priceRender = clone.GetComponent<PriceRender>();
				if (priceRender)
				{
					// The remaining amount clamps at zero: a price of 50 with 20 held shows 30,
					// and with 60 held shows 0.
					priceRender.Render(price.Currency, Mathf.CeilToInt(Mathf.Max(0f, price.Price - price.CurrentAmount)), false);
					this._priceDisplayList.Add(priceRender);
				}
			}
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

		public void OnDisable()
		{
			this._unlockZoneScript.IsPlayerInsideZone.OnValueChanged -= this.OnPlayerInsideZoneChanged;
			// This pairs with the += on OnCharacterInteracted in Start.
			this._unlockZoneScript.OnCharacterInteracted -= this.PlayerInteracted;
			this._unlockZoneScript.OnCharacterTriggerStay -= this.UpdateTimer;
			this._unlockZoneScript.OnCharacterPaid -= this.UpdatePrice;
			this._unlockZoneScript.Events.OnZoneUnlocked.RemoveListener(this.ZoneUnlocked);
		}

		/// <summary>
		/// Waits a frame, then has the layout under the rect rebuilt with its new size.
		/// </summary>
		private IEnumerator DirtyRebuild(RectTransform rectTransform)
		{
			yield return null;
			LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
		}

		private void SetDisplay(bool _value)
		{
			if (this._levelDisplay)
			{
				this._levelDisplay.SetActive(_value);
			}
			for (int i = 0; i < this._priceDisplayList.Count; i++)
			{
				this._priceDisplayList[i].gameObject.SetActive(this._unlockZoneScript.LiveDisplayMode == UnlockZone.LiveDisplayModes.Price && _value);
			}
			this._visualFillAmount.transform.parent.gameObject.SetActive(_value);
			if (_value)
			{
				// Rebuilds the bar's layout one frame after it reappears.
				base.StartCoroutine(this.DirtyRebuild(this._visualFillAmount.GetComponent<RectTransform>()));
			}
		}

		private void PlayerEnter()
		{
			if (this._levelDisplay)
			{
				this._levelDisplay.SetActive(false);
			}
			for (int i = 0; i < this._priceDisplayList.Count; i++)
			{
				// Inside the zone, prices stay visible only in Price mode and when the zone either
				// does not unlock on exit or may be activated at any time.
				this._priceDisplayList[i].gameObject.SetActive(this._unlockZoneScript.LiveDisplayMode == UnlockZone.LiveDisplayModes.Price && (!this._unlockZoneScript.UnlockOnExit || this._unlockZoneScript.ActivationType == UnlockZone_OLD.UnlockActivationType.AtAnyTime));
			}
			this._enterTimerDisplay.SetActive(true);
		}

		private void PlayerExit()
		{
			// Level and prices return only while the zone is still locked; the timer hides in
			// every case.
			if (!this._unlockZoneScript.Unlock)
			{
				if (this._levelDisplay)
				{
					this._levelDisplay.SetActive(true);
				}
				for (int i = 0; i < this._priceDisplayList.Count; i++)
				{
					this._priceDisplayList[i].gameObject.SetActive(this._unlockZoneScript.LiveDisplayMode == UnlockZone.LiveDisplayModes.Price);
				}
			}
			this._enterTimerDisplay.SetActive(false);
		}

		private void UpdateTimer(float _value)
		{
			// Skips the update when the player is outside and the zone is not displayed.
			if (!this._unlockZoneScript.IsPlayerInsideZone.Value && !this._unlockZoneScript.IsDisplayed)
			{
				return;
			}
			Vector3 localScale = this._visualFillAmount.transform.localScale;
			// Timer progress drives the horizontal scale: a NormalizedTime of 0.25 gives a
			// quarter-width bar.
			localScale.x = this._unlockZoneScript.NormalizedTime;
			this._visualFillAmount.transform.localScale = localScale;
		}

		private void PlayerInteracted()
		{
			Vector3 localScale = this._visualFillAmount.transform.localScale;
			// Hard-lock progress drives the vertical scale, while x keeps whatever the timer last
			// set.
			localScale.y = this._unlockZoneScript.NormalizedHardLockAmount;
			this._visualFillAmount.transform.localScale = localScale;
			base.StartCoroutine(this.DirtyRebuild(this._visualFillAmount.GetComponent<RectTransform>()));
		}

		private void UpdatePrice(Currency currency, int _value)
		{
			// Widgets are matched to UnlockPrice by index, so the paid currency has to appear in
			// the array; its widget shows the amount the event passes in.
			this._priceDisplayList[Array.FindIndex(this._unlockZoneScript.UnlockPrice, p => p.Currency == currency)].Render(currency, _value, false);
			Vector3 localScale = this._visualFillAmount.transform.localScale;
			localScale.y = this._unlockZoneScript.NormalizedHardLockAmount;
			this._visualFillAmount.transform.localScale = localScale;
			base.StartCoroutine(this.DirtyRebuild(this._visualFillAmount.GetComponent<RectTransform>()));
		}

		private void ZoneUnlocked(bool _value)
		{
			// Unlocking hides the timer and forces the bar to full width, whatever the timer last
			// showed.
			this._enterTimerDisplay.SetActive(false);
			Vector3 localScale = this._visualFillAmount.transform.localScale;
			localScale.x = 1f;
			this._visualFillAmount.transform.localScale = localScale;
		}
	}
}
