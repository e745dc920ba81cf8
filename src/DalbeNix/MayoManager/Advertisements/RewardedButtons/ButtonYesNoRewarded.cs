/*
 * Shows a yes/no choice whose No button fades in after a delay and only then accepts input; each
 * click is passed to an event set in the inspector, and the yes-after-rewarded click also passes
 * on the boolean it receives.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DalbeNix.MayoManager.UI;

namespace DalbeNix.MayoManager.Advertisements.RewardedButtons
{
    public class ButtonYesNoRewarded : MonoBehaviour
    {
        [SerializeField] protected CanvasGroup noButtonCanvasGroup;
        [SerializeField] protected float noButtonDelay;
        [SerializeField] protected UnityEvent OnNo;
        [SerializeField] protected UnityEvent OnYesBeforeRewarded;
        [SerializeField] protected ClickAfterRewardedEvent OnYesAfterRewarded;

        private void OnEnable()
        {
            // Stopping running tweens first means a fade left from an earlier enable cannot finish
            // and make No clickable too early.
            noButtonCanvasGroup.DOKill();
            noButtonCanvasGroup.alpha = 0;
            noButtonCanvasGroup.interactable = false;
            noButtonCanvasGroup.blocksRaycasts = false;

            // With noButtonDelay at 2, the button fades in from 2 to 2.3 seconds and accepts
            // clicks only once the fade ends.
            noButtonCanvasGroup.DOFade(1, 0.3f).SetDelay(noButtonDelay)
            .OnComplete(
                () =>
                {
                    noButtonCanvasGroup.interactable = true;
                    noButtonCanvasGroup.blocksRaycasts = true;
                });
        }

        public void OnClickNo()
        {
            OnNo?.Invoke();
        }

        public void OnClickYesBeforeRewarded()
        {
            OnYesBeforeRewarded?.Invoke();
        }

        public void OnClickYesAfterRewarded(bool _value)
        {
            OnYesAfterRewarded?.Invoke(_value);
        }
    }
}
