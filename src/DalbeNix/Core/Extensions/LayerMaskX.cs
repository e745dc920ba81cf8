using UnityEngine;

namespace DalbeNix.Core.Extensions
{
    public static class LayerMaskX
    {
        /// <summary>
        /// Vérifie si le layer en paramètre est le même que le layermask. -1 = tous les layers.
        /// </summary>
        public static bool Contains(this LayerMask layerMask, int layer)
        {
            // -1 has all bits set and stands for every layer.
            if (layerMask == -1) return true;
            // layer is an index from 0 to 31, not a mask.
            return ((1 << layer) & layerMask) != 0;
        }
    }
}
