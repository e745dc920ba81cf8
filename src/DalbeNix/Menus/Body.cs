using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;

namespace DalbeNix.Menus
{
    /// <summary>
    /// RequireComponent makes Unity add both components, so the serialized references have
    /// something to point at.
    /// </summary>
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasGroup))]
    
    public class Body : MonoBehaviour
    {
        [SerializeField] protected RectTransform rectTransform;
        /// <summary>
        /// Read-only access; subclasses assign through the protected fields.
        /// </summary>
        public RectTransform RectTransform { get => rectTransform; }

        [SerializeField] protected CanvasGroup canvasGroup;
        public CanvasGroup CanvasGroup { get => canvasGroup; }

        /// <summary>
        /// The body is the menu's own RectTransform, faded through the override CanvasGroup when
        /// one is given, else through its own.
        /// </summary>
        public void Init(CanvasGroup overrideCanvasGroup, bool instantiateContent)
        {
            rectTransform = (RectTransform)transform;
            canvasGroup = overrideCanvasGroup ? overrideCanvasGroup : GetComponent<CanvasGroup>();
        }

        public T Get<T>() where T : Component => GetComponentInChildren<T>(true);
    }
}
