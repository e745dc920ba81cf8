/*
 * An animation instance whose CanvasGroup is fetched anew on every access.
 */
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    public class FadeAnimation : AnimationInstance
    {
        public CanvasGroup CanvasGroup => GetComponent<CanvasGroup>();
    }
}
