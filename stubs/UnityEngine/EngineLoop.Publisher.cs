// Host-only setters for the publisher SDK stand-in (stubs/Publisher); Reset clears them.
namespace UnityEngine
{
    public static partial class EngineLoop
    {
        /// <summary>Ads are no longer ready and a shown ad reports not watched (true), or back to normal.</summary>
        public static void SetAdsFail(bool fail) => Ketchapp.Ads.AdManager.s_fail = fail;

        /// <summary>The store is reached: these products are on sale; the SDK raises OnInitialized.</summary>
        public static void SetStoreProducts(params (string productId, string price)[] products) => Ketchapp.MayoSDK.IAP.SetProducts(products);

        /// <summary>Purchases of products on sale succeed (true), or fail again (false).</summary>
        public static void SetPurchasesPaid(bool paid) => Ketchapp.MayoSDK.IAP.s_paid = paid;
    }
}
