/*
 * Spins the attached object continuously about a serialized axis while enabled, using one
 * coroutine timed by the chosen mode: physics steps, scaled frame time or unscaled frame time.
 * Play stops any running coroutine before starting another, and Stop halts it and clears
 * IsRotating.
 */
namespace DalbeNix.Menus.Animations
{
    using UnityEngine;
    
    public class AutoRotator : MonoBehaviour
    {
        [SerializeField] private Modes _mode;
        [SerializeField] private Vector3 _axis;
        /// <summary>
        /// Degrees per second; for example, 90 in Time mode turns a quarter revolution per second
        /// of scaled time.
        /// </summary>
        [SerializeField] private float _angularSpeed;
        [SerializeField] private bool _invert;
        private Coroutine _rotater;
        public bool IsRotating { get; private set; }

        private void OnEnable() => Play();
        
        public void Play() 
        {
            // Stopping first keeps a repeated Play from leaving an earlier coroutine spinning
            // alongside the new one.
            Stop();

            _rotater = _mode switch 
            {
                Modes.FixedTime => StartCoroutine(RotatingFixed()),
                Modes.Time => StartCoroutine(RotatingTime()),
                Modes.UnscaledTime => StartCoroutine(RotatingUnscaled()),
                _ => null,
            };
        }

        public void Stop() 
        {
            if (_rotater != null) StopCoroutine(_rotater);
            IsRotating = false;
        }

        private System.Collections.IEnumerator RotatingFixed() 
        {
            var wait = new WaitForFixedUpdate();
            IsRotating = true;

            while (true) 
            {
                transform.Rotate(_axis, _angularSpeed * (_invert ? -1.0f : 1.0f) * Time.fixedDeltaTime);
                yield return wait;
            }
        }

        private System.Collections.IEnumerator RotatingTime() 
        {
            IsRotating = true;
            
            while (true) 
            {
                transform.Rotate(_axis, _angularSpeed * (_invert ? -1.0f : 1.0f) * Time.deltaTime);
                yield return null;
            }
        }

        private System.Collections.IEnumerator RotatingUnscaled() 
        {
            IsRotating = true;
            while (true) 
            {
                // Unscaled delta keeps rotation going even when Time.timeScale is zero, as in a
                // paused menu.
                transform.Rotate(_axis, _angularSpeed * (_invert ? -1.0f : 1.0f) * Time.unscaledDeltaTime);
                yield return null;
            }
        }
        
        private enum Modes { FixedTime, Time, UnscaledTime }
    }
}
