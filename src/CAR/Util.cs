/*
 * Coroutine helper that waits for the frame's end, then runs the action, skipping null.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CAR
{
    public static class Util
    {
        public static IEnumerator ExecuteOnEndOfFrame(Action action)
        {
            yield return new WaitForEndOfFrame();
            action?.Invoke();
        }
    }
}
