/*
 * Makes a button flip a boolean setting saved in PlayerPrefs, swapping its sprite and raising
 * events on each change. On enable it loads the saved value (default on), then wires the click to
 * Toggle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CAR
{
    [RequireComponent(typeof(Button))]
    public class SettingToggle : MonoBehaviour
    {
        [SerializeField]
        private Sprite enabledSprite;

        [SerializeField]
        private Sprite disabledSprite;

        private Button _button;

        private Image _image;

        public bool Enabled
        {
            get;
            private set;
        }

        public event Action onEnable;

        public event Action onDisable;

        public event Action<bool> onToggle;

        public void Toggle()
        {
            SetState(!Enabled);
            // SetState has already raised onEnable or onDisable, so onToggle listeners see the new
            // Enabled value.
            onToggle?.Invoke(Enabled);
        }

        public void SetState(bool enabled)
        {
            if (enabled) SetEnabled();
            else SetDisabled();
            // The state is kept under the object's name (one toggle per setting).
            PlayerPrefs.SetInt(name, enabled ? 1 : 0);
        }

        public void Setup()
        {
            _button = GetComponent<Button>();
            _image = GetComponent<Image>();
            // A missing key reads as 1, so a new setting starts enabled; loading also rewrites the
            // value and raises onEnable or onDisable.
            SetState(PlayerPrefs.GetInt(name, 1) == 1);
        }

        private void SetEnabled()
        {
            Enabled = true;
            // Only Button is required, so the Image may be absent.
            if (_image != null) _image.sprite = enabledSprite;
            onEnable?.Invoke();
        }

        private void SetDisabled()
        {
            Enabled = false;
            if (_image != null) _image.sprite = disabledSprite;
            onDisable?.Invoke();
        }

        private void OnEnable()
        {
            Setup();
            // OnDisable removes this same listener, so re-enabling adds no duplicate.
            _button.onClick.AddListener(Toggle);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(Toggle);
        }
    }
}
