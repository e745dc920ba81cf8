/*
 * Exposes an Image's fill amount, which Unity clamps to 0..1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.UnlockZone
{
    public class ProgressBarRender : MonoBehaviour
    {
        [SerializeField] private Image _fill;

        public float FillAmount
        {
            get => _fill.fillAmount;
            set => _fill.fillAmount = value;
        }
    }
}
