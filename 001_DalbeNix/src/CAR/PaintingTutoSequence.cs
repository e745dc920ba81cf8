using CAR.Tools;
using Cinemachine;
using DG.Tweening;
using UnityEngine;
namespace CAR {
    /// <summary>
    /// Painting variant of TutoSequence, overriding bench lookup and target updates.
    /// </summary>
    public class PaintingTutoSequence : TutoSequence {
        protected override bool FindToolBench() {
            return false;
        }

        protected override void UpdateCurrentTarget() {
        }
    }
}
