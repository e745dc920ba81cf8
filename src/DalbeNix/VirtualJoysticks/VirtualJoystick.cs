/*
 * Turns one finger's touch events into joystick input. OnTouchDown, OnTouchHeld and OnTouchUp
 * record whether a finger is down and how far it is from the start position. Update then moves the
 * start position according to the joystick type, and clamps the current position to the screen. It
 * also scales the offset by the movement radius, applies the dead-zone mode, and raises OnInput
 * while the finger drags and the value changes. The skin is driven at each step and supplies the
 * start point.
 */
using System;
using DalbeNix.TouchInput;
using UnityEngine;

namespace DalbeNix.VirtualJoysticks
{
    #pragma warning disable 4014
    #pragma warning disable 1587
    
    public partial class VirtualJoystick : MonoBehaviour
    {
        #region Enumerators

        /// <summary>
        /// Default never moves the start position. Follow drags it smoothly behind the finger.
        /// Fixed and Reset run the same re-centering step in Update.
        /// </summary>
        public enum JoystickTypes
        {
            Default,
            Follow,
            Fixed,
            Reset
        }

        /// <summary>
        /// First rescales only the input magnitude past the dead zone, while Every rescales each
        /// axis on its own. With both, input stays zero until the dead zone has been left once.
        /// </summary>
        public enum DeadZoneTypes
        {
            None,
            First,
            Every
        }

        #endregion

        #region Structures

        /// <summary>
        /// Value is Normalized times Magnitude, and Magnitude is clamped to 0..1 by Update.
        /// </summary>
        public struct JoystickInput
        {
            public Vector2 Value;
            public Vector2 Normalized;
            public float Magnitude;
        }

        public struct JoystickTap
        {
            public Vector2 Position;
        }

        #endregion

        #region Members

        protected Skin virtualJoystickSkin;

        [SerializeField]
        protected bool activeAtStart;
        private bool isActivated;
        [SerializeField]
        protected float movementRadius;
        [SerializeField]
        protected JoystickTypes joystickType;
        [SerializeField]
        protected float followSmoothTime;
        protected Vector2 followVelocity;
        [SerializeField]
        protected float fixedExtraRadius;
        [SerializeField]
        protected DeadZoneTypes deadZoneType;
        [SerializeField]
        protected float deadZoneRadius;

        protected Vector2 startPosition;
        protected Vector2 currentPosition;
        protected Vector2 deltaFingerPosition;
        protected bool isFingerOnScreen;

        protected Vector2 input;
        protected Vector2 inputDelta;
        protected Vector2 inputNormalized;
        protected Vector2 inputRaw;
        protected float inputMagnitude;
        protected bool inputIsMinValid;
        public event Action<JoystickInput> OnInput;

        public event Action<JoystickTap> OnTap;

        // Touch Settings
        private const float fallbackDpi = 160f;
        /// <summary>
        /// Static, so the pixels-per-centimetre value below is shared by every joystick.
        /// </summary>
        private static float dpi = 0f;
        private const float inchToCm = 2.54f;
        private static float pxPerCm = 1f;

        public float PxPerCm
        {
            get
            {
                // 1 serves as the "not yet computed" marker. Screen.dpi returns 0 when the device
                // reports no DPI, which leads to the fallback: 160 / 2.54 ≈ 62.99 px/cm.
                if (pxPerCm == 1f)
                {
                    pxPerCm = Screen.dpi / inchToCm;

                    if (pxPerCm == 0)
                    {
                        pxPerCm = fallbackDpi / inchToCm;
                    }
                }

                return pxPerCm;
            }
        }

        /// <summary>
        /// Ensures listeners are registered once, however often Activate runs.
        /// </summary>
        private bool isInitiated;
        private Transform initialPositionTransform;

        #endregion

        #region Interface

        public bool IsActivated => isActivated;

        public float MovementRadius => movementRadius;

        public JoystickTypes JoystickType => joystickType;

