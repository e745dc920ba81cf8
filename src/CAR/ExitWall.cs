using System;
using DG.Tweening;
using UnityEngine;

namespace CAR
{
    /// <summary>
    /// The wall closing a lane's exit.
    /// </summary>
    public class ExitWall : MonoBehaviour
    {
        [SerializeField] private float _duration = 0.3f;

        /// <summary>
        /// Raises (true) or lowers (false) the wall, then runs the callback.
        /// </summary>
        public void SetActive(bool value, bool withAnim, Action callback)
        {
            transform.DOKill();
            transform.DOScaleY(value ? 1f : 0f, withAnim ? _duration : 0f).OnComplete(() => callback?.Invoke());
        }
    }
}
