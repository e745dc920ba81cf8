/*
 * Abstract base for a character's movement component: it exposes direction and velocity and passes
 * state requests to a serialized CharacterStateManager.
 */
using UnityEngine;

namespace DalbeNix.CharacterController.Scripts.Runtime
{
   public abstract class CharacterControllerBase : MonoBehaviour
   {
      [SerializeField] protected CharacterStateManager _characterStateManager;

      public abstract Vector3 Direction { get; protected set; }
      public abstract Vector3 Velocity { get; protected set; }
      
      public CharacterStateManager CharacterStateManager => _characterStateManager;
      
      /// <summary>
      /// Only queues the transition. The manager applies it on its next Update, or sooner when an
      /// immediate SetState runs.
      /// </summary>
      public virtual void SetState(System.Type stateType) => _characterStateManager.EnqueueTransition(stateType);
      public virtual CharacterStateBase GetCurrentState() => _characterStateManager.CurrentState;
      public virtual CharacterStateBase GetPreviousState() => _characterStateManager.PreviousState;
   }
}