        public void SetJoystickType(JoystickTypes _joystickType)
        {
            joystickType = _joystickType;
        }

        public void Reset()
        {
            // Only the start point moves; current position and input keep their values until the
            // next Update or touch.
            startPosition = virtualJoystickSkin.InitialPosition().transform.position;
        }

        /// <summary>
        /// Each ShowIf predicate reports whether its setting applies to the current joystick type
        /// or dead-zone mode.
        /// </summary>
        private bool ShowIfFollowSmoothTime()
        {
            return joystickType == JoystickTypes.Follow;
        }

        private bool ShowIfFixedExtraRadius()
        {
            return joystickType == JoystickTypes.Fixed;
        }

        public void SetDeadZoneType(DeadZoneTypes _deadZoneType)
        {
            deadZoneType = _deadZoneType;
        }

        private bool ShowIfDeadZoneRadius()
        {
            return deadZoneType != DeadZoneTypes.None;
        }


        public Vector2 StartPosition => startPosition;

        public Vector2 CurrentPosition => currentPosition;

        public Vector2 DeltaFingerPosition => deltaFingerPosition;

        public bool IsFingerOnScreen => isFingerOnScreen;

        public Vector2 Input => input;

        public Vector2 InputDelta => inputDelta;

        public Vector2 InputNormalized => inputNormalized;

        public Vector2 InputRaw => inputRaw;

        public float InputMagnitude => inputMagnitude;

        public bool InputIsMinValid => inputIsMinValid;

        #endregion

        #region Operators

        void Awake()
        {
        }

        void Start()
        {
            if(activeAtStart)
                Activate();
        }

        public void Activate(bool _force = false)
        {
            // A second call while active does nothing, unless forced.
            if (!_force && isActivated) return;

            if (!isInitiated)
            {
                // Registers the touch callbacks only on the first activation.
                ToggleListeners(true);

                isInitiated = true;
            }

            InitializeSkin();

            // The skin sees the joystick before positions are reset, so its OnActivate reads the
            // radius but not fresh positions.
            virtualJoystickSkin.OnActivate();

            // currentPosition takes startPosition as it stands before the reset further down,
            // which assigns the skin's anchor position.
            currentPosition = startPosition;
            deltaFingerPosition = Vector2.zero;
            isFingerOnScreen = false;
            input = Vector2.zero;
            inputDelta = Vector2.zero;
            inputNormalized = Vector2.zero;
            inputRaw = Vector2.zero;
            inputMagnitude = 0f;
            inputIsMinValid = false;

            followVelocity = Vector2.zero;

            initialPositionTransform = virtualJoystickSkin.InitialPosition().transform;
            startPosition = virtualJoystickSkin.InitialPosition().transform.position;

            isActivated = true;
        }

        public void Deactivate(bool _force = false)
        {
            if (!_force && !isActivated) return;

            virtualJoystickSkin.OnDeactivate();

            isActivated = false;
        }

