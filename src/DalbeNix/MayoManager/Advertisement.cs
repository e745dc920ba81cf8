using System;
using System.Collections.Generic;
using UnityEngine;
using DalbeNix.Core;
using DalbeNix.Core.DesignPatterns;
using DalbeNix.RemoteConfigs;
using Command = DalbeNix.Orion.Orion.Command;
using System.Collections;
using Sirenix.OdinInspector;
using Ketchapp.Ads;
using DalbeNix.Menus;
using Menus;

namespace DalbeNix.MayoManager
{
#if MAYO_MANAGER_USES_ADS
    public class Advertisement : Singleton<Advertisement>
    {
        [SerializeField] protected   bool        m_autoInitAtStart                              = false;
        [SerializeField] [RemoteConfig] protected   float       m_checkAdsAvailablityEvery      = 10.0f;
        [Space]
        [SerializeField] protected   bool        m_showBannerAtStart                            = false;    
        [SerializeField] protected   float       m_showBannerAtStartDelay                       = 0.0f;
        [SerializeField] [RemoteConfig] protected   bool        m_autoAdsEnable                 = false;
        [SerializeField] protected   GameObject  m_autoAdsMenuRef                               = null;
        [SerializeField] protected   string      m_autoAdsPlacement                             = "auto_ads";
        [SerializeField] [RemoteConfig] protected   int         m_autoAdsEvery                  = 120;
        [SerializeField] [RemoteConfig] protected   bool        m_autoAdsPreview                = true;
        [SerializeField] [RemoteConfig] protected   int         m_autoAdsCountdown              = 3;
        [SerializeField] [RemoteConfig] protected   bool        m_autoAdsForceNoSleep           = false;
        [SerializeField]
        private   float        _firstInterstitialAt                           = 5.0f;
        [SerializeField]
        private   float        _interstitialDelay                             = 3.0f;
        
        protected                    bool        m_isBannerDisplayed;
        protected                    bool        m_bIsBannerDisplayed;
        protected                    bool        m_isInterstitialAvailable;
        protected                    bool        m_bIsInterstitialAvailable;
        protected                    bool        m_isRewardedVideoAvailable;
        protected                    bool        m_bIsRewardedVideoAvailable;
        protected                    bool        m_isCountdownStarted;
        
        protected   static           int         showAdsEvery;
        protected   static           float       m_lastAdsAt                                    = 0.0f;
        
        protected                    float       m_lastCheckTime;
        protected                    bool        autoAds;
        protected                    bool        autoAdsDisplayed;
        protected   static           bool        autoAdsForceNoSleep;
        
        protected                    bool        debugEnableLog;
        protected                    bool        debugShowDebugger;
        protected                    bool        debugNoAds;
        
        [RemoteConfig]
        private   static int        m_interEvery;
        private   float        _elapsedTimeSinceLastInter                     = 100;

        private   KetchappCustomConstants m_ketchappCustomConstants;
        private   int          m_ketchappInterstitialDelay                    = -1;
        
        public bool IsBannerDisplayed { get { return m_isBannerDisplayed; } }
        public bool IsRewardedVideoAvailable { get { return m_isRewardedVideoAvailable; } }
        public bool IsInterstitialAvailable { get { return m_isInterstitialAvailable; } }
        public bool DebugNoAds { get { return debugNoAds; } }
        
        public   Action OnBannerDisplayed;
        public   Action OnBannerNotDisplayed;
        public   Action OnInterstitialAvailable;
        public   Action OnInterstitialNotAvailable;
        public   Action OnInterstitialShow;
        public   Action OnInterstitialHide;
        public   Action OnRewardedVideoAvailable;
        public   Action OnRewardedVideoNotAvailable;
        public   Action OnRewardedShow;
        public   Action OnRewardedHide;

        protected override void Awake() {
            base.Awake();
        }
        
        protected void Start() {
            if (m_autoInitAtStart)
                Initialize();
        }
        
        protected void Update() {
            _elapsedTimeSinceLastInter += Time.unscaledDeltaTime;
            ManageAutoAds();
            if (Time.unscaledTime - m_lastCheckTime < m_checkAdsAvailablityEvery)
                return;
            m_lastCheckTime = Time.unscaledTime;
            CheckInterstitialAvailablity();
            CheckRewardVideoAvailablity();
        }
 
        private void OnApplicationFocus(bool focus) {
        }

        public float AdsTime() { return Time.unscaledTime - m_lastAdsAt; }
        
        public void Initialize() {
            m_lastCheckTime = Time.unscaledTime;
            SetAutoAds(m_autoAdsEnable);
            CheckInterstitialAvailablity();
            CheckRewardVideoAvailablity();
            if (m_showBannerAtStart)
                DelayedCall(m_showBannerAtStartDelay, () => ShowBanner());
        }
        
