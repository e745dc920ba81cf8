/*
 * Shows the current level text and a next button; callers add and remove the button's click
 * listeners themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

namespace Menus
{
    public class TestMenu : DalbeNix.Menus.Menu
    {
        private static TestMenu m_instance;
        public static TestMenu Instance => m_instance;

        [SerializeField] private TextMeshProUGUI m_currentLevelText;
        [SerializeField] private Button m_nextButton;

        private void Awake() => m_instance = this;

        /// <summary>
        /// Write-only; it sets the label text directly.
        /// </summary>
        public string CurrentLevelText 
        { 
            set => m_currentLevelText.text = value; 
        }

        public void AddNextButtonListener(UnityAction callback) 
        {
            m_nextButton.onClick.AddListener(callback);
        }

        public void RemoveNextButtonListener(UnityAction callback) 
        {
            m_nextButton.onClick.RemoveListener(callback);
        }
        
        /// <summary>
        /// Locking hides the whole button object rather than making it non-interactable.
        /// </summary>
        public void LockNextButton() => m_nextButton.gameObject.SetActive(false);
        public void UnlockNextButton() => m_nextButton.gameObject.SetActive(true);

        /// <summary>
        /// These overrides are empty and do not call the base, so none of the base menu's hook code
        /// runs for this menu.
        /// </summary>
        protected override void OnShowStart() { }
        protected override void OnShowEnd() { }
        protected override void OnHideStart() { }

        protected override void OnHideEnd() { }
    }
}
