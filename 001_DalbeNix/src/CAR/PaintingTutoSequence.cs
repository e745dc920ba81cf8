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
        /// A gun without colour is led to a bucket, an empty hand to a gun.
        /// </summary>
        protected override bool FindToolBench() {
            bool needsColor = _player.ToolType == CharacterController.EToolType.PaintGunWithoutColor;
            for (int i = 0; i < _toolBenches.Length; i++) {
                if ((_toolBenches[i] is PaintBucketToolBench) != needsColor || !_toolBenches[i].IsUsable(_player)) continue;
                _currentTargetIndex = i;
                _currentTarget = _toolBenches[i].transform;
                IsTargetCar = false;
                return true;
            }
            return false;
        }

        protected override void UpdateCurrentTarget() {
            if (_player.ToolType != CharacterController.EToolType.PaintGunWithColor && FindToolBench()) return;
            _currentTarget = _lane.CurrentCar.transform;
            IsTargetCar = true;
        }
    }
}
