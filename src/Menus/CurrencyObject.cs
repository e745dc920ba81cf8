/*
 * Moves an object between two local positions over _moveDuration seconds, using _moveCurve to
 * drive both position and scale. At the end it snaps the object to local zero and passes itself to
 * the callback given to Move. Disabling the object stops the coroutine, so that callback is then
 * skipped. RemoveNow stops the movement and destroys the object.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Menus
{
    public class CurrencyObject : MonoBehaviour
    {
        [SerializeField] private float _moveDuration;
        [SerializeField] private AnimationCurve _moveCurve;
        
        private Action<CurrencyObject> _onEnd;

        public void Move(Vector3 from, Vector3 to, Action<CurrencyObject> onEnd)
        {
            transform.localPosition = from;
            _onEnd = onEnd;
            StartCoroutine(Moving(to));
        }

        private IEnumerator Moving(Vector3 to)
        {
            Vector3 from = transform.localPosition;
            float t = 0;
            while (t < 1)
            {
                // A _moveDuration of 0.5 makes t reach 1 after about half a second. The last step
                // can push t slightly past 1 before the loop ends.
                t += Time.deltaTime / _moveDuration;
                transform.localPosition = Vector3.Lerp(from, to, _moveCurve.Evaluate(t));
                // Scale is 2 minus the curve value, so a curve rising from 0 to 1 shrinks the
                // object from double size to normal size.
                transform.localScale = Vector3.one * (2 - _moveCurve.Evaluate(t));
                
                yield return null;
            }

            MoveEnded();
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private void MoveEnded()
        {
            transform.localPosition = Vector3.zero;

            if (_onEnd != null)
                _onEnd(this);
        }

        public void RemoveNow()
        {
            StopAllCoroutines();
            Destroy(gameObject);
        }
    }
}
