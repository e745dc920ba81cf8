/*
 * Plays or resets a list of UI element animations together, either on demand or each time the
 * object is enabled. Each DispatchMember pairs a RectTransform with AnimationSettings and hands
 * off to the PlayAnimation and ResetAnimations extensions. Each member either uses the settings'
 * own delay or supplies its own Delay.
 */
namespace DalbeNix.Menus.Animations
{
    using System;
    using UnityEngine;
    using Random = UnityEngine.Random;

    [AddComponentMenu("")]
    public class AnimationDispatcher : MonoBehaviour
    {
        [Serializable]
        public struct DispatchMember
        {
            public DispatchMember(RectTransform target, AnimationSettings setting, bool overrideDelay, float delay)
            {
                Target = target;
                Setting = setting;
                OverrideDelay = overrideDelay;
                Delay = delay;
            }
            
            [field: SerializeField]
            public RectTransform Target { get; set; }
            
            [field: SerializeField]
            public AnimationSettings Setting { get; set; }
            
            [field: SerializeField]
            public bool OverrideDelay { get; set; }
            
            [field: SerializeField, Min(0f)]
            public float Delay { get; set; }

            public void Play()
            {
                // When OverrideDelay is false, Delay is ignored and the overload without a delay
                // argument is used, which takes the delay from Setting.
                if (OverrideDelay)
                    Target.PlayAnimation(Setting, Delay);
                else
                    Target.PlayAnimation(Setting);
            }

            public void Stop()
            {
                // The reset runs only while the target's scene is loaded; otherwise Stop leaves
                // the target untouched.
                if (Target.gameObject.scene.isLoaded)
                    Target.ResetAnimations();
            }
        }

        [field: SerializeField]
        public DispatchMember[] Dispatch { get; set; }
        
        [field: SerializeField, Tooltip("Play animation when enabled (even after a restert of the level)")]
        public bool PlayOnEnable { get; set; }

        /// <summary>
        /// OnEnable runs on every activation, so with PlayOnEnable set the whole Dispatch list
        /// replays each time the object is re-enabled.
        /// </summary>
        private void OnEnable()
        {
            if(PlayOnEnable)
                Play();
        }

        [ContextMenu("Play")]
        public void Play()
        {
            // Members start in array order within the same call; any staggering comes only from
            // their delays.
            foreach (var dispatchMember in Dispatch)
            {
                dispatchMember.Play();
            }
        }
        
        [ContextMenu("Stop")]
        public void Stop()
        {
            foreach (var dispatchMember in Dispatch)
            {
                dispatchMember.Stop();
            }
        }
    }
}
