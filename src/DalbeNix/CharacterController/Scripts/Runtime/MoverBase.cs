/*
 * Abstract base for movers. Subclasses implement Move(Vector3), and Move(float) turns a scalar
 * into a vector along the object's forward axis.
 */
using DG.Tweening;
using DalbeNix.AudioManager;
using UnityEngine;

namespace DalbeNix.CharacterController.Scripts.Runtime
{
    public abstract class MoverBase : MonoBehaviour
    {
        [SerializeField]
        protected AudioObject _audioObject;
        [SerializeField] protected float _minSoundDelay;
        
        public Vector3 Position
        {
            get => transform.position;
            // Setting Position moves the object by the offset through the CharacterController, so
            // collisions apply instead of a direct teleport.
            set => GetComponent<UnityEngine.CharacterController>().Move(value - transform.position);
        }
        
        private float _startSound;
        private float _audioDelay;
        
        public void Move(float ratio)
        {
            Move(ratio * (transform.localToWorldMatrix * Vector3.forward));
        }
        
        public abstract void Move(Vector3 direction);
    }
}
