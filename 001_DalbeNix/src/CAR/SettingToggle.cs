using System;
using UnityEngine;
using UnityEngine.UI;

namespace CAR
{
    /// <summary>
    /// Unity adds a Button when this component is added, so a Button is always present on the same
    /// GameObject.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class SettingToggle : MonoBehaviour
    {
        [SerializeField]
        private Sprite enabledSprite;

        [SerializeField]
        private Sprite disabledSprite;

        private Button _button;

        private Image _image;

        /// <summary>
        /// Only this class can change the state; other code reads it and listens to the events.
        /// </summary>
        public bool Enabled
        {
            get;
            private set;
        }

        public event Action onEnable;

        public event Action onDisable;

        /// <summary>
        /// The argument is the new state after the switch.
        /// </summary>
        public event Action<bool> onToggle;

        public void Toggle()
        {
        }

        public void SetState(bool enabled)
        {
        }

        public void Setup()
        {
        }

        private void SetEnabled()
        {
        }

        private void SetDisabled()
        {
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }
    }
}