        protected void Update()
        {
            // Remembered so that OnInput is raised in Update only for frames where the finger was
            // already down. OnTouchDown and OnTouchUp raise their own events.
            bool l_wasFingerOnScreen = isFingerOnScreen;
            bool l_hasInputChanged = false;

            if (isFingerOnScreen)
            {
                // Joystick type follow
                if (joystickType == JoystickTypes.Follow)
                {
                    float l_factor = 2f;

                    if (startPosition.x < 0 || startPosition.x > Screen.width ||
                        startPosition.y < 0 || startPosition.y > Screen.height)
                    {
                        l_factor = 2f;
                    }

                    // l_factor is 2 on both paths, so following starts once the offset reaches
                    // radius × √2. With radius 100 that is about 141.4 px. SmoothDamp then eases
                    // the start toward the point one radius behind the finger, and OnTouchHeld
                    // measures the next offset from the moved start.
                    if (deltaFingerPosition.sqrMagnitude >= movementRadius * movementRadius * l_factor)
                    {
                        startPosition = Vector2.SmoothDamp(startPosition, currentPosition - (deltaFingerPosition.normalized * movementRadius), ref followVelocity, followSmoothTime);
                    }
                }
                // Joystick type fixed
                else if (joystickType == JoystickTypes.Fixed)
                {
                    // Once the finger passes radius + extra radius, the start jumps so the finger
                    // sits exactly one radius away. With radius 100, extra 20 and offset (150, 0):
                    // 150 > 120, so start moves by (50, 0) and the offset becomes (100, 0).
                    if (deltaFingerPosition.sqrMagnitude > (movementRadius + fixedExtraRadius) * (movementRadius + fixedExtraRadius))
                    {
                        startPosition += deltaFingerPosition - (deltaFingerPosition.normalized * movementRadius);
                        deltaFingerPosition = deltaFingerPosition.normalized * movementRadius;
                    }
                }
                else if (joystickType == JoystickTypes.Reset)
                {
                    if (deltaFingerPosition.sqrMagnitude > (movementRadius + fixedExtraRadius) * (movementRadius + fixedExtraRadius))
                    {
                        startPosition += deltaFingerPosition - (deltaFingerPosition.normalized * movementRadius);
                        deltaFingerPosition = deltaFingerPosition.normalized * movementRadius;
                    }
                }

                // Update current position
                currentPosition = deltaFingerPosition + startPosition;

                // Set joystick
                if (currentPosition.x < 0) currentPosition.x = 0f;
                // Keeps the point the skin draws on screen. The offset used for input below is not
                // clamped.
                if (currentPosition.x > Screen.width) currentPosition.x = Screen.width;
                if (currentPosition.y < 0) currentPosition.y = 0f;
                if (currentPosition.y > Screen.height) currentPosition.y = Screen.height;


                // Update skin
                virtualJoystickSkin.OnUpdate();
            }

            // Get input
            Vector2 l_input = deltaFingerPosition / movementRadius;

            // Get input magnitude
            float l_inputMagnitude = l_input.magnitude;

            if (deadZoneType != DeadZoneTypes.None)
            {
                // Once the magnitude passes deadZoneRadius / movementRadius, input stays valid
                // until it drops to about zero, even when it goes back inside the dead zone.
                if (!inputIsMinValid && l_inputMagnitude > (deadZoneRadius / movementRadius))
                {
                    inputIsMinValid = true;
                }
            }
            else
            {
                inputIsMinValid = true;
            }

            if (inputIsMinValid)
            {
                if (deadZoneType == DeadZoneTypes.First)
                {
                    // Maps the dead-zone edge to 0 and the rim to 1. With radius 100 and dead zone
                    // 20, an offset of 60 gives (0.6 − 0.2) / 0.8 = 0.5. Inside the dead zone the
                    // result is negative, which resets validity below and clamps to 0.
                    l_inputMagnitude = (l_inputMagnitude - (deadZoneRadius / movementRadius)) / (1 - (deadZoneRadius / movementRadius));
                }
                else if (deadZoneType == DeadZoneTypes.Every)
                {
                    // Each axis is shrunk toward zero by the dead zone and rescaled while keeping
                    // its sign; an axis inside the dead zone stays at zero.
                    if (l_input.x < 0f)
                    {
                        l_input.x = -l_input.x;

                        // With the same numbers an axis at 0.6 becomes 0.5, and one at 0.1 becomes
                        // 0. The magnitude is not recomputed from the rescaled axes, so here the
                        // direction comes from the axes and the length from the raw offset.
                        l_input.x = Mathf.Max(l_input.x - deadZoneRadius / movementRadius, 0f);
                        l_input.x /= 1f - (deadZoneRadius / movementRadius);

                        l_input.x = -l_input.x;
                    }
                    else
                    {
                        l_input.x = Mathf.Max(l_input.x - deadZoneRadius / movementRadius, 0f);
                        l_input.x /= 1f - (deadZoneRadius / movementRadius);
                    }

                    if (l_input.y < 0f)
                    {
                        l_input.y = -l_input.y;

                        l_input.y = Mathf.Max(l_input.y - deadZoneRadius / movementRadius, 0f);
                        l_input.y /= 1f - (deadZoneRadius / movementRadius);

                        l_input.y = -l_input.y;
                    }
                    else
                    {
                        l_input.y = Mathf.Max(l_input.y - deadZoneRadius / movementRadius, 0f);
                        l_input.y /= 1f - (deadZoneRadius / movementRadius);
                    }
                }

                if (l_inputMagnitude < Mathf.Epsilon)
                {
                    // Under None this clears validity for one frame, and the branch above sets it
                    // again on the next Update.
                    inputIsMinValid = false;
                }
            }
            else
            {
                l_input = Vector2.zero;
                l_inputMagnitude = 0f;
            }

            // Get new values
            Vector2 l_newInputRaw = l_input;
            Vector2 l_newInputNormalized = l_newInputRaw.normalized;
            // Clamping caps offsets beyond the radius at 1 and turns negative First-mode values
            // into 0.
            l_inputMagnitude = Mathf.Clamp01(l_inputMagnitude);
            Vector2 l_newInput = l_newInputNormalized * l_inputMagnitude;

            // Register delta
            Vector2 l_newInputDelta = l_newInput - input;

            // Update values
            input = l_newInput;
            inputDelta = l_newInputDelta;
            inputNormalized = l_newInputNormalized;
            inputRaw = l_newInputRaw;
            inputMagnitude = l_inputMagnitude;

            // Check if has input changed
            l_hasInputChanged = inputDelta.sqrMagnitude > Mathf.Epsilon;

            // Dispatch dragging
            if (l_wasFingerOnScreen && isFingerOnScreen && l_hasInputChanged)
            {
                if (OnInput != null) OnInput(new JoystickInput()
                {
                    Value = input,
                    Normalized = inputNormalized,
                    Magnitude = inputMagnitude
                });
            }
        }

