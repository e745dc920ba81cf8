/*
 * Each enable binds the sibling Button's click to OnClicked and plays the optional enable
 * animation. A click then raises both the C# event and the UnityEvent, either at once or through
 * the click animation when one is assigned.
 */
using System;
using DalbeNix.Menus.Animations;
using Lofelt.NiceVibrations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static UnityEngine.Object;

namespace DalbeNix.Menus.Utils
{
    [RequireComponent(typeof(RectTransform))]
    public class MenuButton : MonoBehaviour
    {
        public event Action Clicked;
        /// <summary>
        /// Created at declaration, so OnClicked can invoke it without a null check.
        /// </summary>
        public UnityEvent OnClick = new UnityEvent();

        [SerializeField, Header("Animation")] private AnimationSettings _enableAnimation;
        [SerializeField, Header("Active Animation")] private AnimationSettings _activeAnimation;
        [SerializeField, Header("Click Animation")] private AnimationSettings _clickAnimation;
        [SerializeField] private HapticPatterns.PresetType _clickHaptic;
        [SerializeField] private ParticleSystem _particleSystem;

        private Button m_button;
        private Button button => m_button;

        private RectTransform m_rectTransform;
        protected RectTransform rectTransform => m_rectTransform;

        private void Awake()
        {

        }

        protected virtual void OnEnable()
        {
            // Looked up on every enable, so Awake leaves these null until the first enable;
            // IsInteractable throws before then.
            m_button = GetComponent<Button>();
            m_rectTransform = GetComponent<RectTransform>();

            // Removing first keeps repeated enables from stacking duplicate click handlers.
            button.onClick.RemoveListener(OnClicked);
            button.onClick.AddListener(OnClicked);

            // Passes no callback, so nothing waits on the enable animation finishing.
            _enableAnimation?.PlayAnimation(this, null);
        }

        private void PlayActiveAnimation()
        {
            _activeAnimation?.PlayAnimation(this, null);
        }

        private void OnClicked()
        {
            // send event to observers
            Action raise = () =>
            {
                // Clicked is raised before OnClick, and is null-checked because it has no
                // subscribers until code adds one.
                Clicked?.Invoke();
                OnClick.Invoke();
            };
            // With a click animation set, both events are handed to PlayAnimation as a callback,
            // so whether and when observers hear the click rests on that animation.
            if (_clickAnimation != null) _clickAnimation.PlayAnimation(this, raise);
            else raise();
        }

        /// <summary>
        /// Throws if no Button is on this object.
        /// </summary>
        public bool IsInteractable
        {
            get => m_button.interactable;
            set => m_button.interactable = value;
        }
    }
}
