/*
 * Serializable holder of two UnityEvent<bool> fields, so a containing Unity object can show and
 * wire them in the inspector.
 */
using System;
using UnityEngine.Events;

namespace DalbeNix.UnlockZone
{
    [Serializable]
    public class Events
    {
        public UnityEvent<bool> OnZoneUnlocked = null;
        public UnityEvent<bool> OnUnlockable = null;
    }
}
