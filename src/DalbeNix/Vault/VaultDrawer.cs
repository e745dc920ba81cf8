/*
 * Shows one row per Vault currency for a linked account, built from a prefab under the layout.
 * Each row's shown amount starts at the account balance and then follows by adding every change
 * delta from the account's Changed event. Link subscribes and builds the rows. Unlink unsubscribes
 * and destroys them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.Vault {
    public class VaultDrawer : MonoBehaviour {
        [Header("GameObject")]
        public RectTransform self;
        public TMPro.TMP_Text noun;
        public Image background;
        
        public VerticalLayoutGroup layout;
        
        public GameObject prefab;

        public int _maxVisualMoney;
        
        private List<AccountCurrencyDrawer> items = new List<AccountCurrencyDrawer>();
        private Vault.Account account;

        public Color _greenColor;

        public void Initialize() {
            account.Changed += OnCurrencyChangedInWorld;
        }

        /// <summary>
        /// Calling this again without Unlink adds a second subscription and a second set of rows,
        /// so each change would then be counted twice.
        /// </summary>
        public void Link(Vault.Account _account) {
            account = _account;
            Initialize();
            foreach (var currency in Vault.Items) Create(currency);
        }

        public void Unlink() {
            account.Changed -= OnCurrencyChangedInWorld;
            account = null;
            Clear();
        }

        private void OnCurrencyChangedInWorld(Currency currency, float amount, Vector3 position) => TryBump(currency, amount);

        public void TryBump(Currency _currency, float amount) {
            foreach (var acd in items) {
                if(acd.currency == _currency) Bump(acd, _currency, amount);
            }
        }

        /// <summary>
        /// The row keeps a running total: a balance of 10 followed by a change of -3 shows 7.
        /// </summary>
        public void Bump(AccountCurrencyDrawer _acd, Currency _currency, float amount) {
            _acd.amount += amount;
            _acd.Refresh(_acd.amount);
        }

        public AccountCurrencyDrawer Create(Currency currency) {
            var container = Instantiate(prefab, layout.transform);
            var acd = container.GetComponent<AccountCurrencyDrawer>();
            acd.currency = currency;
            // Seeded from the balance at creation so that later deltas add onto the right base.
            acd.amount = account.Get(acd.currency);
            acd.UpdateDisplay(acd.currency);
            items.Add(acd);

            return acd;
        }

        public void Clear() {
            // Runs backwards so that RemoveAt never shifts an entry that has not been visited yet.
            for (int i = items.Count - 1; i >= 0; --i) {
                Object.Destroy(items[i].gameObject);
                items.RemoveAt(i);
            }
        }
    }
}
