// Stand-in for the publisher library's SignalSystem: signals named by an enum value; listeners
// added to a signal (and not removed) are called, in order, each time it is invoked.
using System;
using System.Collections.Generic;

namespace KetchappLib.SignalsSystem
{
    public static partial class SignalSystem<T>
    {
        static readonly Dictionary<T, Delegate> s_Listeners = new Dictionary<T, Delegate>();

        static SignalSystem()
        {
            UnityEngine.EngineLoop.OnReset += s_Listeners.Clear;
        }

        public static void AddListener(T signal, Action listener) => Add(signal, listener);
        public static void AddListener<TArg>(T signal, Action<TArg> listener) => Add(signal, listener);
        public static void RemoveListener<TArg>(T signal, Action<TArg> listener) => Remove(signal, listener);

        public static void InvokeSignal(T signal)
        {
            if (s_Listeners.TryGetValue(signal, out Delegate listeners)) (listeners as Action)?.Invoke();
        }

        public static void InvokeSignal<TArg>(T signal, TArg arg)
        {
            if (s_Listeners.TryGetValue(signal, out Delegate listeners)) (listeners as Action<TArg>)?.Invoke(arg);
        }

        static void Add(T signal, Delegate listener)
        {
            s_Listeners.TryGetValue(signal, out Delegate listeners);
            s_Listeners[signal] = Delegate.Combine(listeners, listener);
        }

        static void Remove(T signal, Delegate listener)
        {
            if (s_Listeners.TryGetValue(signal, out Delegate listeners)) s_Listeners[signal] = Delegate.Remove(listeners, listener);
        }
    }
}
