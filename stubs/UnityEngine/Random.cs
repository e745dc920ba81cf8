// Stand-in for Unity's Random: a seedable generator (System.Random underneath) with Unity's ranges:
// Range(int, int) excludes the max, Range(float, float) includes it.
using System;

namespace UnityEngine
{
    public partial class Random
    {
        private static System.Random _generator = new System.Random();

        /// <summary>
        /// The sequence for a seed comes from System.Random, so it repeats between runs of this
        /// stub but differs from the numbers Unity's own generator gives for that seed.
        /// </summary>
        public static void InitState(int seed) { _generator = new System.Random(seed); }

        public static float value => (float)(_generator.Next(0, 16777217) / 16777216.0);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return (int)(minInclusive + (long)(_generator.NextDouble() * ((long)maxExclusive - minInclusive)));
            // Reversed bounds: a value in (maxExclusive, minInclusive].
            return (int)(minInclusive - (long)(_generator.NextDouble() * ((long)minInclusive - maxExclusive)));
        }

        public static Quaternion rotation
        {
            get
            {
                // Shoemake's uniform random unit quaternion.
                float u1 = value, u2 = Range(0f, 2f * Mathf.PI), u3 = Range(0f, 2f * Mathf.PI);
                float s1 = Mathf.Sqrt(1f - u1), s2 = Mathf.Sqrt(u1);
                return new Quaternion(s1 * Mathf.Sin(u2), s1 * Mathf.Cos(u2), s2 * Mathf.Sin(u3), s2 * Mathf.Cos(u3));
            }
        }

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            Color c = Color.HSVToRGB(Mathf.Lerp(hueMin, hueMax, value), Mathf.Lerp(saturationMin, saturationMax, value), Mathf.Lerp(valueMin, valueMax, value), true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
