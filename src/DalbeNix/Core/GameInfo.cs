/*
 * Exposes the product name set in Unity's Player Settings.
 */
using UnityEngine;

namespace DalbeNix.Core {
    public static class GameInfo {
        public static string Name => Application.productName;
    }
}
