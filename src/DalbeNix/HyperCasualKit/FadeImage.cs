using System;
using DalbeNix.Core.DesignPatterns;
using DG.Tweening;
using UnityEngine;

namespace DalbeNix.HyperCasualKit
{
    /// <summary>
    /// A full-screen cover that hides the loading; Using fades it out and calls back once it is gone.
    /// </summary>
    public class FadeImage : Singleton<FadeImage>
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private float _fadeDuration = 0.5f;

        public void Using(Action<Tween> callback)
        {
            Tween fade = null;
            fade = _canvasGroup.DOFade(0f, _fadeDuration).OnComplete(() => callback?.Invoke(fade));
        }
    }
}
