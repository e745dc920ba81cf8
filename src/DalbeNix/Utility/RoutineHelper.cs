using System.Collections;
using UnityEngine;

namespace DalbeNix.Utility
{
    /// <summary>
    /// Runs coroutines on a hidden host, so they outlive the object that started them.
    /// </summary>
    public static class RoutineHelper
    {
        private class Host : MonoBehaviour { }

        private static Host _host;

        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            if (_host == null)
                _host = new GameObject(nameof(RoutineHelper)).AddComponent<Host>();
            return _host.StartCoroutine(routine);
        }
    }
}
