using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    /// <summary>
    /// Marks a menu that animates itself out: MenuManager.UnloadMenu lets the menu's own
    /// WaitBeforeDestruction routine destroy it.
    /// </summary>
    public class MenuAnimationBase : MonoBehaviour
    {
    }
}
