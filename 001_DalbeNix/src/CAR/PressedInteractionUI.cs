using System;
using UnityEngine;

namespace UnityDALTERO.PerfectZone
{
    /// <summary>
    /// The power bar of a pressed interaction: it fills while pressed and drains when released.
    /// </summary>
    public class PressedInteractionUI : MonoBehaviour
    {
        [SerializeField] private float _fillSpeed = 1f;
        [SerializeField] private float _removeSpeed = 1f;

        private float _progress;

        public void StartInteraction(bool withPerfectZone, Action onReady)
        {
            _progress = 0f;
            gameObject.SetActive(true);
            onReady?.Invoke();
        }

        public float FillingUp(float dt) => _progress = Mathf.Clamp01(_progress + _fillSpeed * dt);

        public float RemovingProgress(float dt) => _progress = Mathf.Clamp01(_progress - _removeSpeed * dt);

        public void EndPressEvent(bool toBePressed) => HidePowerBarAndImpulseScreen();

        public void HidePowerBarAndImpulseScreen() => gameObject.SetActive(false);

        public void ResetPressedInteractionUI()
        {
            _progress = 0f;
            HidePowerBarAndImpulseScreen();
        }
    }
}
