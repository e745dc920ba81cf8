// Stand-in for the publisher SDK's cross promotion and GDPR consent: there is no promo server or
// consent screen here; each call is written to the log, and a promo interstitial closes at once.
using System;
using UnityEngine;

namespace Ketchapp.MayoSDK
{
    public static partial class CrossPromo
    {
        public static void CheckGdprCountry() => Debug.Log("[CrossPromo] CheckGdprCountry");
        public static void GetGdprValue() => Debug.Log("[CrossPromo] GetGdprValue");
        public static void ShowGdpr() => Debug.Log("[CrossPromo] ShowGdpr");
        public static void ShowSquare(RectTransform rectTransform) => Debug.Log("[CrossPromo] ShowSquare " + rectTransform.name);
        public static void HideSquare() => Debug.Log("[CrossPromo] HideSquare");

        public static void ShowInterstitial(Action onInterstitialClosed)
        {
            Debug.Log("[CrossPromo] ShowInterstitial");
            onInterstitialClosed?.Invoke();
        }
    }
}
