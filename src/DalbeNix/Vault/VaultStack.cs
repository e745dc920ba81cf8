/*
 * Abstract base for visual stacks tied to a Vault.Account. The slot count and each slot's local
 * position and rotation come from a StackSettings component on the same GameObject, fetched
 * lazily. Link subscribes OnAccountChange to the account, and that handler passes each change that
 * is not filtered out on to the subclass's OnCurrencyChanged. Subclasses supply spawning and
 * removal. ItemValue starts at _baseItemValue in Start.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace DalbeNix.Vault {
    public abstract class VaultStack : MonoBehaviour {
        #region Inspector/Serializable Fields

        /// <summary>
        /// Copied into ItemValue at Start, and later spawns may overwrite ItemValue.
        /// </summary>
        [SerializeField, Header("Item")] protected int _baseItemValue;

        [SerializeField]
        protected float _size;

        [SerializeField, Header("Mode"),]
        protected SpawnMode _spawnMode;

        [SerializeField]
        protected float _duration;

        [SerializeField]
        protected Ease _ease;

        [SerializeField, Header("Debug"), Space]
        protected bool _testWithDummyAccount;

        [SerializeField]
        protected int _testAmount;

        /// <summary>
        /// Set by Link and cleared by Unlink, and its Changed event drives the stack.
        /// </summary>
        [SerializeField, Header("Object References"),]
        protected Vault.Account _account;
        [SerializeField]
        protected int _ghost;

        /// <summary>
        /// Indexed by slot, with null entries marking empty slots.
        /// </summary>
        [SerializeField]
        protected List<GameObject> _items;

        /// <summary>
        /// Maps a move order to a slot index, as read by MoveItem.
        /// </summary>
        [SerializeField]
        protected List<int> _indexes;

        #endregion

        private StackSettings _cachedSettings;

        public List<GameObject> Items => _items;
        
        [field: SerializeField]
        public float ItemValue { get; protected set; }

        /// <summary>
        /// GetComponent runs until it returns a component, and that result is then reused.
        /// </summary>
        private StackSettings _stackSettings {
            get {
                if (_cachedSettings == null) _cachedSettings = GetComponent<StackSettings>();
                return _cachedSettings;
            }
        }

        public enum SpawnMode {
            Move,
            Jump, 
            Scale
        }

        #region Primary/Core Behaviour Methods

        protected virtual void Start() {
            ItemValue = _baseItemValue;
        }

        /// <summary>
        /// Slot count comes from the layout on the same GameObject.
        /// </summary>
        public int Max() => _stackSettings.Max();

        /// <summary>
        /// Does not push the current balance; a subclass that needs it overrides this method.
        /// </summary>
        public virtual void Link(Vault.Account account) {
            account.Changed += OnAccountChange;
            _account = account;
            _testWithDummyAccount = false;
        }

        /// <summary>
        /// Call only after Link, because it unsubscribes from whatever _account holds.
        /// </summary>
        public virtual void Unlink() {
            _account.Changed -= OnAccountChange;
            _account = null;
        }

        /// <summary>
        /// A change reaches OnCurrencyChanged only when IsFiltered returns false, and the default
        /// never filters.
        /// </summary>
        protected void OnAccountChange(Currency currency, float amount, Vector3 position) {
            if(!IsFiltered(currency)) OnCurrencyChanged(currency, amount, position);
        }

        protected virtual bool IsFiltered(Currency currency) => false;
        protected virtual bool IsFiltered(int index) => false;

        protected abstract void OnCurrencyChanged(Currency currency, float amount, Vector3 position);

        public virtual Vector3 GetLocalPosition(int index) => _stackSettings.GetLocalPosition(index);

        public virtual Quaternion GetLocalRotation(int index) => _stackSettings.GetLocalRotation(index);

        public abstract GameObject SpawnOne(Currency currency);
        
        public abstract GameObject SpawnOneSomewhere(Currency currency, Vector3 position);

        public abstract void DeSpawnOne(Currency currency);

        /// <summary>
        /// Entries are nulled rather than removed, so the list length and slot indexing stay
        /// intact.
        /// </summary>
        public virtual void Clear() {
            for (int i = _items.Count - 1; i >= 0; i--) {
                if (_items[i] != null) Destroy(_items[i]);
                _items[i] = null;
            }
        }

        /// <summary>
        /// The target is the slot stored at _indexes[lastIndex + 1], so a lastIndex of 2 moves to
        /// _indexes[3], and _indexes must hold at least lastIndex + 2 entries. Jump mode makes a
        /// single jump 1.5 units high. Scale and Move both use a plain local move.
        /// </summary>
        protected Tween MoveItem(Transform item, int lastIndex) {
            switch (_spawnMode) {
                case SpawnMode.Jump: {
                    Vector3 endPos = _stackSettings.GetLocalPosition(_indexes[lastIndex + 1]);
            
                    return item.DOLocalJump(endPos, 1.5f, 1, _duration).SetEase(_ease);
                }
                
                case SpawnMode.Move: {
                    return item.DOLocalMove(_stackSettings.GetLocalPosition(_indexes[lastIndex + 1]), _duration).SetEase(_ease);
                }
            }

            return item.DOLocalMove(_stackSettings.GetLocalPosition(_indexes[lastIndex + 1]), _duration).SetEase(_ease);
        }

        #endregion

        #region Getters & Setters

        /// <summary>
        /// Local position of slot 0 from the layout, whether or not an item is there.
        /// </summary>
        public Vector3 GetFirstExistingPosition() => _stackSettings.GetLocalPosition(0);

        /// <summary>
        /// Local position of the top slot, Max() - 1.
        /// </summary>
        public Vector3 GetLastExistingPosition() => _stackSettings.GetLocalPosition(Max() - 1);

        /// <summary>
        /// Local position of the highest slot whose item exists and is active. When there is none,
        /// index -1 is passed to the layout.
        /// </summary>
        public virtual Vector3 GetNextExistingPosition() => _stackSettings.GetLocalPosition(
            _items.FindLastIndex(x => x != null && x.activeSelf)
        );

        #endregion
    }
}
