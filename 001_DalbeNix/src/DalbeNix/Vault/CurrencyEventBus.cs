using System;
using UnityEngine;

namespace DalbeNix.Vault {
    /// <summary>
    /// Every account's gains and spends, with where they happened, for the world stacks and HUD
    /// panels to follow.
    /// </summary>
    public static class CurrencyEventBus {
        public static event Action<Currency, float, Vector3> OnCurrencyChangedInWorld;

        public static void Raise(Currency currency, float amount, Vector3 position) =>
            OnCurrencyChangedInWorld?.Invoke(currency, amount, position);
    }
}
