/*
 * Turns virtual joystick input into a world-space direction and velocity each frame for movers and
 * states to read.
 */
using DalbeNix.VirtualJoysticks;
using UnityEngine;

namespace DalbeNix.CharacterController.Scripts.Runtime
{
    [RequireComponent(typeof(UnityEngine.CharacterController))]
    public class SimpleJoystickCharacterController : CharacterControllerBase
    {
        [SerializeField] protected VirtualJoystick joystick;
        [SerializeField] private bool useJoystickSensibility;

        public float Speed;
        [SerializeField] private float turnSpeed;
        public override Vector3 Direction { get; protected set; }
        public override Vector3 Velocity { get; protected set; }
        public bool UseJoystickSensibility => useJoystickSensibility;
        public float TurnSpeed => turnSpeed;


        private void Update()
        {
            // Joystick y maps to negative world X and joystick x to world Z. For example, input
            // (1, 0) gives direction (0, 0, 1).
            Direction = new Vector3(-this.joystick.Input.y, 0, this.joystick.Input.x);
            Velocity = Speed * Direction;
        }
    }
}
