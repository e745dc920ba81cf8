using System;
using DG.Tweening;

namespace CAR.Tools
{
    /// <summary>
    /// Calls back once after a delay, on the tween clock.
    /// </summary>
    public static class Timer
    {
        public static Tween StartTimer(float delay, Action callback)
        {
            return DOVirtual.DelayedCall(delay, () => callback?.Invoke());
        }
    }
}
