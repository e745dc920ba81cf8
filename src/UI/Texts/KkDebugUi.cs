/*
 * Static helper that forwards a message to Unity's Debug.Log.
 */
using UnityEngine;

namespace UI.Texts
{
    public static class KkDebugUi
    {
        public static void Log(string message) => Debug.Log(message);
    }
}
