/*
 * Counts down a given number of seconds on a text label and then hides this menu, with a static
 * field pointing at the instance that last ran Awake. Init stores the duration and starts the
 * countdown. The countdown plays the static advertisement sound once and advances on unscaled
 * time, so it keeps running when the game's time scale is zero. Showing the menu calls Show on
 * SpinCoinController after a 0.35 second tween delay.
 */
using System.Collections;
using DG.Tweening;
using DalbeNix.AudioManager;
using DalbeNix.Menus;
using TMPro;
using UnityEngine;

namespace Menus
{
    public class AutoAdsMenu : Menu
    {
        private static AutoAdsMenu m_instance;

        public static AutoAdsMenu Instance
        {
            get { return m_instance; }
        }

        [SerializeField] private TextMeshProUGUI m_timer;
        
        private int m_duration;

        private void Awake()
        {
            m_instance = this;
        }

        public void Init(int duration)
        {
            m_duration = duration;
            StartCoroutine(TimerCoroutine());
        }

        public IEnumerator TimerCoroutine()
        {
            AudioManager.PlayStaticAdvertisement();
            
            float timer = 0;
            // The label shows the remaining seconds formatted with F0. For example, with duration
            // 5 it reads 5 at first and 2 after 2.7 seconds. The timer grows only after each
            // yield, so the first frame always shows the full duration.
            while (timer <= m_duration)
            {
                m_timer.text = Mathf.Abs(m_duration - timer).ToString("F0");
                yield return null;
                timer += Time.unscaledDeltaTime;
            }

            Hide();
        }
        
        protected override void OnShowStart()
        {
            base.OnShowStart();
            DOVirtual.DelayedCall(0.35f, () => { SpinCoinController.Instance.Show(); });
        }

        protected override void OnShowEnd()
        {
            base.OnShowEnd();
        }

        protected override void OnHideStart()
        {
            base.OnHideStart();
        }

        protected override void OnHideEnd()
        {
            base.OnHideEnd();
        }
    }
}
