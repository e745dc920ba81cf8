/*
 * Base class for a joystick's visuals. Initialize stores the owning joystick before OnInitialize
 * runs, so subclasses can read it there. The joystick then calls the On hooks as it activates, is
 * touched, moves, is released and deactivates, and reads InitialPosition for its start point.
 */
using UnityEngine;

namespace DalbeNix.VirtualJoysticks
{
    public abstract class Skin : MonoBehaviour
    {
        #region Members

        protected VirtualJoystick virtualJoystick;

        #endregion

        #region Operators

        public virtual void Initialize(VirtualJoystick _virtualJoystick)
        {
            virtualJoystick = _virtualJoystick;

            OnInitialize();
        }

        protected abstract void OnInitialize();
        
        public abstract void OnActivate();

        public abstract void OnDown();

        public abstract void OnUpdate();

        public abstract void OnUp();

        public abstract void OnDeactivate();

        public abstract RectTransform InitialPosition();

        #endregion
    }
}
