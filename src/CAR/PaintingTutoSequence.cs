using CAR.Tools;
using Cinemachine;
using DG.Tweening;
using UnityEngine;
namespace CAR {
    /// <summary>
    /// Painting variant of TutoSequence, overriding bench lookup and target updates.
    /// </summary>
    public class PaintingTutoSequence : TutoSequence {
        /// <summary>
        /// An empty hand is led to the bucket of the car's colour, a bucket in hand to the gun.
        /// </summary>
        protected override bool FindToolBench() {
            // The gun going back once the car is painted leads to no bench.
            if (_lane.CurrentCar.TryGetCarSpec<PaintingCarSpec>() is { IsDone: true }) return false;
            for (int i = 0; i < _toolBenches.Length; i++) {
                PaintBucketToolBench bucket = _toolBenches[i] as PaintBucketToolBench;
                if (!_toolBenches[i].IsUsable(_player) || (bucket != null && bucket.PaintColor != _lane.CurrentCar.Data.PaintingRequested)) continue;
                _currentTargetIndex = i;
                _currentTarget = _toolBenches[i].transform;
                IsTargetCar = false;
                return true;
            }
            return false;
        }

        // A fuel car before the first painting car is left to the player.
        protected override bool IsTutoCar(Car car) => car != null && car.TryGetCarSpec<PaintingCarSpec>() != null;

        protected override void UpdateCurrentTarget() {
            if (!(_player.CurrentToolBench is PaintGunToolBench) && FindToolBench()) return;
            _currentTarget = _lane.CurrentCar.transform;
            IsTargetCar = true;
        }
    }
}
