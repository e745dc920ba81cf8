using DG.Tweening;
using DalbeNix.AudioManager;
using DalbeNix.Menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    /// <summary>
    /// Magnet offer; after it finishes showing it plays its sound. The magnet gauge opens
    /// only once the ad is watched (RvBonus).
    /// </summary>
    public class MagnetRVBonusMenu : RVMenu
    {
        private static MagnetRVBonusMenu m_instance = null;
        
        public static MagnetRVBonusMenu Instance => m_instance;

        protected override void Awake()
        {
            // Set before base.Awake so this instance is stored even if base setup throws.
            m_instance = this;

            base.Awake();
        }

        protected override void OnShowStart()
        {
            base.OnShowStart();
        }


        protected override void OnShowEnd()
        {
            base.OnShowEnd();
            AudioManager.Instance.Play("stickBonus", SoundCategory.SFX);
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
