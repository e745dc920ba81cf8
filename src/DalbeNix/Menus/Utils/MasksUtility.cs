/*
 * Turns an int bit mask into the indexes of its set bits, highest first. For example, mask 12
 * (binary 1100) gives [3, 2].
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalbeNix.Menus.Utils
{
    public static class MasksUtility
    {
        private static Vector2Int GreaterPowerOfTwoAndIndex(int value)
        {
            int numOfBits = 0;
            while (value != 0)
            {
                // An unsigned shift makes a negative value stop after 32 steps. The final count is
                // the highest set bit's index plus one, so 12 gives 4 and index 3.
                value = (int)((uint)value >> 1);
                ++numOfBits;
            }

            return new Vector2Int((1 << numOfBits), numOfBits - 1);
        }
        
        public static List<int> MaskIndexes(int mask)
        {
            List<int> maskedColIndexes = new List<int>();

            Vector2Int powerOfTwoAndIndex;
            while (mask != 0)
            {
                powerOfTwoAndIndex = GreaterPowerOfTwoAndIndex(mask);

                maskedColIndexes.Add(powerOfTwoAndIndex.y);

                // Clearing the highest bit lets the next pass find the next one down. Bit 31
                // clears too, which ends negative masks.
                mask = mask ^ (1 << powerOfTwoAndIndex.y);
            }

            return maskedColIndexes;
        }

    }
}
