// Stand-in for the publisher SDK's in-app purchases: there is no store here. It answers unpaid:
// it stays uninitialized with no products, nothing is unlocked and every purchase fails, unless
// the host's own calls set it (EngineLoop.SetStoreProducts, EngineLoop.SetPurchasesPaid).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Ketchapp.MayoSDK
{
    public static partial class IAP
    {
        public partial class Product
        {
            public string productId;
            public string LocalizedPrice;
        }

        internal static bool s_paid;
        static readonly HashSet<string> s_unlocked = new HashSet<string>();

        public static bool Initialized { get; private set; }
        public static UnityEvent OnInitialized { get; } = new UnityEvent();
        public static UnityEvent OnPurchaseSuccess { get; } = new UnityEvent();
        public static List<Product> AvailableProducts { get; } = new List<Product>();

        static IAP()
        {
            EngineLoop.OnReset += () =>
            {
                s_paid = Initialized = false;
                s_unlocked.Clear();
                AvailableProducts.Clear();
                OnInitialized.RemoveAllListeners();
                OnPurchaseSuccess.RemoveAllListeners();
            };
        }

        public static bool IsUnlocked(string productId) => s_unlocked.Contains(productId);

        /// <summary>Calls back true (and unlocks the product) only when it is on sale and purchases are paid.</summary>
        public static void BuyProductById(string productId, Action<bool> callback)
        {
            bool paid = s_paid && AvailableProducts.Exists(p => p.productId == productId);
            Debug.Log($"[IAP] Purchase {productId} " + (paid ? "paid" : "failed"));
            if (paid)
                s_unlocked.Add(productId);
            callback?.Invoke(paid);
            if (paid)
                OnPurchaseSuccess.Invoke();
        }

        internal static void SetProducts((string productId, string price)[] products)
        {
            AvailableProducts.Clear();
            foreach (var (productId, price) in products)
                AvailableProducts.Add(new Product { productId = productId, LocalizedPrice = price });
            Initialized = true;
            OnInitialized.Invoke();
        }
    }
}
