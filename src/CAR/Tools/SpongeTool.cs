using Lofelt.NiceVibrations;
using UnityEngine;
using UnityEngine.Events;

namespace CAR.Tools
{
    /// <summary>
    /// Handheld sponge whose bubble trail is toggled apart from its visibility.
    /// </summary>
    public class SpongeTool : MonoBehaviour
    {
        [Header("Visual")]
        [Space]
        [SerializeField]
        private ParticleSystem _bubbleTrail;

        [SerializeField]
        protected DalbeNix.AudioManager.AudioObject _audioObject;

        [SerializeField]
        private Transform _followTransform;

        /// <summary>
        /// The point the sponge follows while it washes a car.
        /// </summary>
        public Transform FollowTransform => _followTransform;

        /// <summary>
        /// Close to the car: the bubble trail starts.
        /// </summary>
        public void OnClose()
        {
            SetBubble(true);
        }

        /// <summary>
        /// Toggles the whole object, so the bubble trail is hidden with it.
        /// </summary>
        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        public void SetBubble(bool value)
        {
            if (value)
                _bubbleTrail.Play();
            else
                _bubbleTrail.Stop();
        }
    }
}
