/*
 * Holds at most one pending callback: Activate stores one only when none is pending, Deactivate
 * runs and clears it, and ButtonClose drops it without running it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.MayoManager.Advertisements
{
    public class LoadingAdsBackground : MonoBehaviour
    {
        protected Action callback;

        public void Activate([System.Runtime.InteropServices.Optional] Action _callback)
        {
            if (callback == null)
                callback = _callback;
        }

        public void Deactivate()
        {
            callback?.Invoke();
            callback = null;
        }

        public void ButtonClose()
        {
            callback = null;
        }

    }
}
