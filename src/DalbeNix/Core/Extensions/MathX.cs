using UnityEngine;

namespace DalbeNix.Core.Extensions
{
    public static class MathX
    {
        public static bool Inside(this float value, float min, float max)
        {
            return value >= min && value <= max;
        }

        public static int EuclidianDivision(int p, int d, out int r)
        {
            int q = p / d;
            // Integer division truncates toward zero, so r takes the sign of p. For example, p -7
            // and d 2 give q -3 and r -1.
            r = p - (q * d);
            return q;
        }

        /// <summary>
        /// Récupère le pgcd de deux nombres (le plus grand commun diviseur, par divisions euclidiennes successives).
        /// </summary>
        public static int PGCD(int A, int B)
        {
            int q, r;
            do
            {
                // Example: 12 and 18 give remainders 12, 6, 0 and return 6. If B starts at 0, this
                // throws.
                q = EuclidianDivision(A, B, out r);
                A = B;
                B = r;
            }
            while (r != 0);
            return A;
        }

        // formule r_i = (p_i - a) / (b - a) * (d - c) + c
        // r_i = (value - min) / (max - min) * (re_max - re_min) + re_min;
        public static float Remap(float value, float iMin, float iMax, float fMin, float fMax)
        {
            // Values outside iMin..iMax extrapolate. For example, Remap(5, 0, 10, 0, 100) gives
            // 50. Equal iMin and iMax divide by zero.
            return (value - iMin) / (iMax - iMin) * (fMax - fMin) + fMin;
        }
    }
}
