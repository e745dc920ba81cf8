/*
 * Typed event hub keyed by EventID; each id keeps one combined delegate for all its listeners.
 */
using System;
using System.Collections.Generic;

namespace DalbeNix.UnlockZone
{
    public enum EventID
    {
        OnUnlockZoneTimerUpdated,
        OnUnlockZonePriceUpdated,
        OnUnlockZoneConditionSuccess
    }

    /// <summary>
    /// Game-wide events by id; a listener receives what TriggerEvent passes with the same types.
    /// </summary>
    public static class EventManager
    {
        private static readonly Dictionary<EventID, Delegate> _events = new Dictionary<EventID, Delegate>();

        public static void AddListener<T>(EventID id, Action<T> listener) => Add(id, listener);
        public static void AddListener<T1, T2>(EventID id, Action<T1, T2> listener) => Add(id, listener);
        public static void RemoveListener<T>(EventID id, Action<T> listener) => Remove(id, listener);
        public static void RemoveListener<T1, T2>(EventID id, Action<T1, T2> listener) => Remove(id, listener);

        /// <summary>
        /// The stored delegate is cast with as, so a trigger whose types differ from the
        /// listeners', such as float against Action&lt;int&gt;, calls nothing.
        /// </summary>
        public static void TriggerEvent<T>(EventID id, T arg) => (Get(id) as Action<T>)?.Invoke(arg);
        public static void TriggerEvent<T1, T2>(EventID id, T1 arg1, T2 arg2) => (Get(id) as Action<T1, T2>)?.Invoke(arg1, arg2);

        private static Delegate Get(EventID id) => _events.TryGetValue(id, out Delegate listeners) ? listeners : null;
        /// <summary>
        /// Delegate.Combine throws when the id already holds listeners with other argument types.
        /// </summary>
        private static void Add(EventID id, Delegate listener) => _events[id] = Delegate.Combine(Get(id), listener);
        /// <summary>
        /// Removing the last listener stores null, so later triggers do nothing.
        /// </summary>
        private static void Remove(EventID id, Delegate listener) => _events[id] = Delegate.Remove(Get(id), listener);
    }
}
