/*
 * Fades a CanvasGroup's alpha to cover the screen (alpha 1) or reveal it (alpha 0) over a colored
 * background image. Setup stores the color and durations that the fade coroutines read later, so
 * it must run before Close or Open; Transitioner does this. Close and Open activate the GameObject
 * and start the fade through RestartCoroutine, passing _fader by reference so the running fade is
 * tracked. Each fade invokes its callback once the alpha tween ends.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using DalbeNix.Values;
using DalbeNix.Values.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.Menus.Transitions
{
    public class UiFader : MonoBehaviour
    {
        #region Fields

        private CanvasGroup m_canvasGroup;
        Coroutine _fader;

        [SerializeField]
        Image _background;

        float _closeDuration;
        float _openDuration;

        #endregion

        #region Properties

        public CanvasGroup CanvasGroup
        {
            get
            {
                if (m_canvasGroup == null)
                    m_canvasGroup = GetComponent<CanvasGroup>();
                return m_canvasGroup;
            }
        }

        #endregion

        #region Public Methods

        public void Setup(Color color, float closeDuration, float openDuration)
        {
            {
                _background.color = color;

                _closeDuration = closeDuration;
                _openDuration = openDuration;
            }
        }

        /// <summary>
        /// Stops every coroutine on this component, including a pending fade and its callback. It
        /// then sets alpha to 1 at once but does not activate the GameObject.
        /// </summary>
        public void CloseInstantly()
        {
            StopAllCoroutines();

            CanvasGroup.alpha = 1f;
        }

        public void Close(AnimationCurve curve, [Optional] Action onEnd)
        {
            // Activation is required because Unity cannot start a coroutine on an inactive
            // GameObject, and Transitioner deactivates this one after opening.
            gameObject.SetActive(true);
            this.RestartCoroutine(FadingIn(curve, onEnd), ref _fader);
        }

        IEnumerator FadingIn(AnimationCurve curve, Action onEnd)
        {
            // Brief 0.05 s pause before the fade toward full alpha begins.
            yield return new WaitForSeconds(0.05f);
            // Tweens alpha to 1 over _closeDuration along the given curve; onEnd runs only after
            // the tween finishes.
            yield return CanvasGroup.AlphaLocalTo(1f, overTime: _closeDuration, animationCurve: curve);

            if (onEnd != null)
                onEnd();
        }

        IEnumerator FadingOut(AnimationCurve curve, Action onEnd)
        {
            // Tweens alpha to 0 over _openDuration without an initial pause.
            yield return CanvasGroup.AlphaLocalTo(0f, overTime: _openDuration, animationCurve: curve);
            MessageErrors.Debug("TRANISEST", " OPENNING POPP OUT");

            if (onEnd != null)
                onEnd();
        }

        public void Open(AnimationCurve curve, [Optional] Action onEnd)
        {
            var go = gameObject;
            if (go == null) return;
            go.SetActive(true);
            this.RestartCoroutine(FadingOut(curve, onEnd), ref _fader);
        }

        #endregion
    }
}
