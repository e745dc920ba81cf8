using UnityEngine;

namespace DalbeNix.Vault
{
    public partial class Vault
    {
        /// <summary>
        /// What an unlock zone passes to price one payment step by formula.
        /// </summary>
        public class FormulaPriceArgs
        {
            public float ProgressInPercentage;
            public int Times;
            public int StackTimes;
        }

        public partial class Account
        {
            /// <summary>
            /// Moves from the other account what it holds of the price, up to what this account
            /// still lacks of it; true once this account holds the whole price.
            /// </summary>
            public bool Withdraw(Price _price, Account _from)
            {
                float amount = Mathf.Min(_price.Get() - Get(_price.currency), _from.Get(_price.currency));
                if (amount > 0)
                    _from.Push(this, _price.currency, amount);
                return Get(_price.currency) >= _price.Get();
            }

            public bool Withdraw(Price[] _prices, Account _from)
            {
                bool paid = true;
                for (int i = 0; i < _prices.Length; i++)
                    paid = Withdraw(_prices[i], _from) && paid;
                return paid;
            }
        }
    }
}
