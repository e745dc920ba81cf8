using System;
using System.Collections.Generic;
using UnityEngine;
using DalbeNix.Core;
using DalbeNix.Core.DesignPatterns;
using DalbeNix.RemoteConfigs;
using Command = DalbeNix.Orion.Orion.Command;
using System.Collections;
using Sirenix.OdinInspector;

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
        
        public bool IsBannerDisplayed { get { return false; } }
        public bool IsRewardedVideoAvailable { get { return false; } }
        public bool IsInterstitialAvailable { get { return false; } }
        public bool DebugNoAds { get { return false; } }
        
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
        }
        
        protected void Start() {
        }
        
        protected void Update() {
        }
 
        private void OnApplicationFocus(bool focus) {
        }

        public float AdsTime() { return 0.0f; }
        
        public void Initialize() {
        }
        
        public void SetAutoAds(bool _value) {
        }
        
        public void HideBanner() {
        }
        
        public void ShowBanner(bool _force = false) {
        }
        
        public void ShowInterstitial(string _placement, System.Action<bool> _callback = null) {
        }
        
        public void ProposeRewardedVideo(string _placement) {
        }

        public void ShowRewardedVideo(string _placement, System.Action<bool> _callback = null) {
        }
        
        [Command("Ads Integration/Show Not Found Ads")]
        public void ShowAdsIntegration() {
        }
        
        protected void AdsManagerDebug(string _value) {
        }
        
        private void CheckInterstitialAvailablity() {
        }
        
        private void CheckRewardVideoAvailablity() { 
        }

        protected Coroutine DelayedCall(float _delay, System.Action _callback) { return null; }
        
        protected IEnumerator DelayedCallIEnumerator(float _delay, System.Action _callback) { return null; }

        private void ManageAutoAds() {
        }

        [OnRemoteConfigsUpdated]
        private static void OnRemoteConfigsUpdatedExample() {
        }

        private void UpdateSafeArea(bool isBannerDisplayed) {
        }
   
    }
#endif
}
