using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DalbeNix.MayoManager.UI;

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
            if (Advertisement.Instance != null)
            {
                Advertisement.Instance.OnRewardedVideoAvailable += OnRewardedVideoAvailable;
                Advertisement.Instance.OnRewardedVideoNotAvailable += OnRewardedVideoNotAvailable;
            }

            if (Advertisement.Instance != null && Advertisement.Instance.IsRewardedVideoAvailable)
                OnRewardedVideoAvailable();
            else
                OnRewardedVideoNotAvailable();
#endif

        }

        protected virtual void OnDisable()
        {
            Debug.LogWarning("unassign" + gameObject.name);

            if (Advertisement.Instance != null)
            {
                Advertisement.Instance.OnRewardedVideoAvailable -= OnRewardedVideoAvailable;
                Advertisement.Instance.OnRewardedVideoNotAvailable -= OnRewardedVideoNotAvailable;
            }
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

            if (Advertisement.Instance == null)
            {
                OnClickRewarded(true);
                return;
            }

            Advertisement.Instance.ShowRewardedVideo(rewardedPlacement, OnClickRewarded);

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
