/*
 * Carries a car part in the character's hand during repair, using two slots: the part held now and
 * the one held before it. SetCarPart and the OnPartFixed event, which is attached in EnterState
 * and removed in ExitState, shift the held part into the previous slot and destroy the older one.
 * UpdateState pins the held part to the hand every frame and moves the character only while play
 * is ongoing.
 */
using CAR.Managers;
using CAR.Tools;
using DalbeNix.CharacterController.Scripts.Runtime;
using DalbeNix.PhysicMovement.SimpleMovement;
using UnityEngine;
using SharedManager = CAR.Managers.SharedManager;

namespace CAR.CharacterStates
{
    public class RepairState : BaseState, IPlayerMovement, IAIMovement
    {
        [SerializeField] private Transform _handHoldTransform;

        public override Transform ToolTransform => null;
        public CarPart PreviousPart { get; private set; }
        public CarPart HeldPart { get; private set; }

        public override void EnterState(float dt, CharacterStateBase fromState)
        {
            base.EnterState(dt, fromState);
            DalbeNix.Menus.MenuManager.Instance.OnDragDownFixing();
            SharedManager.Instance.OnPartFixed += FixPartOnCar;
        }

        public override void ExitState(float dt, CharacterStateBase toState)
        {
            base.ExitState(dt, toState);
            DalbeNix.Menus.MenuManager.Instance.OnDragDownFixingEnd();
            SharedManager.Instance.OnPartFixed -= FixPartOnCar;
            HeldPart?.DoStopFixing();
        }

        public void UpdateTarget(Vector3 target)
        {
            _direction = target;
        }

        public void UpdateInput(Vector2 input)
        {
            _input = input;
            _direction = new Vector3(input.x, 0, input.y);
        }

        public override void UpdateState(float dt)
        {
            base.UpdateState(dt);
            if (GameManager.Instance.GameplayState == EGameplayState.Ongoing)
                UpdateMovement(dt);
            if (HeldPart == null) return;
            // The part's orientation follows the mouse's screen position. Its transform is then
            // reset every frame to the hand point, with no rotation and unit scale.
            HeldPart.UpdateAnimOrientation(new Vector2(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y));
            HeldPart.transform.position = _handHoldTransform.position;
            HeldPart.transform.rotation = Quaternion.identity;
            HeldPart.transform.localScale = Vector3.one;
            HeldPart.transform.localEulerAngles = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// Destroys the part kept from before, keeps the just-fixed part as the previous one, and
        /// asks the repair manager for the next step.
        /// </summary>
        public void FixPartOnCar()
        {
            PreviousPart?.DestroySelf();
            PreviousPart = HeldPart;
            HeldPart = null;
            RepairManager.Instance.OnNextButtonClick();
        }

        /// <summary>
        /// A null part changes nothing. Example: holding A, SetCarPart(B) stops A, destroys
        /// nothing, starts B, and leaves Previous as A and Held as B. A later SetCarPart(C) stops B
        /// and destroys A.
        /// </summary>
        public void SetCarPart(CarPart part)
        {
            if (part == null) return;
            HeldPart?.DoStopFixing();
            PreviousPart?.DestroySelf();
            part.DoFixPart();
            PreviousPart = HeldPart;
            HeldPart = part;
        }

        /// <summary>
        /// Drops both references without destroying either part, after stopping any fix in
        /// progress.
        /// </summary>
        protected override void OnCarExit(Car car)
        {
            HeldPart?.DoStopFixing();
            HeldPart = null;
            PreviousPart = null;
        }
    }
}