        public void SetAutoAds(bool _value) {
            autoAds = _value;
        }
        
        public void HideBanner() {
            AdManager.Instance.HideBanner();
            m_isBannerDisplayed = false;
            OnBannerNotDisplayed?.Invoke();
        }
        
        public void ShowBanner(bool _force = false) {
            if (m_isBannerDisplayed && !_force)
                return;
            AdManager.Instance.ShowBanner();
            m_isBannerDisplayed = true;
            OnBannerDisplayed?.Invoke();
        }
        
        public void ShowInterstitial(string _placement, System.Action<bool> _callback = null) {
            // None before the first delay of the session, nor sooner than the delay after the last.
            if (Time.unscaledTime < _firstInterstitialAt || _elapsedTimeSinceLastInter < _interstitialDelay || !AdManager.Instance.IsInterstitialReady(_placement)) {
                _callback?.Invoke(false);
                return;
            }
            OnInterstitialShow?.Invoke();
            AdManager.Instance.ShowInterstitial(_placement, _watched => {
                _elapsedTimeSinceLastInter = 0;
                m_lastAdsAt = Time.unscaledTime;
                OnInterstitialHide?.Invoke();
                _callback?.Invoke(_watched);
            });
        }
        
        public void ProposeRewardedVideo(string _placement) {
        }

        public void ShowRewardedVideo(string _placement, System.Action<bool> _callback = null) {
            OnRewardedShow?.Invoke();
            AdManager.Instance.ShowRewarded(_placement, _watched => {
                m_lastAdsAt = Time.unscaledTime;
                OnRewardedHide?.Invoke();
                _callback?.Invoke(_watched);
            });
        }
        
        [Command("Ads Integration/Show Not Found Ads")]
        public void ShowAdsIntegration() {
        }
        
        protected void AdsManagerDebug(string _value) {
        }
        
        private void CheckInterstitialAvailablity() {
            m_bIsInterstitialAvailable = m_isInterstitialAvailable;
            m_isInterstitialAvailable = AdManager.Instance.IsInterstitialReady(null);
            if (m_isInterstitialAvailable != m_bIsInterstitialAvailable)
                (m_isInterstitialAvailable ? OnInterstitialAvailable : OnInterstitialNotAvailable)?.Invoke();
        }
        
        private void CheckRewardVideoAvailablity() { 
            m_bIsRewardedVideoAvailable = m_isRewardedVideoAvailable;
            m_isRewardedVideoAvailable = AdManager.Instance.IsRewardedReady(null);
            if (m_isRewardedVideoAvailable != m_bIsRewardedVideoAvailable)
                (m_isRewardedVideoAvailable ? OnRewardedVideoAvailable : OnRewardedVideoNotAvailable)?.Invoke();
        }

        protected Coroutine DelayedCall(float _delay, System.Action _callback) { return StartCoroutine(DelayedCallIEnumerator(_delay, _callback)); }
        
        protected IEnumerator DelayedCallIEnumerator(float _delay, System.Action _callback) {
            yield return new WaitForSecondsRealtime(_delay);
            _callback?.Invoke();
        }

        /// <summary>
        /// Every m_autoAdsEvery seconds after the last ad: the countdown menu (when previewed) counts
        /// m_autoAdsCountdown seconds, then the interstitial shows and the wait starts again.
        /// </summary>
        private void ManageAutoAds() {
            if (!autoAds || m_isCountdownStarted || AdsTime() < m_autoAdsEvery)
                return;
            m_isCountdownStarted = true;
            if (m_autoAdsPreview)
                MenuManager.Instance.Show<AutoAdsMenu>().Init(m_autoAdsCountdown);
            DelayedCall(m_autoAdsPreview ? m_autoAdsCountdown : 0f, () => ShowInterstitial(m_autoAdsPlacement, _watched => {
                m_lastAdsAt = Time.unscaledTime;
                m_isCountdownStarted = false;
            }));
        }

        [OnRemoteConfigsUpdated]
        private static void OnRemoteConfigsUpdatedExample() {
            Advertisement ads = Instance;
            if (ads == null)
                return;
            ads.m_autoAdsEnable = RemoteSettingsKey.autoAdsEnable;
            ads.m_autoAdsEvery = RemoteSettingsKey.autoAdsEvery;
            ads.m_checkAdsAvailablityEvery = RemoteSettingsKey.checkAdsAvailablityEvery;
            ads.SetAutoAds(ads.m_autoAdsEnable);
        }

        private void UpdateSafeArea(bool isBannerDisplayed) {
        }
   
    }
#endif
}
