/*
 * Float comparison forwarding to Unity's Mathf.Approximately.
 */
using UnityEngine;

namespace DalbeNix
{
    public static class KAMath
    {
        public static bool Approximately(float a, float b) => Mathf.Approximately(a, b);
    }
}
