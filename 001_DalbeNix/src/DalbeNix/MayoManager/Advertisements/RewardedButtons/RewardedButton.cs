using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DalbeNix.MayoManager.UI;
using DalbeNix.MayoManager.Confetti;

namespace DalbeNix.MayoManager.Advertisements.RewardedButtons
{
    public abstract class RewardedButton : MonoBehaviour
    {
        [SerializeField] protected string rewardedPlacement;
        [SerializeField] protected UnityEvent OnClickBeforeRewarded;
        [SerializeField] protected ClickAfterRewardedEvent OnClickAfterRewarded;

        protected abstract void OnRewardedVideoAvailable();
        protected abstract void OnRewardedVideoNotAvailable();

        protected virtual void OnEnable()
        {
            Debug.LogWarning("assign" + gameObject.name);


#if OVERRIDE_MAYO && DEBUG_MAYO
            DebugOnRewardedVideoAvailable();
#elif OVERRIDE_MAYO && PROD_MAYO
            OnRewardedVideoAvailable();
#else
            if (AdsManager.Instance != null && AdsManager.Instance.IsRewardedVideoAvailable())
                OnRewardedVideoAvailable();
            else
                OnRewardedVideoNotAvailable();
#endif

        }

        protected virtual void OnDisable()
        {
            Debug.LogWarning("unassign" + gameObject.name);
        }

        public virtual void OnClick()
        {
            OnClickBeforeRewarded?.Invoke();

#if OVERRIDE_MAYO && DEBUG_MAYO
            OnClickRewarded(true);
            return;
#elif !OVERRIDE_MAYO && (DEBUG_MAYO || TEST_MAYO)
            OnClickRewarded(false);
            return;
#endif

            if (AdsManager.Instance == null)
            {
                OnClickRewarded(true);
                return;
            }

            AdsManager.Instance.ShowRewardedVideoWithCallback(rewardedPlacement, OnClickRewarded);

            void OnClickRewarded(bool _value)
            {
                OnClickAfterRewarded?.Invoke(_value);
            }
        }

        private void DebugOnRewardedVideoAvailable()
        {
            OnRewardedVideoAvailable();
        }

        private void DebugOnRewardedVideoNotAvailable()
        {
            OnRewardedVideoNotAvailable();
        }
    }
}
