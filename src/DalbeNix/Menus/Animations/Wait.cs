/*
 * Coroutine helper that gives a new WaitForSeconds on each call.
 */
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    public static class Wait
    {
        public static WaitForSeconds For(float seconds) => new WaitForSeconds(seconds);
    }
}
