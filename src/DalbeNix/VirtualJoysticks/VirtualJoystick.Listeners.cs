/*
 * Hooks a virtual joystick to TouchInputManager's finger events and finds its skin once; on
 * destroy the listeners are dropped if the joystick was initiated.
 */
using DalbeNix.TouchInput;

namespace DalbeNix.VirtualJoysticks
{
    public partial class VirtualJoystick
    {
        public VirtualJoystick Joystick => this;

        /// <summary>
        /// Turning listeners on twice registers each handler twice; turning them off removes them
        /// from every event kind and does nothing when no manager exists.
        /// </summary>
        protected void ToggleListeners(bool _isOn)
        {
            if (_isOn)
            {
                TouchInputManager.GetEvent<FingerDown>().Register(OnTouchDown);
                TouchInputManager.GetEvent<FingerHeld>().Register(OnTouchHeld);
                TouchInputManager.GetEvent<FingerUp>().Register(OnTouchUp);
                TouchInputManager.GetEvent<FingerTap>().Register(TouchManagerOnTap);
            }
            else
            {
                TouchInputManager.UnregisterEvent(OnTouchDown);
                TouchInputManager.UnregisterEvent(OnTouchHeld);
                TouchInputManager.UnregisterEvent(OnTouchUp);
                TouchInputManager.UnregisterEvent(TouchManagerOnTap);
            }
        }

        /// <summary>
        /// Takes the skin among the children once; later activations keep it.
        /// </summary>
        protected void InitializeSkin()
        {
            if (virtualJoystickSkin != null) return;

            // GetComponentInChildren also searches this GameObject itself, not only its children.
            virtualJoystickSkin = GetComponentInChildren<Skin>();
            virtualJoystickSkin.Initialize(this);
        }

        private void OnDestroy()
        {
            if (isInitiated) ToggleListeners(false);
        }
    }
}