        protected void OnTouchDown(FingerTouch _fingerTouch)
        {
            isFingerOnScreen = true;

            // The finger's offset from the start is not known until OnTouchHeld runs, so input
            // starts at zero.
            deltaFingerPosition = Vector2.zero;

            // Sends the stored input, which is zero after a release or after activation.
            if (OnInput != null) OnInput(new JoystickInput()
            {
                Value = input,
                Normalized = inputNormalized,
                Magnitude = inputMagnitude
            });

            virtualJoystickSkin.OnDown();
        }

        protected void OnTouchHeld(FingerTouch _fingerTouch)
        {
            // Measured from the current start, which Update may move; the raw offset is kept and
            // limited only by the type logic in Update.
            deltaFingerPosition = _fingerTouch.Position - startPosition;
        }

        protected void OnTouchUp(FingerTouch _fingerTouch)
        {
            // Guards against a release without a matching press reaching this joystick.
            if (!isFingerOnScreen) return;

            isFingerOnScreen = false;

            // Snaps the visuals and input back to rest before notifying listeners. inputDelta
            // keeps its last value until the next Update recomputes it.
            currentPosition = startPosition;
            deltaFingerPosition = Vector2.zero;
            input = Vector2.zero;
            inputNormalized = Vector2.zero;
            inputRaw = Vector2.zero;
            inputMagnitude = 0f;
            inputIsMinValid = false;

            if (OnInput != null) OnInput(new JoystickInput()
            {
                Value = input,
                Normalized = inputNormalized,
                Magnitude = inputMagnitude
            });

            // The skin redraws after the reset, so its center returns to the start position.
            virtualJoystickSkin.OnUp();
        }

        protected void TouchManagerOnTap(FingerTouch _fingerTouch)
        {
            // Taps only pass their position on; they do not change joystick state.
            if(OnTap != null) OnTap(new JoystickTap()
            {
                Position = _fingerTouch.Position
            });

        }

        #endregion
    }
}
