/*
 * A state with no behaviour of its own beyond CharacterStateBase defaults.
 */
using UnityEngine;

namespace DalbeNix.CharacterController.Scripts.Runtime
{
    public class MotionlessState : CharacterStateBase
    {
        
    }
}
