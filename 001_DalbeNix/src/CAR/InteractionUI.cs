using DalbeNix;
using DalbeNix.Core;
using Shapes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace CAR
{
    public class InteractionUI : CircleGaugeUI
    {
        [Space] 
        [SerializeField] private Line[] _cross;

        public void SetActive(bool value, bool isInteractable = true)
        {
            gameObject.SetActive(value);
            // An interactable gauge shows the outer and inner parts; otherwise only the plain
            // circle is shown.
            _outside.enabled = isInteractable;
            _inside.enabled = isInteractable;
            circle.enabled = !isInteractable;

            if (!value)
            {
                // Hiding clears progress, so the next show starts from zero.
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
