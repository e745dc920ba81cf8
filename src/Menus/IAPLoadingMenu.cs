/*
 * A Menu subclass with a static reference to the instance that last ran Awake. Through that
 * reference, callers set the message text and make the close button active. Its show and hide
 * hooks only pass through to the base Menu.
 */
using DalbeNix.Menus;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class IAPLoadingMenu : Menu
    {
        private static IAPLoadingMenu m_instance;

        public static IAPLoadingMenu Instance
        {
            get { return m_instance; }
        }

        [SerializeField] private TMPro.TMP_Text message;
        [SerializeField] private GameObject loading;
        [SerializeField] private Button closeButton;
        
        /// <summary>
        /// Instance stays null until this object has awakened, and a later instance replaces an
        /// earlier one.
        /// </summary>
        private void Awake()
        {
            m_instance = this;
        }

        protected override void OnShowStart()
        {
            base.OnShowStart();
        }

        public void SetMessage(string _message)
        {
            message.text = _message;
        }

        public void ShowCloseButton()
        {
            closeButton.gameObject.SetActive(true);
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
