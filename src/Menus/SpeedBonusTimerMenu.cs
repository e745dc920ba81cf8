using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DalbeNix.Menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    /// <summary>
    /// Gauge menu that drains a fill image over TimerDuration seconds and then steps the UI back.
    /// </summary>
    public class SpeedBonusTimerMenu : DalbeNix.Menus.Menu
    {
        private static SpeedBonusTimerMenu m_instance = null;
        
        public static SpeedBonusTimerMenu Instance => m_instance;
        
        [SerializeField] 
        private Image _gauge;
        
        private TweenerCore<float, float, FloatOptions> _tween;
        
        /// <summary>
        /// Set TimerDuration before showing; OnShowStart reads it to build the tween.
        /// </summary>
        private float _timerDuration;

        private void Awake()
        {
            m_instance = this;
        }
        
        public float TimerDuration 
        { 
            get => _timerDuration;
            set => _timerDuration = value;
        }

        protected override void OnShowStart()
        {
            base.OnShowStart();
            // Refill first so each showing starts from a full gauge.
            _gauge.fillAmount = 1;
            // Linear easing keeps the drain even: with TimerDuration 5, fill drops by 0.2 each
            // second.
            _tween = _gauge.DOFillAmount(0, TimerDuration).SetEase(Ease.Linear);
        }

        protected override void OnShowEnd()
        {
            base.OnShowEnd();
            _tween.Play();
            // When the gauge empties, the menu closes itself through MenuManager.Back.
            _tween.OnComplete(() => MenuManager.Instance.Back()); 
        }

        protected override void OnHideStart()
        {
            base.OnHideStart();
        }

        protected override void OnHideEnd()
        {
            // Killing the tween on hide stops a later completion from calling Back again after the
            // menu is gone.
            _tween.Kill();
            base.OnHideEnd();
        }
    }
}
