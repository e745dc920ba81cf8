/*
 * Keeps per-currency balances for a named account in a float list indexed by each currency's slot
 * in the vault's Items array, and moves money in and out of it. Gain and Spend find the slot,
 * write the new balance through Store, and then raise the currency's own callbacks and the
 * account's Changed and Stored events. The buy methods check a price with Enough before spending
 * through the same Spend path. Price and its subclasses turn a level into an amount: fixed, from a
 * curve, from a stat formula or from a table.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DalbeNix.Vault
{
    public partial class Vault
    {
        [System.Serializable]
        public partial class Account
        {
            private float _lastSaveTime;

            /// <summary>
            /// Vault.Open, Get and Close match this value to find the account among the saved ones.
            /// </summary>
            [field: SerializeField] public string Id { get; private set; }
            /// <summary>
            /// Holds one balance per currency slot. The list grows only as far as the highest slot
            /// written, and Get(int) reads missing slots as zero.
            /// </summary>
            [field: SerializeField] public List<float> Currencies { get; private set; }
            [field: SerializeField] public float SaveDelay { get; private set; }

            /// <summary>
            /// Raised on every Gain, Spend and SpendAllCurrencies with a signed amount (positive on
            /// gain, negative on spend) and the given position.
            /// </summary>
            public event Action<Currency, float, Vector3> Changed;
            /// <summary>
            /// Carries the same signed amount as Changed, keyed by slot index instead of by
            /// currency.
            /// </summary>
            public event Action<int, float> Stored;

            /// <summary>
            /// Silences only the currency's OnGain, OnSpent and OnEmpty callbacks; Changed and
            /// Stored still fire.
            /// </summary>
            public bool BlockEvents { get; set; }

            public string AccountName => Id;

            /// <summary>
            /// The stat this account's owner levels: ApplyStats raises its level and GetValue reads
            /// its value at that level.
            /// </summary>
            public IncremenTool.IncrementalStat stats;

            public Account(string _id)
            {
                Id         = _id;
                Currencies = new List<float>();
            }

            /// <summary>
            /// The starting amount is written with Store, not added, and only when the currency has
            /// a slot in Items; otherwise the account starts empty.
            /// </summary>
            public Account(string _id, Currency _currency, int _amount) : this(_id)
            {
                if (TryGetCurrencyIndex(_currency, out int index)) Store(index, _amount);
            }

            public void ApplyStats() => stats.CurrentLevel++;

            /// <summary>
            /// Reads the stat rounded at its current level, so each ApplyStats call moves the
            /// result to the next level's value.
            /// </summary>
            public int GetValue() => stats.RoundedValue(stats.CurrentLevel);

            /// <summary>
            /// Pads the list with zeros up to the index before writing. For example, with Count 1
            /// and index 3, three zeros are added to give Count 4, and then slot 3 is overwritten.
            /// A negative index skips the padding, and the indexer throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public void Store(int _currencyIndex, float _currencyAmount)
            {
                while (Currencies.Count <= _currencyIndex)
                    Currencies.Add(0);

                Currencies[_currencyIndex] = _currencyAmount;
            }

            /// <summary>
            /// Writes zero into every existing slot without raising any event.
            /// </summary>
            public void Empty()
            {
                for (int i = 0; i < Currencies.Count; i++) Store(i, 0);
            }

            public void Gain(Currency _currency, float _amount, Vector3 _position = default)
            {
                // A currency missing from Items is ignored: the balance does not change and no
                // events fire.
                if (!TryGetCurrencyIndex(_currency, out int index)) return;

                Store(index, Get(index) + _amount);
                // OnGain receives the new total balance truncated to int, not the amount gained.
                if (!BlockEvents)
                    _currency.OnGain?.Invoke(_position, (int)Get(index));

                Changed?.Invoke(_currency, _amount, _position);
                Stored?.Invoke(index, _amount);
            }

            public void Spend(Currency _currency, float _amount, Vector3 _position = default)
            {
                if (!TryGetCurrencyIndex(_currency, out int index)) return;

                // The balance is clamped at zero, so 30 minus 50 leaves 0, while Changed and
                // Stored below still report the requested -50.
                Store(index, Mathf.Max(0, Get(index) - _amount));
                if (!BlockEvents)
                {
                    // Reads the stored balance again after clamping. Above zero, the new balance
                    // goes to OnSpent; at exactly zero, OnEmpty fires instead.
                    if (Get(index) > 0)
                        _currency.OnSpent?.Invoke(_position, (int)Get(index));
                    else
                        _currency.OnEmpty?.Invoke(_position);
                }

                Changed?.Invoke(_currency, -_amount, _position);
                Stored?.Invoke(index, -_amount);
            }

            /// <summary>
            /// Zeroes every slot and returns each slot's previous balance, keyed by slot index.
            /// </summary>
            public Dictionary<int, float> SpendAllCurrencies(Vector3 _position = default)
            {
                var spent = new Dictionary<int, float>();

                for (int i = 0; i < Currencies.Count; i++)
                {
                    float balance   = Get(i);
                    // A balance minus itself is zero, so every slot ends empty.
                    float remaining = Mathf.Max(0, balance - balance);

                    // Recorded before Store, so the dictionary holds the old balance.
                    spent.Add(i, Get(i));
                    Store(i, remaining);

                    // After Store the slot reads zero, so when events are not blocked the OnEmpty
                    // branch is taken for every slot.
                    if (!BlockEvents)
                    {
                        if (Get(i) > 0)
                            Items[i].OnSpent?.Invoke(_position, (int)Get(i));
                        else
                            Items[i].OnEmpty?.Invoke(_position);
                    }

                    // The reported amount is the negated old balance; a slot holding 120 reports
                    // -120.
                    Changed?.Invoke(Items[i], -balance, _position);
                    Stored?.Invoke(i, -balance);
                }

                return spent;
            }

            /// <summary>
            /// Calls Gain with the default position.
            /// </summary>
            public void Push(Currency _currency, float _amount) => Gain(_currency, _amount);

            /// <summary>
            /// Spends only when the balance covers the amount; otherwise nothing changes.
            /// </summary>
            public bool Pull(Currency _currency, float _amount)
            {
                if (!Enough(_currency, _amount)) return false;
                Spend(_currency, _amount);
                return true;
            }

            /// <summary>
            /// Moves the amount from this account to the other one, if this account holds it.
            /// </summary>
            public bool Push(Account _account, Currency _currency, float _amount)
            {
                // The debit happens first, so the other account is credited only after this one
                // has paid. When Pull fails, neither balance changes.
                if (!Pull(_currency, _amount)) return false;
                _account.Gain(_currency, _amount);
                return true;
            }

            /// <summary>
            /// The level selects the amount for level-dependent prices. A currency without a slot
            /// reads as zero balance.
            /// </summary>
            public bool CanBuyPrice(Price _price, int level = 0)
            {
                if (!Enough(_price.currency, _price.Get(level))) return false;
                return true;
            }

            /// <summary>
            /// Stops at the first price the balance does not cover, and returns true for an empty
            /// array. Each price is compared with the full balance on its own.
            /// </summary>
            public bool CanBuyPrices(Price[] _prices, int level = 0)
            {
                for (int i = 0; i < _prices.Length; i++)
                    if (!CanBuyPrice(_prices[i], level))
                        return false;
                return true;
            }

            /// <summary>
            /// Runs the same check as the array overload, over a list.
            /// </summary>
            public bool CanBuyPrices(List<Price> _prices, int level = 0)
            {
                for (int i = 0; i < _prices.Count; i++)
                    if (!CanBuyPrice(_prices[i], level))
                        return false;
                return true;
            }

            /// <summary>
            /// Runs the same check as CanBuyPrice, then makes a single Spend at that level.
            /// </summary>
            public bool TryBuyPrice(Price _price, int level = 0)
            {
                if (!Enough(_price.currency, _price.Get(level))) return false;
                SpendPrice(_price, level);
                return true;
            }

            /// <summary>
            /// Every price is checked before any is spent, so a failed check leaves all balances
            /// unchanged.
            /// </summary>
            public bool TryBuyPrices(Price[] _prices, int level = 0)
            {
                if (!CanBuyPrices(_prices, level))
                    return false;
                SpendPrices(_prices, level);
                return true;
            }

            public bool TryBuyPrices(List<Price> _prices, int level = 0)
            {
                if (!CanBuyPrices(_prices, level))
                    return false;
                SpendPrices(_prices, level);
                return true;
            }
            
            private void SpendPrice(Price _price, int level = 0) =>
                Spend(_price.currency, _price.Get(level));

            private void SpendPrices(Price[] _prices, int level = 0)
            {
                for (int i = 0; i < _prices.Length; i++)
                    SpendPrice(_prices[i], level);
            }

            private void SpendPrices(List<Price> _prices, int level = 0)
            {
                for (int i = 0; i < _prices.Count; i++)
                    SpendPrice(_prices[i], level);
            }

            /// <summary>
            /// A currency with no slot reads as 0, so only amounts of 0 or less count as enough.
            /// </summary>
            public bool Enough(Currency _currency, float _amount) =>
                Get(_currency) >= _amount;

            /// <summary>
            /// Indexes out of range, including negative ones and slots never written, read as 0
            /// instead of throwing.
            /// </summary>
            public float Get(int index)
            {
                if (index < 0 || index >= Currencies.Count)
                    return default;
                return Currencies[index];
            }

            public float Get(Currency _currency) =>
                TryGetCurrencyIndex(_currency, out int _index) ? Get(_index) : default;
        }

        /// <summary>
        /// In the base price, Get returns 0 for every level, so subclasses override it to supply a
        /// real amount. Print(Account) ignores the account and prints only the number.
        /// </summary>
        [System.Serializable]
        public class Price
        {
            public Currency currency;

            public Currency Currency => currency;

            public virtual string Print(int level = 0)                       => $"{Get(level)} {currency.name}";
            public virtual string Print(Account _account, int level = 0)    => $"{Get(level)}";
            public virtual float  Get(int     level       = 0)                   => 0;
            /// <summary>
            /// True when the account's balance of this currency is at least the amount at the given
            /// level.
            /// </summary>
            public virtual bool   Can(Account _account, int level = 0) => _account.Get(currency) >= Get(level);
        }

        [System.Serializable]
        public class SimplePrice : Price
        {
            /// <summary>
            /// This fixed amount is returned for every level; Amount and Price both expose it.
            /// </summary>
            public float amount;

            public float Amount => amount;
            public float Price  => amount;
            /// <summary>
            /// What the payer holds of this currency, set by whoever checks the price.
            /// </summary>
            public float CurrentAmount { get; set; }

            public SimplePrice(Currency _currency, float _amount)
            {
                currency = _currency;
                amount   = _amount;
            }

            public override float Get(int level = 0) => amount;
        }

        [System.Serializable]
        public class CurvePrice : Price
        {
            /// <summary>
            /// The level is used as the curve's time, so level 3 reads the curve at x = 3.
            /// </summary>
            public AnimationCurve amount;

            public override float Get(int level) => amount.Evaluate(level);
        }

        [System.Serializable]
        public class FormulaPrice : Price
        {
            public IncremenTool.IncrementalStat amount;

            /// <summary>
            /// Evaluates the stat at (level+1)*level, so levels 0, 1, 2 and 3 read the stat at 0,
            /// 2, 6 and 12.
            /// </summary>
            public override float Get(int level) => amount.RoundedValue((level+1)*(level));

            /// <summary>
            /// The price the unlock zones charge: the formula at args.Times. It holds no state
            /// between calls, so there is nothing to restart.
            /// </summary>
            public SimplePrice GetPriceAndUpdate(FormulaPriceArgs args) => new SimplePrice(currency, Get(args.Times));
            public void Restart() { }
        }

        [System.Serializable]
        public class LeveledPrice : Price
        {
            public float[] amounts;

            /// <summary>
            /// Levels past the last entry reuse that entry; amounts {10, 20, 30} at level 5 give
            /// 30. A negative level or an empty array makes the indexer throw.
            /// </summary>
            public override float Get(int level) => level > amounts.Length - 1 ? amounts[amounts.Length - 1] : amounts[level];
        }
    }
}
