/*
 * Extension helpers: the index of the tool bench whose transform matches, and an in-place list
 * shuffle driven by Unity's Random.
 */
using System;
using System.Collections.Generic;
using CAR.Tools;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CAR
{
    public static class CarExtensions
    {
        /// <summary>
        /// Index of the bench whose transform is target, or -1.
        /// </summary>
        public static int GetIndexFor(this ToolBench[] toolBenches, Transform target)
        {
            return Array.FindIndex(toolBenches, toolBench => toolBench.transform == target);
        }

        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                // Random.Range's int max is exclusive, so j covers 0..i; for four items, i=3 picks
                // from 0..3, one Fisher–Yates step.
                int j = Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
