/*
 * Contract for AI movement that accepts a new target position.
 */
using UnityEngine;

namespace DalbeNix.CharacterController.Scripts.Runtime
{
    public interface IAIMovement
    {
        void UpdateTarget(Vector3 target);
    }
}
