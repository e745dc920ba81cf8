using DalbeNix.Core.DesignPatterns;
using DG.Tweening;
using UnityEngine;

namespace Menus
{
    /// <summary>
    /// The coin shown spinning while the auto-ad counts down; it hides once its turn is done.
    /// </summary>
    public class SpinCoinController : Singleton<SpinCoinController>
    {
        [SerializeField] private GameObject _coin;
        [SerializeField] private float _spinDuration = 1f;

        public void Show()
        {
            _coin.SetActive(true);
            _coin.transform.DOLocalRotate(Vector3.up * 360f, _spinDuration, RotateMode.FastBeyond360)
                .OnComplete(() => _coin.SetActive(false));
        }
    }
}
