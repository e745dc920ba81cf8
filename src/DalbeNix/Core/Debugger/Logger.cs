/*
 * Thin wrapper that forwards a message to Unity's Debug.Log.
 */
using UnityEngine;

namespace DalbeNix.Core.Debugger
{
    public static class Logger
    {
        public static void LogMessage(string message) => Debug.Log(message);
    }
}
