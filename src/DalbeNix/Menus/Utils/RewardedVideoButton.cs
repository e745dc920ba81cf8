/*
 * A menu button that waits until a rewarded ad for its placement is available, swapping a fetching
 * indicator for a ready indicator, and plays the ad when clicked. Enabling it resets the
 * indicators, binds the click handler and starts a coroutine that polls the ad service every 0.75
 * s until an ad is ready. Results are reported through the public success and failure callbacks. A
 * simulation flag swaps the ad service for a 5-second wait and a configured outcome.
 */
using System;
using System.Collections;
using DG.Tweening;
using Ketchapp.Ads;
using UnityEngine;

namespace DalbeNix.Menus.Utils
{
  public class RewardedVideoButton : MenuButton
  {
    private bool _freeRvMode;

    [Header("RV PARAMETERS")] [SerializeField]
    private string _placementName;

    [SerializeField] private GameObject _readyObject;
    [SerializeField] private GameObject _fetchingObject;
    [Header("WARNING ONLY USE FOR SIMULATION MODE")]
    [SerializeField] private bool _simulateNoInternet;
    [SerializeField] private bool _simulateFreeRvMode;
    private const float CHECK_DELAY = .75f;

    public Action OnRvSuccess;
    public Action OnRvFail;

    public bool FreeRvMode
    {
      get => _freeRvMode;
      set => _freeRvMode = value;
    }

    public bool IsReady { get; private set; }

    private Coroutine _checker;


    protected override void OnEnable()
    {
      base.OnEnable();
      InitializeForCheck();
      // The handle is kept so OnDisable can stop polling.
      _checker = StartCoroutine(CheckingOnRvAvailable());
    }

    private void OnDisable()
    {
      if (_checker != null)
        StopCoroutine(_checker);
    }

    private IEnumerator CheckingOnRvAvailable(Action onReady = null)
    {
      if (IsReady)
      {
        onReady?.Invoke();
        yield break;
      }

      // Polls run at 0.75 s, 1.5 s, 2.25 s and so on until an ad is found.
      yield return new WaitForSeconds(CHECK_DELAY);
      if(_simulateNoInternet)
      {
        yield return SimulatingOnRvAvailable(onReady);
      }
      else
      {
        var isAvailable = AdManager.Instance.IsRewardedReady(_placementName);
        if (isAvailable)
        {
          RvIsNowReady();
          onReady?.Invoke();
          yield break;
        }
      }

      // Each retry starts a new coroutine and stores it, so OnDisable stops the current one.
      _checker = StartCoroutine(CheckingOnRvAvailable(onReady));
    }
    private IEnumerator SimulatingOnRvAvailable(Action onReady = null)
    {
      yield return new WaitForSeconds(5f);
      IsReady = true;

      var isAvailable = IsReady;

      if (isAvailable)
      {
        RvIsNowReady();
        onReady?.Invoke();
        yield break;
      }

      _checker = StartCoroutine(SimulatingOnRvAvailable(onReady));
    }

    private void RvIsNowReady()
    {
      IsReady = true;

      if (_readyObject != null)
        _readyObject.SetActive(true);
      if (_fetchingObject != null)
      {
        var rt = _fetchingObject.GetComponent<RectTransform>();
        var seq = DOTween.Sequence();
        // The indicator shrinks over 0.45 s and is hidden, then its scale is restored at once so
        // it shows at full size next time.
        seq.Append(rt.DOScale(0, .45f));
        seq.AppendCallback(() => _fetchingObject.SetActive(false));
        seq.Append(rt.DOScale(1, 0));
      }
    }

    private void WatchRv()
    {
      //Call API
      if(_simulateNoInternet)
      {
        // No ad is shown here; the configured flag decides the outcome.
        RewardedWasWatched(_simulateFreeRvMode);
      }
      else
      {
        AdManager.Instance.ShowRewarded(_placementName, RewardedWasWatched);
      }
    }

    private void RewardedWasWatched(bool success)
    {
      if (success)
      {
        OnRvSuccess?.Invoke();
        // A success clears IsReady, so the next check polls again.
        IsReady = false;
      }
      else
      {
        OnRvFail?.Invoke();
      }
    }

    private void InitializeForCheck()
    {
      if(_fetchingObject!= null)
        _fetchingObject.SetActive(!IsReady);
      if(_readyObject != null)
        _readyObject.SetActive(IsReady);
      
      // Removing the listener first keeps repeated enables from binding WatchRv twice.
      OnClick.RemoveListener(WatchRv);
      OnClick.AddListener(WatchRv);
    }
  }
}
