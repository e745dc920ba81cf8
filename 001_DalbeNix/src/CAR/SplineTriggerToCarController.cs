using System;
using DG.Tweening;

namespace CAR
{
    /// <summary>
    /// Drives a car along a station's precomputed path at its spline speed.
    /// </summary>
    public static class SplineTriggerToCarController
    {
        /// <summary>
        /// Returns the move's duration. onStart runs before the move, callback at its end;
        /// onTeleport is for a car that must jump to the path's end instead.
        /// </summary>
        public static float MoveAlongSpline(SplineMeshInstantiator splineMesh, Car car, Ease ease, Action<Car> callback, Action<Car> onTeleport = null, Action onStart = null)
        {
            // onStart may set the car's speed, so it runs before the duration is taken.
            onStart?.Invoke();
            float duration = splineMesh.Spline.Length / car.SplineController.Speed;
            DOTween.To(t => car.transform.position = splineMesh.Spline.Interpolate(t), 0f, 1f, duration)
                .SetEase(ease)
                .OnComplete(() => callback?.Invoke(car));
            return duration;
        }
    }
}
