/*
 * Contract for player movement driven by a 2D input vector.
 */
using UnityEngine;

namespace DalbeNix.PhysicMovement.SimpleMovement
{
    public interface IPlayerMovement
    {
        void UpdateInput(Vector2 input);
    }
}
