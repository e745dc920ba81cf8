/*
 * Drives a circular gauge for timed interactions. StartInteraction clears the ratio, shows the
 * gauge and tweens the ratio from 0 to 1 over the given duration, passing each value to the base
 * gauge's UpdateValue. On completion, CompleteMap fills and hides the gauge, then the callback
 * receives 1.
 */
using DalbeNix;
using DalbeNix.Core;
using Shapes;
using System;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace CAR
{
    public class InteractionUI : CircleGaugeUI
    {
        [Space] 
        [SerializeField] private Line[] _cross;
        [SerializeField] private Disc _outside;
        [SerializeField] private Disc _inside;
        [SerializeField] private Disc circle;
        [SerializeField] private Slider _slider;

        private float _ratio;

        /// <summary>
        /// Shows the gauge and fills it from empty over duration; once full it hides and calls back.
        /// </summary>
        public Tweener StartInteraction(bool isInteractable, Action<float> callback, float duration)
        {
            ResetRatio();
            SetActive(true, isInteractable);
            // The setter stores each tweened value in _ratio before passing it on, so the getter
            // reads the latest fill.
            return DOTween.To(() => _ratio, ratio => UpdateValue(_ratio = ratio), 1f, duration)
                .OnComplete(() =>
                {
                    CompleteMap();
                    callback?.Invoke(1f);
                });
        }

        public void CompleteMap()
        {
            UpdateValue(1f);
            SetActive(false);
        }

        public void ResetRatio()
        {
            _ratio = 0f;
        }

        /// <summary>
        /// isInteractable shows the outside and inside discs, otherwise only circle. Hiding empties
        /// the gauge and the ratio, and showing sets the slider to zero.
        /// </summary>
        public void SetActive(bool value, bool isInteractable = true)
        {
            gameObject.SetActive(value);
            _outside.enabled = isInteractable;
            _inside.enabled = isInteractable;
            circle.enabled = !isInteractable;

            if (!value)
            {
                UpdateValue(0);
                ResetRatio();
            }
            else
            {
                _slider.normalizedValue = 0;
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }
    }
}
