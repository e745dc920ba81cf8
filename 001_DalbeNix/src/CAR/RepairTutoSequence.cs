using CAR.Tools;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CAR {
    /// <summary>
    /// Repair variant of TutoSequence; every part handler receives the repair type of the part
    /// involved.
    /// </summary>
    public class RepairTutoSequence : TutoSequence {
        [SerializeField] private int[] _zoneIndexes;

        [SerializeField] private CarPartBench[]  _benches;
        [SerializeField] private CarPartBench[]  _availabledBenches;
        [SerializeField] private BinBench        _binBench;
        private int _currentShownPart;
        private Car             _car;
        private CarData.ERepairType _currentRepairType;
        private bool _partMustBeRemovedFirst;

        protected override void UpdateCurrentTarget() {
        }

        private void GetCarInfo() {
        }

        private void OnPartRemoved(CarData.ERepairType type) {
        }

        private void OnPartFixed(CarData.ERepairType type) {
        }

        private void OnThrownInBin(CarData.ERepairType type) {
        }

        private void OnPartTakenFromBench(CarData.ERepairType type) {
        }

        protected override bool FindToolBench() {
            return false;
        }
    }
}
