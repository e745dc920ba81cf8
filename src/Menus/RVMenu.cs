/*
 * Base for menus that offer a rewarded video. It listens to its RewardedVideoButton's OnRvSuccess
 * and raises it again as RewardedVideoSuccessEvent, passing itself as the argument, so a listener
 * can tell which offer menu was rewarded.
 */
using System;
using DalbeNix.Menus.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Menus
{
    public class RVMenu : DalbeNix.Menus.Menu
    {
        private static RVMenu m_instance = null;

        public static RVMenu Instance => m_instance;

        [SerializeField]
        protected RewardedVideoButton _rewardedVideoButton;

        public event Action<RVMenu> RewardedVideoSuccessEvent;
        
        /// <summary>
        /// Subclasses that override this must call base.Awake, or the ad success is never passed
        /// on.
        /// </summary>
        protected virtual void Awake()
        {
            m_instance = this;
            _rewardedVideoButton.OnRvSuccess += OnRvSuccess;
        }

        private void OnRvSuccess()
        {
            RewardedVideoSuccessEvent?.Invoke(this);
        }

        private void OnDestroy()
        {
            // Unsubscribes so the button no longer calls back into a destroyed menu.
            _rewardedVideoButton.OnRvSuccess -= OnRvSuccess;
        }

        protected override void OnShowStart()
        {
            base.OnShowStart();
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
