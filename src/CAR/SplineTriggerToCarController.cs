using System;
using DG.Tweening;
using UnityEngine;

namespace CAR
{
    /// <summary>
    /// Drives a car along a station's precomputed path at its spline speed.
    /// </summary>
    public static class SplineTriggerToCarController
    {
        /// <summary>
        /// Returns the move's duration. onStart runs before the move, callback at its end;
        /// onTeleport is for a car that must jump to the path's end instead. Given an end, the path
        /// (shared by several stands) is bent over the move to end there.
        /// </summary>
        public static float MoveAlongSpline(SplineMeshInstantiator splineMesh, Car car, Ease ease, Action<Car> callback, Action<Car> onTeleport = null, Action onStart = null, Vector3? end = null)
        {
            // onStart may set the car's speed, so it runs before the duration is taken.
            onStart?.Invoke();
            float duration = splineMesh.Spline.Length / car.SplineController.Speed;
            Vector3 offset = end.HasValue ? end.Value - splineMesh.Spline.Interpolate(1f) : Vector3.zero;
            DOTween.To(t => car.transform.position = splineMesh.Spline.Interpolate(t) + offset * t, 0f, 1f, duration)
                .SetEase(ease)
                .OnComplete(() => callback?.Invoke(car));
            return duration;
        }
    }
}
