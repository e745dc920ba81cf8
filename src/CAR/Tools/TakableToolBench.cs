/*
 * Abstract ToolBench subclass holding an inspector-set visual tool reference and return settings;
 * DOTween supplies the Ease type.
 */
using DG.Tweening;
using UnityEngine;

namespace CAR.Tools
{
    public abstract class TakableToolBench : ToolBench
    {
        [Space]
        [SerializeField] protected GameObject _visualTool;

        [SerializeField] protected float _handToHandReturnDuration = .5f;
        /// <summary>
        /// Has no initializer, so it is 0 unless set in the inspector.
        /// </summary>
        [SerializeField] private float _remoteReturnPower;
        [SerializeField] private float _remoteReturnDuration = 1f;
        [SerializeField] private Ease _remoteReturnEase;
    }
}
