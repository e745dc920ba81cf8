/*
 * A station that accepts only cars whose washing spec is done and shows a happy reaction for them.
 * A coroutine plays per-face water, camera-shake, haptic and car animation feedback. Water meshes,
 * their tweens, drain flags and highest recorded scales are parallel arrays allocated in Awake,
 * indexed by a face number that starts at 1.
 */
using System.Collections;
using System.Collections.Generic;
using CAR.Tools;
using DalbeNix.CameraManager;
using DG.Tweening;
using Lofelt.NiceVibrations;
using UnityEngine;

namespace CAR
{
    public class WashingStation : Station
    {
        [SerializeField]
        private GameObject[] _waterMesh;

        [SerializeField]
        private Animator _carAnimator;

        private Tween[]   _waterTween;

        private bool[]   _isWaterDraining;

        private float[]   _maxWaterScale;

        public IEnumerator StartAnimWaterRoutine(WashingCarSpec washingCarSpec, bool displayWater)
        {
            // The face's water restarts at scale 0.1, any earlier tween on it is killed, and it
            // grows to full size over 0.5 s.
            if (displayWater == true)
            {
                _waterMesh[washingCarSpec.faceNumber - 1].SetActive(true);
                _waterMesh[washingCarSpec.faceNumber - 1].transform.localScale = Vector3.one * 0.1f;
                _isWaterDraining[washingCarSpec.faceNumber - 1] = false;
                _maxWaterScale[washingCarSpec.faceNumber -1] = 0;
                _waterTween[washingCarSpec.faceNumber - 1].Kill();
                _waterTween[washingCarSpec.faceNumber - 1] = _waterMesh[washingCarSpec.faceNumber - 1].transform.DOScale(Vector3.one, 0.5f).OnUpdate(delegate
                {
                    // Records the highest y scale seen. Once y is lower than that record, a single
                    // 1 s shrink of y to zero starts and hides the mesh when it completes.
                    if (_waterMesh[washingCarSpec.faceNumber - 1].transform.localScale.y >= _maxWaterScale[washingCarSpec.faceNumber - 1])
                    {
                        _maxWaterScale[washingCarSpec.faceNumber - 1] = _waterMesh[washingCarSpec.faceNumber - 1].transform.localScale.y;
                        return;
                    }
                    if (_isWaterDraining[washingCarSpec.faceNumber - 1] == false)
                    {
                        _isWaterDraining[washingCarSpec.faceNumber - 1] = true;
                        _waterMesh[washingCarSpec.faceNumber - 1].transform.DOScaleY(0f, 1f).OnComplete(delegate
                        {
                            _waterMesh[washingCarSpec.faceNumber - 1].gameObject.SetActive(false);
                        });
                    }
                });
            }
            // Every call stops running camera shakes, then plays a one-second eased shake and a
            // haptic emphasis.
            CameraManager.Instance.ShakeStopAll();
            CameraManager.Instance.ShakePlay(Shake.SmoothTypes.EaseOut, Shake.NoiseTypes.Perlin, Vector3.one * 0.5f, Vector3.zero, 1f, 1f);
            HapticPatterns.PlayEmphasis(0.085f, 1f);
            // Without water, the car plays "shake" and the second animation starts 0.3 s later.
            // With water, the second animation starts at once.
            if (displayWater == false)
            {
                if (_carAnimator != null)
                {
                    _carAnimator.Play("shake");
                }
                yield return new WaitForSeconds(0.3f);
            }
            if (_carAnimator != null)
            {
                _carAnimator.Play("shake anim degouline");
            }
            yield break;
        }

        public override bool CheckCar(Car car)
        {
            // Only a car whose washing is done is accepted.
            return car.TryGetCarSpec<WashingCarSpec>() is { IsDone: true };
        }

        protected override void OnCurrentCarDataUpdated(Car car)
        {
            base.OnCurrentCarDataUpdated(car);
        }

        protected override void DisplayReaction(Car car)
        {
            // A car at this station always gets the Happy reaction bubble.
            car.DisplayBubbleReaction(Car.BubbleFeedback.Happy);
        }

        protected override void Awake()
        {
            base.Awake();
            // These arrays match _waterMesh in length, so faceNumber must be between 1 and that
            // length.
            _waterTween = new Tween[this._waterMesh.Length];
            _isWaterDraining = new bool[this._waterMesh.Length];
            _maxWaterScale = new float[this._waterMesh.Length];
        }
    }
}
