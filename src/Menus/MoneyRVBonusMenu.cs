/*
 * A rewarded-video offer menu that also shows a money amount in its title; the ad button wiring
 * comes from RVMenu.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class MoneyRVBonusMenu : RVMenu
    {
        private static MoneyRVBonusMenu m_instance = null;
        
        public static MoneyRVBonusMenu Instance => m_instance;

        [SerializeField]
        protected TextMeshProUGUI _title;

        protected override void Awake()
        {
            m_instance = this;

            // base.Awake also sets RVMenu.Instance to this object and subscribes to the ad button,
            // so it must still run.
            base.Awake();
        }

        public void SetAmount(int amount)
        {
            // Writes the number as it is, so 250 shows as 250.
            _title.text = amount.ToString();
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
