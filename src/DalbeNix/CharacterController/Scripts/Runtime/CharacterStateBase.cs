/*
 * Base for one character state component. The manager finds it among its children, keys it by the
 * hash of its class name, calls its enter, exit and check hooks, and may swap in the animator
 * controller it carries.
 */
using UnityEngine;

namespace DalbeNix.CharacterController.Scripts.Runtime
{
   /// <summary>
   /// Order -100 runs this before default scripts but after the manager, which uses -1000.
   /// </summary>
   [DefaultExecutionOrder(-100)]
   public abstract class CharacterStateBase : MonoBehaviour
   {
      [SerializeField] private bool overrideAnimator;
      [SerializeField] private RuntimeAnimatorController runtimeAnimatorController;
      
      /// <summary>
      /// Hash of this class's name, the key EnqueueTransition looks the state up by.
      /// </summary>
      public int StateNameHash => Animator.StringToHash(GetType().Name);

      public bool OverrideAnimator => overrideAnimator;
      public CharacterAnimator CharacterAnimator { get; set; }
      public RuntimeAnimatorController RuntimeAnimatorController => runtimeAnimatorController;

      protected virtual void Awake() { }

      public virtual void EnterState(float dt, CharacterStateBase fromState) { }
      public virtual void ExitState(float dt, CharacterStateBase toState) { }
      public virtual void CheckExitTransition() { }

      /// <summary>
      /// Accepts a transition from any state by default. Returning false makes the manager drop the
      /// queued entry.
      /// </summary>
      public virtual bool CheckEnterTransition(CharacterStateBase fromState) => true;

      /// <summary>
      /// CharacterAnimator is assigned by the manager's InitStates when the state is registered.
      /// </summary>
      protected void AnimationSetBool(int id, bool value) => CharacterAnimator.SetBool(id, value);
      protected void AnimationSetFloat(int id, float value) => CharacterAnimator.SetFloat(id, value);
      protected void AnimationSetTrigger(int id) => CharacterAnimator.SetTrigger(id);
   }
}
