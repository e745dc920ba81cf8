using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalbeNix.Vault
{
    /// <summary>
    /// Visual stack that keeps one object per currency unit held, skipping currencies listed in
    /// _currencies and unit positions listed in _filters.
    /// </summary>
    public class VaultVisualStack : VaultStack
    {
        [SerializeField] private List<int> _filters = new List<int>();
        [SerializeField] [Space] private Currency[] _currencies;

        private float _accountChangeBuffer;

        private readonly Dictionary<Currency, List<GameObject>> _instances = new Dictionary<Currency, List<GameObject>>();

        protected override void Start()
        {
            base.Start();
        }

        public override void Link(Vault.Account account)
        {
            base.Link(account);

            // Builds one object per unit already held when linking, skipping filtered currencies
            // and positions as change events do, so the stack matches the account before any
            // change events arrive.
            foreach (var currency in Vault.Items)
            {
                var qty = account.Get(currency);

                for (int i = 0; i < qty; i++)
                {
                    SpawnOne(currency);
                }
            }
        }

        public override void Unlink()
        {
            base.Unlink();
        }

        protected override bool IsFiltered(Currency currency)
        {
            return _currencies.Contains(currency);
        }

        protected override bool IsFiltered(int index)
        {
            return _filters.Contains(index);
        }

        protected override void OnCurrencyChanged(Currency currency, float amount, Vector3 position)
        {
            if (IsFiltered(currency))
            {
                return;
            }

            // Turns a signed change into a zero-based unit index: +3 or -3 checks index 2.
            if (IsFiltered((int)Mathf.Abs(amount) - 1))
            {
                return;
            }

            if (amount > 0)
            {
                SpawnOne(currency);
            }
            else
            {
                DeSpawnOne(currency);
            }
        }

        public override GameObject SpawnOne(Currency currency)
        {
            if (IsFiltered(currency))
            {
                return null;
            }

            // The new object's index is the current instance count, so objects are numbered in the
            // order they are added; none is made past the layout's last slot.
            var count = GetAllInstances(currency).Count;

            if (!IsFiltered(count) && count < Max())
            {
                return Create(currency, count);
            }

            return null;
        }

        public override GameObject SpawnOneSomewhere(Currency currency, Vector3 position)
        {
            if (IsFiltered(currency))
            {
                return null;
            }

            var count = GetAllInstances(currency).Count;

            if (!IsFiltered(count) && count < Max())
            {
                var instance = Create(currency, count);

                instance.transform.position = position;

                return instance;
            }

            return null;
        }

        public override void DeSpawnOne(Currency currency)
        {
            var instances = GetAllInstances(currency);

            // Walks from the newest instance back and removes only the first unfiltered one, so
            // filtered positions keep their objects.
            for (int i = instances.Count - 1; i >= 0; i--)
            {
                if (IsFiltered(i))
                {
                    continue;
                }

                var instance = instances[i];

                instances.RemoveAt(i);

                Destroy(instance);

                return;
            }
        }

        public override void Clear()
        {
            foreach (var instances in _instances.Values)
                foreach (var instance in instances)
                    Destroy(instance);
            _instances.Clear();
        }

        /// <summary>
        /// This stack's objects of a currency, oldest first.
        /// </summary>
        private List<GameObject> GetAllInstances(Currency currency)
        {
            if (!_instances.TryGetValue(currency, out var instances))
                _instances[currency] = instances = new List<GameObject>();
            return instances;
        }

        private GameObject Create(Currency currency, int index)
        {
            var go = Instantiate(currency.prefab, transform);
            go.transform.localPosition = GetLocalPosition(index);
            go.transform.localRotation = GetLocalRotation(index);

            GetAllInstances(currency).Add(go);

            return go;
        }
    }
}
