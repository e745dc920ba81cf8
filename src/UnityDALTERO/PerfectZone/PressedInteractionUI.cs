using System;
using System.Collections;
using UnityEngine;

namespace UnityDALTERO.PerfectZone
{
    /// <summary>
    /// The power bar of a pressed interaction, shown with its perfect zone when asked: it is ready
    /// once a finger is down, fills while pressed and drains when released.
    /// </summary>
    public class PressedInteractionUI : MonoBehaviour
    {
        [SerializeField] private float _fillSpeed = 1f;
        [SerializeField] private float _removeSpeed = 1f;
        [SerializeField] private GameObject _perfectZone;

        private float _progress;

        public void StartInteraction(bool withPerfectZone, Action onReady)
        {
            _progress = 0f;
            gameObject.SetActive(true);
            _perfectZone.SetActive(withPerfectZone);
            StartCoroutine(WaitForPress(onReady));
        }

        private IEnumerator WaitForPress(Action onReady)
        {
            yield return new WaitUntil(() => Input.touchCount > 0 || Input.GetMouseButton(0));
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
