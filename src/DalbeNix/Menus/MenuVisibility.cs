using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace DalbeNix.Menus
{
    public class MenuVisibility : MonoBehaviour
    {
        Menu _menu;
        public bool InInvisibleList;

        Vector3 _origin;

        public Menu Menu => _menu;

        void Awake()
        {
            _menu = GetComponent<Menu>();
            _origin = transform.localPosition;
        }

        /// <summary>
        /// Puts the menu back where it stood when it woke.
        /// </summary>
        public void BackToOrigin()
        {
            transform.localPosition = _origin;
        }
    }
}
