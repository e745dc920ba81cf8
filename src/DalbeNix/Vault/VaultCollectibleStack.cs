/*
 * Keeps a fixed row of collectible pickups for one currency that follows a linked account's
 * balance. Each whole ItemValue of positive change spawns a pickup that flies from the change's
 * position into a free slot, and each whole ItemValue of negative change shrinks away the highest
 * occupied slot. Remainders carry over between changes in _accountChangeBuffer. Start must run
 * before Link or any spawn, because it builds _slots and _items sized by Max(). Collecting a
 * pickup frees its slot, destroys it and, for a player account, credits the profile.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace DalbeNix.Vault {
    public partial class VaultCollectibleStack : VaultStack {
        /// <summary>
        /// Calls carrying any other currency are ignored by every spawn and despawn method here.
        /// </summary>
        [SerializeField, Space] private Currency _currency; 
        /// <summary>
        /// One entry per slot, where index equals its list position and a null collectible marks
        /// the slot as free.
        /// </summary>
        private List<ItemIndex> _slots;
        /// <summary>
        /// Slot search starts here, so new items keep filling upward past lower holes until the
        /// search wraps back to slot 0.
        /// </summary>
        private int _lastCreationIndex;
        /// <summary>
        /// Change not yet turned into items. With ItemValue 10, a change of +25 spawns two items
        /// and leaves 5, and a later +5 brings it to 10 and spawns one more.
        /// </summary>
        private float _accountChangeBuffer;

        private struct ItemIndex {
            public int index;
            public Collectible collectible;
        }
        
        protected override void Start() {
            base.Start();
            _slots = new List<ItemIndex>();
            // Filled with nulls so that CreateCollectible can assign by slot index.
            _items = new List<GameObject>(new GameObject[Max()]);
            for (var i = 0; i < Max(); i++) {
                var item = new ItemIndex {index = i};
                _slots.Add(item);
            }
        }

        public override void Link(Vault.Account account) {
            account.Changed += OnAccountChange;
            _account = account;
            _testWithDummyAccount = false;
            // The whole current balance is fed in as one positive change, so a balance of 35 with
            // ItemValue 10 spawns three items and buffers 5.
            if(_account != null) OnAccountChange(_currency, _account.Get(_currency), transform.position);
        }
        public override void Unlink() {
            _account.Changed -= OnAccountChange;
            _account = null;
        }

        /// <summary>
        /// Floor division, so an account value of 35 with ItemValue 10 gives 3 and outputs 10.
        /// </summary>
        private int GetItemCountFromAccountValue(float accountValue, out float itemValue) {
            itemValue = ItemValue;
            var count = Mathf.FloorToInt(accountValue / itemValue);
            return count;
        }

        protected override void OnCurrencyChanged(Currency currency, float amount, Vector3 position) {
            if (currency == _currency) {
                if (amount > 0) {
                    _accountChangeBuffer += amount;
                    // The ItemValue > 0 test stops the loop from running forever at zero value.
                    // When no slot is free the loop breaks and the unspent amount stays buffered.
                    while (ItemValue > 0 && _accountChangeBuffer >= ItemValue) {
                        var index = FindFirstAvailableIndex(out var lastIndex);
                        if (index == -1) break;

                        var item = CreateCollectible(currency, index, Mathf.RoundToInt(ItemValue));
                        // Tweens to the item's own slot position, starting from the change's
                        // position, so the pickup flies in from where the change happened.
                        item.transform.DOMove(item.transform.position, _duration).ChangeStartValue(position).SetEase(_ease);
                        _accountChangeBuffer -= ItemValue;
                    }
                }
                else if(amount < 0) {
                    // Example: a buffer of 5 with a change of -17 becomes -12, one item is
                    // removed, and -2 remains.
                    _accountChangeBuffer += amount;
                    // Stops once no slot is occupied, leaving the negative remainder to cancel out
                    // later gains.
                    while (_accountChangeBuffer <= -ItemValue && _slots.Exists(x => x.collectible != null)) {
                        DeSpawnOne(currency);
                        _accountChangeBuffer += ItemValue;
                    }
                }
            }
        }

        /// <summary>
        /// Scales the item up from zero in its slot without touching the buffer; returns null for
        /// another currency or a full stack.
        /// </summary>
        public override GameObject SpawnOne(Currency currency) {
            if (currency == _currency) {
                
                var index = FindFirstAvailableIndex(out var lastIndex);
                if (index != -1) {
                    var item = CreateCollectible(currency, index, Mathf.RoundToInt(ItemValue));
                    item.transform.DOScale(item.transform.localScale, _duration).ChangeStartValue(Vector3.zero).SetEase(_ease);
                    return item.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Places the item at the given world position at once, with no tween, instead of at its
        /// slot.
        /// </summary>
        public override GameObject SpawnOneSomewhere(Currency currency, Vector3 position) {
            if (currency == _currency) {
                var index = FindFirstAvailableIndex(out var lastIndex);
                if (index != -1) {
                    var item = CreateCollectible(currency, index, Mathf.RoundToInt(ItemValue));
                    item.transform.position = position;
                    return item.gameObject;
                }
            }
            return null;
        }

        public override void DeSpawnOne(Currency currency) {
            if (currency == _currency) {
                for (int i = _slots.Count - 1; i >= 0; i--) {
                    if (_slots[i].collectible != null) {
                        var item = _slots[i].collectible;
                        // The slot is freed before the shrink tween runs, so slot searches and
                        // counts are already correct while the object is still visible.
                        _slots[i] = new ItemIndex { index = _slots[i].index, collectible = null };
                        item.transform.DOScale(Vector3.zero, _duration).SetEase(_ease).OnComplete(() => Destroy(item.gameObject));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Slots are reset to empty and the search restarts at slot 0.
        /// </summary>
        public override void Clear() {
            base.Clear();
            for (var i = 0; i < _slots.Count; i++) {
                _slots[i] = new ItemIndex {index = i};
            }
            _lastCreationIndex = 0;
        }
        
        /// <summary>
        /// The pickup prefab of the stack's currency.
        /// </summary>
        private GameObject GetItem() => _currency.prefab;

        /// <summary>
        /// The caller must pass a free index within Max(). The prefab is parented to this stack and
        /// posed by the slot layout, and amountGain becomes both the pickup's amount and the new
        /// ItemValue.
        /// </summary>
        public CurrencyCollectible CreateCollectible(Currency currency, int index, int amountGain, bool enableCollider = true) {
            var item = Instantiate(GetItem(), transform);
            item.transform.localPosition = GetLocalPosition(index);
            item.transform.localRotation = GetLocalRotation(index);
            
            var itemContainer = item.AddComponent<CurrencyCollectible>();
            itemContainer.currency = currency;
            itemContainer.amount = amountGain;
            itemContainer.Colider.enabled = enableCollider;
            // The slot is found by reference, so it is freed wherever the pickup sits. The profile
            // is credited with ItemValue at collection time, not with the pickup's own amount.
            itemContainer.onCollected.AddListener((collecter,collectible) => {
                Debug.Log("OnCollected : " + collectible.name);
                var collectedIndex = _slots.FindIndex(x => x.collectible == collectible);
                if (collectedIndex != -1) _slots[collectedIndex] = new ItemIndex {index = collectedIndex};
                Destroy(collectible.gameObject);
                if(_account is PlayerAccount playerAccount) playerAccount.Profile.Gain(currency, ItemValue);
            });
            
            // References above index are dropped from _items without destroying their objects,
            // while _slots keeps tracking them.
            for (int i = _items.Count - 1; i > index; i--) {
                _items[i] = null;
            }
            
            _items[index] = item.gameObject;
            _slots[index] = new ItemIndex{collectible = itemContainer ,index = index};
            // Rounding feeds back into ItemValue: a fractional value such as 2.4 becomes 2 after
            // the first spawn.
            ItemValue = itemContainer.amount;
            
            return itemContainer;
        }

        /// <summary>
        /// Returns the first free slot at or above _lastCreationIndex and moves the marker there,
        /// and order receives the same value. Example with Max 5: if slots 0–3 are filled, slot 1
        /// is then freed, and the marker is at 4, the next call returns 4. The call after that
        /// finds nothing at 4 or above, resets to 0 and returns 1.
        /// </summary>
        private int FindFirstAvailableIndex(out int order) {
            order = -1;
            for (var i = 0; i < _slots.Count; i++) {
                if (_slots[i].collectible == null) {
                    if (i < _lastCreationIndex) continue;
                    _lastCreationIndex = i;
                    order = i;
                    return i;
                }
            }
            // Once the last used index is at the top, the search starts again from slot 0.
            if (_lastCreationIndex > 0 && _lastCreationIndex >= Max() - 1) {
                _lastCreationIndex = 0;
                // After the reset the marker is 0, so this recursion cannot recurse again and
                // returns -1 when every slot is full.
                return FindFirstAvailableIndex(out order);
            }
            return -1;
        }

        /// <summary>
        /// World position of the highest occupied slot's item, the one DeSpawnOne removes next, or
        /// Vector3.zero when empty.
        /// </summary>
        public override Vector3 GetNextExistingPosition() {
            for (int i = _slots.Count - 1; i >= 0; i--) {
                if (_slots[i].collectible != null) {
                    return _slots[i].collectible.transform.position;
                }
            }
            
            return Vector3.zero;
        }
    }
}
