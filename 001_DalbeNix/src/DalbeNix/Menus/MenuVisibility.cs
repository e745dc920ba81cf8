using UnityEngine;
using UnityEngine.EventSystems;
using DalbeNix.Managers;
using DG.Tweening;

namespace DalbeNix.Menus
{
    public class MenuVisibility : MonoBehaviour
    {
        Menu _menu;
        public bool InInvisibleList;

        /// <summary>
        /// Exposes the Menu component reference; nothing here assigns it.
        /// </summary>
        public Menu Menu => _menu;
    }
}
