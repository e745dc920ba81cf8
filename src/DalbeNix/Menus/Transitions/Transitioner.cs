/*
 * Drives a full-screen transition that covers the view ("close") and uncovers it ("open"). The
 * animation is handed to a child UiFader in ColorFade mode or a child UiSizeAnimator in SpriteMask
 * mode. Close and Open pass the inspector color and durations to that child and start its
 * animation with the matching curve. When the animation finishes, the public event is raised first
 * and then the callback given to that call. At start, after a short delay, it either opens
 * automatically or snaps to the covered state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UI.Texts;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DalbeNix.Menus.Transitions
{
    public class Transitioner : MonoBehaviour
    {
        public enum EMode
        {
            ColorFade,
            SpriteMask
        }

        #region Static Fields

        /// <summary>
        /// Assigned in Awake, so it holds whichever Transitioner awoke last; a later instance
        /// replaces an earlier one.
        /// </summary>
        public static Transitioner Instance;

        #endregion

        #region Inspector Fields

        [SerializeField]
        EMode _mode;

        #endregion

        #region Fields

        UiFader m_fader;
        UiSizeAnimator m_sizeAnimator;
        CanvasGroup m_canvasGroup;

        [Header("General")]
        [SerializeField]
        bool _startClosed;

        [SerializeField] bool _autoOpenAtStart;
        [SerializeField] bool _hideAllMenusOnClosed;

        [Header("Color fade")]
        [SerializeField]
        Sprite _sprite;

        [SerializeField]
        Color _color;

        [Header("Close")]
        [SerializeField]
        float _closeDuration;

        [SerializeField] AnimationCurve _closeCurve;

        [Header("Open")]
        [SerializeField]
        float _openDuration;

        [SerializeField] AnimationCurve _openCurve;

        /// <summary>
        /// Persistent hook raised after every completed close, before the per-call callback.
        /// </summary>
        public System.Action OnClosed;

        /// <summary>
        /// Per-call callback stored by Close; the completion lambda reads this field when it runs,
        /// so it invokes whatever the latest Close call stored.
        /// </summary>
        System.Action _onClosed;
        public System.Action OnOpened;
        System.Action _onOpened;

        #endregion

        #region Constants

        /// <summary>
        /// Seconds Start waits before opening or closing, giving other objects time to initialise.
        /// </summary>
        const float INIT_DELAY = 0.5f;

        #endregion

        #region Properties

        public static bool Exists
        {
            get { return Instance != null; }
        }

        #endregion

        #region Unity Methods

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Searches children including inactive ones, because Opened deactivates the fader's
        /// GameObject; the result is cached while it is non-null.
        /// </summary>
        UiFader Fader
        {
            get
            {
                if (m_fader == null)
                    m_fader = GetComponentInChildren<UiFader>(true);
                return m_fader;
            }
        }

        UiSizeAnimator SizeAnimator
        {
            get
            {
                if (m_sizeAnimator == null)
                    m_sizeAnimator = GetComponentInChildren<UiSizeAnimator>(true);
                return m_sizeAnimator;
            }
        }

        public CanvasGroup CanvasGroup
        {
            get
            {
                if (m_canvasGroup == null)
                    m_canvasGroup = GetComponent<CanvasGroup>();
                return m_canvasGroup;
            }
        }

        void OnValidate()
        {
        }

        /// <summary>
        /// Runs as a coroutine. With _autoOpenAtStart it calls Open and yields each frame until the
        /// open callback clears wait; _startClosed only applies when auto-open is off.
        /// </summary>
        IEnumerator Start()
        {
            var wait = true;

            var simulateStart = true;

            // simulateStart is set true just above, so the INIT_DELAY wait always happens.
            if (simulateStart)
                yield return new WaitForSeconds(INIT_DELAY);

            if (_autoOpenAtStart)
            {
                Open(onEnd:
                    () => wait = false);
                while (wait) yield return null;
            }
            else if (_startClosed)
            {
                Closed();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Stores onEnd, configures the child animator for the current _mode and starts its close
        /// animation.
        /// </summary>
        public void Close([Optional] System.Action onEnd)
        {
            MessageErrors.Debug("ONCLOSE", "OK");
            KkDebugUi.Log("<color=#781fff>[Transitioner]</color> Close");

            _onClosed = onEnd;
            switch (_mode)
            {
                case EMode.ColorFade:
                    {
                        // Both durations are passed on every call, so the fader always uses the
                        // current inspector values.
                        Fader.Setup(_color, _closeDuration, _openDuration);
                        // On completion in ColorFade mode, Closed snaps the overlay to full alpha,
                        // then OnClosed and the per-call callback run in that order.
                        Fader.Close(_closeCurve, () =>
                        {
                            Closed();
                            OnClosed?.Invoke();
                            _onClosed?.Invoke();
                        });
                        break;
                    }
                case EMode.SpriteMask:
                    {
                        SizeAnimator.Setup(_sprite, _color, _closeDuration, _openDuration);
                        SizeAnimator.Close(_closeCurve, () =>
                        {
                            OnClosed?.Invoke();
                            _onClosed?.Invoke();
                        });
                        break;
                    }
            }
        }

        public void Open([Optional] System.Action onEnd)
        {
            KkDebugUi.Log("<color=#55ffa6>[Transitioner]</color> Open");

            _onOpened = onEnd;
            switch (_mode)
            {
                case EMode.ColorFade:
                    {
                        Fader.Setup(_color, _closeDuration, _openDuration);
                        // On completion, Opened deactivates the fader before OnOpened and the
                        // per-call callback run.
                        Fader.Open(_openCurve, () =>
                        {
                            Opened();
                            OnOpened?.Invoke();
                            _onOpened?.Invoke();
                        });
                        break;
                    }
                case EMode.SpriteMask:
                    {
                        SizeAnimator.Setup(_sprite, _color, _closeDuration, _openDuration);
                        SizeAnimator.Open(_openCurve, () =>
                        {
                            OnOpened?.Invoke();
                            _onOpened?.Invoke();
                        });
                        break;
                    }
            }
        }

        /// <summary>
        /// Jumps straight to the covered state without animating; used by Start and by the
        /// ColorFade close completion.
        /// </summary>
        public void Closed()
        {
            switch (_mode)
            {
                case EMode.ColorFade:
                    {
                        Fader.CloseInstantly();
                        break;
                    }
                case EMode.SpriteMask:
                    {
                        SizeAnimator.CloseInstantly();
                        break;
                    }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Deactivates the fader's GameObject once it has faded out; the null check covers a
        /// hierarchy with no UiFader child.
        /// </summary>
        void Opened()
        {
            KkDebugUi.Log("<color=#aa55ff>[Transitioner]</color> Opened");
            switch (_mode)
            {
                case EMode.ColorFade:
                    {
                        var fader = Fader;
                        if (fader != null)
                            fader.gameObject.SetActive(false);
                        break;
                    }
            }
        }

        #endregion
    }
}
