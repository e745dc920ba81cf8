using System;
using UnityEngine.Events;

namespace DalbeNix.MayoManager.UI
{
    /// <summary>
    /// Raised after a rewarded video with whether it was watched to the end.
    /// </summary>
    [Serializable]
    public class ClickAfterRewardedEvent : UnityEvent<bool>
    {
    }
}
