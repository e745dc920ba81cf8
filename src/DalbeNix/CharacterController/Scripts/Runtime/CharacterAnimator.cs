/*
 * Wraps the Animator on the same GameObject so callers can swap its controller and set parameters
 * by id. Every call does nothing when Awake found no Animator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalbeNix.CharacterController.Scripts.Runtime
{
   public class CharacterAnimator : MonoBehaviour
   {
      [SerializeField] private List<AnimationClip> animations;
      [SerializeField] private List<string> parameters;

      private Animator _animator;

      /// <summary>
      /// True only when Awake found an Animator component on this same GameObject.
      /// </summary>
      public bool IsAnimatable => null != _animator;

      private void Awake() => 
         _animator = GetComponent<Animator>();

      /// <summary>
      /// Returns early without an Animator. Otherwise it empties both serialized lists and refills
      /// them from the new controller's clips and the Animator's parameter names, so they reflect
      /// only the latest controller.
      /// </summary>
      public void OverrideAnimatorController(RuntimeAnimatorController runtimeAnimatorController)
      {
         if (null == _animator)
            return;
         
         animations.Clear();
         parameters.Clear();
         
         _animator.runtimeAnimatorController = runtimeAnimatorController;

         foreach (var animationClip in _animator.runtimeAnimatorController.animationClips)
            animations.Add(animationClip);

         foreach (var controllerParameter in _animator.parameters)
            parameters.Add(controllerParameter.name);
      }

      public void SetBool(int id, bool value)
      {
         if (!IsAnimatable)
            return;

         _animator.SetBool(id, value);
      }

      public void SetFloat(int id, float value)
      {
         if (!IsAnimatable)
            return;

         _animator.SetFloat(id, value);
      }

      public void SetTrigger(int id)
      {
         if (!IsAnimatable)
            return;

         _animator.SetTrigger(id);
      }
   }
}
