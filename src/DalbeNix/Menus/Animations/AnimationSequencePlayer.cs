/*
 * Plays an array of AnimationSettings as a sequence on the component's own RectTransform. Each
 * Play builds a new AnimationSequence, and Stop stops it. With PlayOnEnable set, the sequence
 * starts when the component is enabled and stops when it is disabled.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DalbeNix.Menus.Animations
{
    [AddComponentMenu("DalbeNix/Sequence Player")]
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class AnimationSequencePlayer : MonoBehaviour
    {
        [field: SerializeField, Tooltip("Animations played one after another")]
        public AnimationSettings[] AnimationsToPlay { get; set; }

        [field: SerializeField, Tooltip("Set this variable to true if you want to play automatically on awake with no code used")]
        public bool PlayOnEnable { get; set; }
        
        private RectTransform _rt;
        private AnimationSequence _sequence;
        
        private void OnEnable()
        {
            if (PlayOnEnable)
                Play();
        }

        private void OnDisable()
        {
            if (PlayOnEnable)
                Stop();
        }

        public void Play(AnimationSettings[] newAnimations)
        {
            AnimationsToPlay = newAnimations;
            Play();
        }

        [ContextMenu("Play Animations Sequence")]
        public void Play()
        {
            // A fresh sequence is built on each call.
            _rt = GetComponent<RectTransform>();
            // Only the newest sequence is kept, so Stop reaches just the steps started by the last
            // Play call.
            _sequence = _rt.PlayAnimationSequence(AnimationsToPlay);
        }

        [ContextMenu("Stop Animations Sequence")]
        public void Stop()
        {
            // _rt is set by Play, so this returns before a first Play.
            if (this._rt == null) return;
            // Stops each step instance the sequence holds.
            _sequence.Stop();
        }
    }
}
