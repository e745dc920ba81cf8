// Stand-in for the publisher SDK's ad manager: there is no ad network here. Every ad is ready and
// is watched to the end at once, unless the host made ads fail (EngineLoop.SetAdsFail): then none
// is ready and a shown ad reports not watched. Each ad shown is written to the log.
using System;
using UnityEngine;

namespace Ketchapp.Ads
{
    public partial class AdManager
    {
        internal static bool s_fail;

        public static AdManager Instance { get; } = new AdManager();

        static AdManager()
        {
            EngineLoop.OnReset += () => s_fail = false;
        }

        public bool IsRewardedReady(string placement) => !s_fail;

        public bool IsInterstitialReady(string placement) => !s_fail;

        public void ShowRewarded(string placement, Action<bool> callback) => Show("Rewarded", placement, callback);

        public void ShowInterstitial(string placement, Action<bool> callback) => Show("Interstitial", placement, callback);

        public void ShowBanner() => Debug.Log("[Ads] Banner shown");

        public void HideBanner() => Debug.Log("[Ads] Banner hidden");

        static void Show(string kind, string placement, Action<bool> callback)
        {
            Debug.Log($"[Ads] {kind} {placement} " + (s_fail ? "failed" : "watched"));
            callback?.Invoke(!s_fail);
        }
    }
}
