/*
 * Keeps the currency list and the saved account table as static state behind a scene component,
 * and offers helpers to format amounts and spawn animated currency objects. Awake copies the
 * inspector fields into statics, so code reading Items, Format or the jump interval needs this
 * component to have woken first; the execution order attribute runs it early. The account list
 * lives in a static save object that loads when the type is first used. Open creates and registers
 * accounts in it, Close removes them, and Save writes it back under the same key. Callers that
 * need the vault ready register with OnInitialized, which runs them once Initialize is called.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DalbeNix.Core;
using DalbeNix.Core.Save;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DalbeNix.Vault
{
    [DefaultExecutionOrder(-1000)]
    public partial class Vault : MonoBehaviour
    {
        /// <summary>
        /// Loaded once, when the class is first touched, under the game name plus _Data; Save
        /// writes back under the same key.
        /// </summary>
        public static VaultSaveData data = DataManager.Get<VaultSaveData>(SaveType.Json, GameInfo.Name + "_Data");

        /// <summary>
        /// When set, Awake calls Initialize right after filling the statics; otherwise other code
        /// must call Initialize before queued OnInitialized callbacks run.
        /// </summary>
        [Header("Settings")]
        public bool initializedOnAwake;

        /// <summary>
        /// This numeric format string is passed to ToString for every displayed amount.
        /// </summary>
        public string     format;
        /// <summary>
        /// Holds suffixes for successive powers of a thousand, with the first one for thousands.
        /// </summary>
        public string[]   formats;
        /// <summary>
        /// The minimum (x) and maximum (y) jump height; each jump animation picks a random value
        /// between them.
        /// </summary>
        public Vector2    jumpAnimationForceInterval;
        [Header("Items")]
        public Currency[] items;

        /// <summary>
        /// Slot 0 of Items is treated as the main currency.
        /// </summary>
        public static Currency   MainCurrency => Items[0];
        public static Currency[] Items;
        private static string    Format;
        private static string[]  Formats;
        public static Vector2    JumpAnimationForceInterval;

        public static Vault Instance { get; private set; }

        private static Action onInitialized;
        
        private static bool initialized = false;

        public void Awake()
        {
            // A Vault that wakes later replaces Instance and every static copied here.
            Instance                   = this;
            Items                      = items;
            Format                     = format;
            Formats                    = formats;
            JumpAnimationForceInterval = jumpAnimationForceInterval;
            if (initializedOnAwake)
                Initialize();
        }

        public static bool IsInitialized() => initialized;

        /// <summary>
        /// Runs the action at once if the vault is already initialized; otherwise queues it.
        /// </summary>
        public static void OnInitialized(Action _action)
        {
            if (IsInitialized()) _action();
            else onInitialized += _action;
        }

        public void Initialize()
        {
            // The flag is set before the callbacks run, so a callback that calls OnInitialized
            // runs its action at once instead of queueing it. Clearing the delegate afterwards
            // makes each queued action run once.
            initialized = true;
            onInitialized?.Invoke();
            onInitialized = null;
        }

        /// <summary>
        /// Picks the largest suffix whose threshold, 4 × 1000^(i+1), the amount reaches, then
        /// divides by that power of 1000. With two suffixes, 5000 passes 4000 for the first but not
        /// 4,000,000, giving 5000 / 1000 = 5 plus the first suffix; 3999 stays unsuffixed. Without
        /// Formats, the amount is printed unscaled with Format.
        /// </summary>
        public static string FormatCurrencyAmount(float _amount)
        {
            string suffix = "";
            int    power  = 0;
            if (Formats == null)
                return _amount.ToString(Format);
            for (int i = 0; i < Formats.Length; i++)
            {
                if (_amount >= (4 * System.Math.Pow(10, 3 * (i + 1))))
                {
                    suffix = Formats[i];
                    power  = i + 1;
                }
                else
                    break;
            }

            return (_amount / System.Math.Pow(10, 3 * power)).ToString(Format) + suffix;
        }

        /// <summary>
        /// Compares with Equals and returns the first matching slot, skipping null slots. The index
        /// stays -1 when no slot matches or when Items is not set yet.
        /// </summary>
        public static bool TryGetCurrencyIndex(Currency _currency, out int index)
        {
            index = -1;
            if (Items == null) return false;

            for (int i = 0; i < Items.Length; i++)
            {
                if (Items[i] == null) continue;
                if (Equals(Items[i], _currency))
                {
                    index = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets or creates the account: a new one is appended to the saved list, and the id
        /// "player" also becomes mainAccount.
        /// </summary>
        public static Account Open(string _id)
        {
            if (!Get(_id, out Account account))
            {
                account = new Account(_id);
                data.accounts.Add(account);
            }

            if (_id == "player")
                mainAccount = account;

            return account;
        }

        /// <summary>
        /// Scans the whole list without stopping, so with duplicate ids the last match is returned.
        /// </summary>
        private static bool Get(string _id, out Account account)
        {
            account = default;
            for (int i = 0; i < data.accounts.Count; i++)
                if (_id == data.accounts[i].Id)
                    account = data.accounts[i];
            return account != null;
        }

        public static Account mainAccount;

        /// <summary>
        /// Removes the account from the in-memory saved list only; Save writes the list out.
        /// </summary>
        public static bool Close(string _id)
        {
            Account account;
            if (!Get(_id, out account)) return false;

            data.accounts.Remove(account);
            return true;
        }
        
        public static void Save()
        {
            DataManager.Save(SaveType.Json, GameInfo.Name + "_Data");
        }

        /// <summary>
        /// The gain goes to the registered account with that id. Open creates one if _account's id
        /// is not in the list yet.
        /// </summary>
        public void AddCurrency(Currency _currency, int _amount, Account _account) =>
            Open(_account.Id).Gain(_currency, _amount);

        /// <summary>
        /// Opens the account, so an unknown id is created and registered as a side effect.
        /// </summary>
        public (Currency Currency, float Balance) FindAccount(string _id, Currency _currency) =>
            (_currency, Open(_id).Get(_currency));

        /// <summary>
        /// Returns null for a currency without a slot in Items and for any VirtualCurrency;
        /// otherwise it instantiates the prefab with identity rotation.
        /// </summary>
        public static GameObject CreateCurrencyPrefab(Currency _currency, Vector3 _position)
        {
            int index;
            if (!TryGetCurrencyIndex(_currency, out index)) return null;
            if (_currency is VirtualCurrency)
                return null;

            return Instantiate(_currency.prefab, _position, Quaternion.identity);
        }

        public static CurrencyCollectible CreateCurrencyCollectible(Currency currency, int amountGain,
            Vector3  position, Quaternion rotation)
        {
            GameObject         go     = CreateCurrencyPrefab(currency, position);
            if (go == null) return null;
            go.transform.rotation = rotation;
            // The CurrencyCollectible component is added at runtime and given the currency and
            // amount as its item.
            CurrencyCollectible script = go.AddComponent<CurrencyCollectible>(); 
            script.item = new Currency.Item(currency,amountGain);
            return script;
        }
        
        public static CurrencyCollectible CreateCurrencyCollectible(Currency currency, int amountGain,
            Vector3  position, bool          randomizeRotation = true)
        {
            GameObject go = CreateCurrencyPrefab(currency, position);
            if (go == null) return null;
            // Random.rotation gives a random orientation; otherwise the rotation is identity.
            go.transform.rotation = randomizeRotation ? Random.rotation : Quaternion.identity;
            CurrencyCollectible script = go.AddComponent<CurrencyCollectible>();
            script.item = new Currency.Item(currency,amountGain);
            return script;
        }

        /// <summary>
        /// Matches on the anim field rather than identity, so the first entry sharing that anim is
        /// returned; null slots are skipped.
        /// </summary>
        public static bool TryGetCurrency(Currency _currency, out Currency currency)
        {
            currency = null;
            foreach (var _currencyCat in Items)
            {
                if (_currencyCat == null || _currency.anim != _currencyCat.anim) continue;
                currency = _currencyCat;
                return true;
            }
            return false;
        }
        
        
        public static bool TryGetIndexCurrency(int index, out Currency currency)
        {
            currency = null;
            // A null slot within range still returns true, with a null currency.
            if (index<0 || index >= Items.Length) return false;
            currency = Items[index];
            return true;
        }

        public static Currency[] Currencies()
        {
            return Items;
        }

        public static void CurrencyJumpAnimation(Currency _currency, Vector3 _from, Vector3 _to, 
            float duration = 0.5f, Action _then = null,  bool destroyAtEnd = true)
        {
            GameObject go = CreateCurrencyPrefab(_currency, _from);
            // When nothing is spawned, the callback still runs at once, so code waiting on it
            // carries on.
            if (go == null)
            {
                _then?.Invoke();
                return;
            }

            // The height is picked between x and y of the interval, and the tween makes one hop
            // over duration seconds.
            float force = Random.Range(JumpAnimationForceInterval.x, JumpAnimationForceInterval.y);
            go.transform.DOJump(_to, force, 1, duration).OnComplete(() =>
            {
                // The callback runs before the object is destroyed.
                _then?.Invoke();
                if (destroyAtEnd)
                    Destroy(go);
            });
        }

        /// <summary>
        /// Jumps a currency collectible from one position to another.
        /// </summary>
        /// <param name="_currency">Item</param>
        /// <param name="_amount">Amount</param>
        /// <param name="_from">Initial position</param>
        /// <param name="_to">Final position</param>
        /// <param name="duration">Time it needs to jump to the final position.</param>
        /// <param name="_then">Gets called after it has arrived at destination.</param>
        public static void CurrencyJumpIntoCollectible(Currency _currency, int _amount, Vector3 _from, Vector3 _to, float duration = 0.5f,
            Action<Collectible> _then = null, bool destroyAtEnd = false)
        {
            Collectible item = CreateCurrencyCollectible(_currency, _amount, _from);
            // Unlike CurrencyJumpAnimation, a failed spawn returns without calling _then. Because
            // destroyAtEnd defaults to false, the collectible stays in the scene after landing.
            if (item == null) return;

            float force = Random.Range(JumpAnimationForceInterval.x, JumpAnimationForceInterval.y);
            item.transform.DOJump(_to, force, 1, duration).OnComplete(() =>
            {
                _then?.Invoke(item);
                if (destroyAtEnd)
                    Destroy(item.gameObject);
            });
        }
    }
}
