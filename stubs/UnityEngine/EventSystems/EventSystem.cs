// Stand-in for Unity's EventSystem: the enabled one is current; nothing is selected without a UI.
namespace UnityEngine.EventSystems
{
    public partial class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        protected virtual void OnEnable() => current = this;
    }
}
