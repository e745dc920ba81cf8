/*
 * Guides the player through repairing the lane's current car by pointing the target at the car,
 * the bin or a parts bench. When a new car arrives, it resets to the first entry of _zoneIndexes
 * and subscribes to the car, bin and bench events. Each repair runs: remove the broken part, throw
 * it in the bin, take a matching part from a bench, fit it on the car. _partMustBeRemovedFirst and
 * _currentRepairType decide where each step points.
 */
using CAR.Tools;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CAR {
    public class RepairTutoSequence : TutoSequence {
        [SerializeField] private int[] _zoneIndexes;

        [SerializeField] private CarPartBench[]  _benches;
        [SerializeField] private CarPartBench[]  _availabledBenches;
        [SerializeField] private BinBench        _binBench;
        private int _currentShownPart;
        private Car             _car;
        private CarData.ERepairType _currentRepairType;
        private bool _partMustBeRemovedFirst;

        // A part taken from a bench goes to the car.
        protected override void UpdateCurrentTarget() {
            GetCarInfo();
            // The car stays the target while its broken part is still on it, while the player
            // holds a tool, or when no bench of the current type has parts.
            if (_partMustBeRemovedFirst || _player.HasATool || !FindToolBench()) SetTarget(_car.transform);
        }

        /// <summary>
        /// Follows the first car of the lane; its zones are shown in the order of _zoneIndexes.
        /// </summary>
        private void GetCarInfo() {
            if (_car == _lane.CurrentCar) return;
            _car = _lane.CurrentCar;
            _currentShownPart = 0;
            // _zoneIndexes needs at least one entry, each a valid index into RepairZones.
            _currentRepairType = _car.RepairZones[_zoneIndexes[0]].RepairType;
            _partMustBeRemovedFirst = true;
            _car.OnPartRemoved += OnPartRemoved;
            _car.OnPartFixed += OnPartFixed;
            _binBench.OnPartThrown += OnThrownInBin;
            foreach (CarPartBench bench in _benches) bench.OnPartTaken += OnPartTakenFromBench;
        }

        // The broken part goes to the bin first.
        private void OnPartRemoved(CarData.ERepairType type) {
            _partMustBeRemovedFirst = false;
            SetTarget(_binBench.transform);
        }

        private void OnPartFixed(CarData.ERepairType type) {
            // After the last zone the counter passes the end and the target is kept; with three
            // indexes, the third fix makes it 3 and returns.
            if (++_currentShownPart >= _zoneIndexes.Length) return;
            _currentRepairType = _car.RepairZones[_zoneIndexes[_currentShownPart]].RepairType;
            _partMustBeRemovedFirst = true;
            SetTarget(_car.transform);
        }

        private void OnThrownInBin(CarData.ERepairType type) {
            // Move runs either way; SetTarget calls it itself.
            if (!FindToolBench()) SetTarget(_car.transform);
            else Move();
        }

        private void OnPartTakenFromBench(CarData.ERepairType type) {
            SetTarget(_car.transform);
        }

        private void SetTarget(Transform target) {
            _currentTarget = target;
            IsTargetCar = target == _car.transform;
            Move();
        }

        /// <summary>
        /// The bench holding a part of the repair shown now.
        /// </summary>
        protected override bool FindToolBench() {
            for (int i = 0; i < _benches.Length; i++) {
                // The first bench in array order with the right type and parts left wins.
                if (_benches[i].RepairType != _currentRepairType || !_benches[i].HasParts()) continue;
                _currentTargetIndex = i;
                _currentTarget = _benches[i].transform;
                IsTargetCar = false;
                return true;
            }
            return false;
        }
    }
}
