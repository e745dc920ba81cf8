using System.Collections.Generic;
using System.Linq;
using DalbeNix.Bags;
using DalbeNix.Pooling;
using UnityEngine;

namespace DalbeNix.Vault
{
    /// <summary>
    /// Visual stack that keeps one pooled object per currency unit held, skipping currencies listed
    /// in _currencies and unit positions listed in _filters.
    /// </summary>
    public class VaultVisualStack : VaultStack
    {
        [SerializeField] private List<int> _filters = new List<int>();
        [SerializeField] [Space] private Currency[] _currencies;

        private float _accountChangeBuffer;

        protected override void Start()
        {
            base.Start();
        }

        public override void Link(Account account)
        {
            base.Link(account);

            // Builds one object per unit already held when linking, so the stack matches the
            // account before any change events arrive.
            foreach (var currency in account.Currencies)
            {
                var qty = account.GetCurrency(currency);

                for (int i = 0; i < qty; i++)
                {
                    Create(currency, i);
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

            // Turns a signed change into a zero-based unit index: +3 checks index 2, -3 checks
            // index -2.
            if (IsFiltered((int)(amount > 0 ? amount - 1 : amount + 1)))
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
            // order they are added.
            var count = Vault.Account.GetAllInstances(currency).Length;

            // A count of 0 checks index 1, not 0, so a filter on index 0 does not stop the first
            // unit from spawning.
            if (!IsFiltered(count > 0 ? count - 1 : count + 1))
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

            var count = Vault.Account.GetAllInstances(currency).Length;

            if (!IsFiltered(count > 0 ? count - 1 : count + 1))
            {
                var instance = Create(currency, count);

                instance.transform.position = position;

                return instance;
            }

            return null;
        }

        public override void DeSpawnOne(Currency currency)
        {
            var instances = Vault.Account.GetAllInstances(currency);

            // Walks from the newest instance back and removes only the first unfiltered one, so
            // filtered positions keep their objects.
            for (int i = instances.Length - 1; i >= 0; i--)
            {
                if (IsFiltered(i))
                {
                    continue;
                }

                var instance = instances[i];

                // Delinks before handing the object back through Content.Dematerialize.
                DeLink(instance);

                Content.Dematerialize(instance);

                return;
            }
        }

        public override void Clear()
        {
            Content.Clear();
        }

        private GameObject Create(Currency currency, int index)
        {
            var go = PoolManager.Instance.GetGameObject(Child);
            // Keeps the pooled object's scale, because SetParent with worldPositionStays false can
            // still leave a different local scale from the new parent.
            var buffer = go.transform.localScale;

            if (Id.MergeType == MergeType.AddNewItemsAtIndex)
            {
                go.transform.SetParent(Content.Parent, false);
                go.transform.localScale = buffer;
            }

            Content.Add(go, new ElementData(index, currency, Vault.Account));

            Link(go, currency, index, Vault.Account);

            return go;
        }
    }
}
