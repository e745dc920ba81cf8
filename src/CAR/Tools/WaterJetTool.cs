/*
 * Animates a water jet by tweening the end of a polyline curve between the start and end effect
 * positions, and switches the hit collider, start effect and audio around that tween. TurnOn runs
 * one coroutine per call, and the shared _isTurningOn flag lets the newest call win. The previous
 * tween is killed, and the superseded coroutine skips its setter, collider and effect changes and
 * its callback. Update copies the gun's pose onto the follow transform each frame, and Awake hides
 * the gun.
 */
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

namespace CAR.Tools
{
    public class WaterJetTool : MonoBehaviour
    {
        [SerializeField] private GameObject _gun;
        [SerializeField] private GameObject _anchor;
        [SerializeField] private Transform _gunVisual;
        [SerializeField] private Transform _gunFollow;
        [SerializeField] private Collider _collider;
        [SerializeField] private ParticleSystem _startFX;
        [SerializeField] private ParticleSystem _endFX;
        [SerializeField] private GameObject _gunSight;
        [SerializeField] private Curve.PolylineCurve _curve;
        [SerializeField] private float _waterDisplayDuration;
        [SerializeField] private Ease _waterDisplayEaseStart;
        [SerializeField] private Ease _waterDisplayEaseEnd;
        [SerializeField] protected DalbeNix.AudioManager.AudioObject _audioObject;

        /// <summary>
        /// The tween of the latest TurnOn call; killed when another call starts.
        /// </summary>
        private Tweener _currentTweener;
        private bool _isTurningOn;

        public Vector3 Target => _endFX.transform.position;
        public GameObject Gun => _gun;
        public GameObject Anchor => _anchor;
        public Transform VisualTransform => _gunVisual;
        public float WaterDisplayDuration => _waterDisplayDuration;

        public void SetActive(bool value)
        {
            _gun.SetActive(value);
        }

        public void TurnOn(bool value, System.Action callback = null)
        {
            StartCoroutine(TurnAnimation(value, callback));
        }

        private IEnumerator TurnAnimation(bool value, System.Action callback = null)
        {
            _isTurningOn = value;

            _currentTweener.Kill();

            // x runs from 0 to 1 when turning on and back to 0 when turning off; at x = 0.5 the
            // jet ends halfway between the two effects.
            DOSetter<float> setWaterLength = x =>
            {
                if (_isTurningOn == value)
                {
                    _curve.EndPos = Vector3.Lerp(_startFX.transform.position, _endFX.transform.position, x);
                }
            };

            if (value)
            {
                // The collider stays off while the jet grows and is enabled only once it reaches
                // full length.
                _collider.enabled = false;
                _startFX.gameObject.SetActive(true);
                _audioObject.Play();

                _currentTweener = DOTween.To(setWaterLength, 0f, 1f, _waterDisplayDuration)
                    .SetEase(_waterDisplayEaseStart);

                yield return _currentTweener.WaitForCompletion();

                if (_isTurningOn == value)
                {
                    _collider.enabled = true;
                }
            }
            else
            {
                // Turning off removes the collider at once, before the jet retracts.
                _collider.enabled = false;
                _audioObject.Stop();

                _currentTweener = DOTween.To(setWaterLength, 1f, 0f, _waterDisplayDuration)
                    .SetEase(_waterDisplayEaseEnd);

                yield return _currentTweener.WaitForCompletion();

                if (_isTurningOn == value)
                {
                    // The start effect is hidden only after the retraction finishes.
                    _startFX.gameObject.SetActive(false);
                }
            }

            if (_isTurningOn == value)
            {
                // The callback runs only if no later TurnOn call has changed the state.
                callback?.Invoke();
            }
        }

        public void SetGunSightPosition(Vector3 position)
        {
            _gunSight.transform.position = position;
        }

        private void Awake()
        {
            SetActive(false);
        }

        private void Update()
        {
            _gunFollow.transform.position = _gun.transform.position;
            _gunFollow.transform.rotation = _gun.transform.rotation;
        }
    }
}
