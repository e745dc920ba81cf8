/*
 * Drives a repair worker through a parked car's repair cycle: choosing a zone on the car, fetching
 * a part from the car's bench or the bin, and choosing a new target as car-part signals arrive.
 * When a car parks, OnCarParked picks a zone target on the player spline, hooks the mover's
 * car-point callback and calls FindToolBench to set the first target. Signal handlers clear or
 * redirect _currentTarget, then start WaitBeforeUpdating, which waits before UpdateCurrentTarget
 * picks the next bench and repair type. _currentTarget, _carSplineTarget and _workerData are
 * shared with the base class, whose Update and OnTargetReached read them.
 */
using System.Collections;
using DalbeNix.AudioManager;
using UnityEngine;
using UnityEngine.Assertions;
using CAR.Entity;
using CAR.Tools;
using AudioObjectID = ENUMS.AudioObjectID;
using DG.Tweening;
using Cinemachine;
using Random = UnityEngine.Random;
using System;
using KetchappLib.SignalsSystem;
using Sirenix.OdinInspector;
using Lofelt.NiceVibrations;

namespace CAR
{
    public class RepairWorkerController : WorkerController
    {
        /// <summary>
        /// Indexed by the current car's CarIndex, so it needs an entry for every car index that can
        /// park.
        /// </summary>
        [SerializeField] CarPartBench[] _availabledBenches = null;
        [SerializeField] BinBench _binBench = null;
        /// <summary>
        /// Index into the car's RepairZones of the zone tried first; it must be below the number of
        /// zones.
        /// </summary>
        [SerializeField] [Range(0, 100)] int _defaultPartToRepair = 2;

        /// <summary>
        /// Zone indexes from which one is drawn at random when the default zone is not chosen; it
        /// must then hold at least one entry.
        /// </summary>
        [SerializeField] private int[] _carZoneIndexes;
        private Car _currentCar => _workerData.Car;
        public CarData.ERepairType CurrentObjectiveType { get; set; }
        /// <summary>
        /// True while the worker is after the default zone's part; set in OnCarParked and cleared
        /// when a part is removed from the car.
        /// </summary>
        public bool LookingForRepairedPart { get; private set; }

        private Coroutine _toBinRoutine;
        private Collider _detector;
        private Action _onCarPointReached;

        protected override void Awake()
        {
            base.Awake();
        }

        private void OnEnable()
        {
            // Handlers are subscribed only while the component is enabled; OnDisable removes the
            // same four.
            SignalSystem<CarSignals>.AddListener<CarData.ERepairType>(CarSignals.OnCarPartRemoved, OnPartRemovedFromCar);
            SignalSystem<CarSignals>.AddListener<CarData.ERepairType>(CarSignals.OnCarPartFixFinished, OnPartFixedToCar);
            SignalSystem<CarSignals>.AddListener<CarData.ERepairType>(CarSignals.OnCarPartReturned, OnSomeoneTookBenchPart);
            SignalSystem<CarSignals>.AddListener<CarData.ERepairType>(CarSignals.OnCarPartThrown, OnPartWasThrown);
        }

        private void OnDisable()
        {
            SignalSystem<CarSignals>.RemoveListener<CarData.ERepairType>(CarSignals.OnCarPartRemoved, OnPartRemovedFromCar);
            SignalSystem<CarSignals>.RemoveListener<CarData.ERepairType>(CarSignals.OnCarPartFixFinished, OnPartFixedToCar);
            SignalSystem<CarSignals>.RemoveListener<CarData.ERepairType>(CarSignals.OnCarPartReturned, OnSomeoneTookBenchPart);
            SignalSystem<CarSignals>.RemoveListener<CarData.ERepairType>(CarSignals.OnCarPartThrown, OnPartWasThrown);
        }

        /// <summary>
        /// With a car whose bench still has parts, the bench becomes the target and a random repair
        /// type is drawn from it; otherwise the target is cleared, so Update sends the worker to
        /// its idle target.
        /// </summary>
        protected override void UpdateCurrentTarget()
        {
            if (_currentCar != null)
            {
                if (_availabledBenches[_currentCar.CarIndex].HasParts())
                {
                    _currentTarget = _availabledBenches[_currentCar.CarIndex].transform;
                    CurrentObjectiveType = _availabledBenches[_currentCar.CarIndex].GetRandomRepair();

                    if (LookingForRepairedPart && _carSplineTarget != null)
                    {
                        // While after the default zone, the drawn repair type is replaced by BAD.
                        if (_carSplineTarget == _currentCar.RepairZones[_defaultPartToRepair].TutoTarget)
                            CurrentObjectiveType = CarData.ERepairType.BAD;
                    }
                }
                else
                {
                    _currentTarget = null;
                }
            }
            else
            {
                _currentTarget = null;
            }
        }
        /// <summary>
        /// Spline position where segment index starts, treating control points as evenly spread:
        /// with 5 control points, index 2 gives 2 / 4 = 0.5.
        /// </summary>
        private float SegmentStart(int index) => (float)index / (_currentCar.PlayerSpline.ControlPoints.Count - 1);

        /// <summary>
        /// Spline position nearest to the zone's target, on the scale compared against
        /// SegmentStart.
        /// </summary>
        private float ZonePercentage(int index) => _currentCar.PlayerSpline.GetNearestPointTF(_currentCar.RepairZones[index].TutoTarget.position);

        /// <summary>
        /// Waits a random 0.5 to 1 second, then makes the bin the target and activates the bin's
        /// second child object.
        /// </summary>
        private IEnumerator GoToBin()
        {
            yield return new WaitForSeconds(Random.Range(0.5f, 1f));
            _currentTarget = _binBench.transform;
            _currentTarget.GetChild(1).gameObject.SetActive(true);
        }

        protected override void OnCarParked(Car car)
        {
            // A destroyed car is ignored and the worker keeps its previous car.
            if (car.Destroyed)
                return;

            Debug.Log("Car is parked and now repairing the car!");

            _workerData.Car = car;

            // A zone is picked only when none is held; OnPartRemovedFromCar clears it so the next
            // park picks again.
            if (_carSplineTarget == null)
            {
                bool found = false;
                LookingForRepairedPart = false;
                if (found == false)
                {
                    // Looks for a segment in the spline's second half that contains the default
                    // zone: with 5 points and the zone at 0.6, i = 2 spans 0.5 to 0.75 and
                    // matches.
                    for (int i = 0; i < _currentCar.PlayerSpline.ControlPoints.Count - 1; i++)
                    {
                        if (SegmentStart(i) >= 0.5f &&
                            ZonePercentage(_defaultPartToRepair) >=
                            SegmentStart(i) &&
                            ZonePercentage(_defaultPartToRepair) <=
                            SegmentStart(i + 1))
                        {
                            _carSplineTarget = car.RepairZones[_defaultPartToRepair].TutoTarget;
                            LookingForRepairedPart = true;
                            found = true;
                            break;
                        }
                    }
                }
                // Otherwise a random zone from _carZoneIndexes is used and LookingForRepairedPart
                // stays false.
                if (found == false)
                {
                    _carSplineTarget = car.RepairZones[_carZoneIndexes[Random.Range(0, _carZoneIndexes.Length)]].TutoTarget;
                }
            }

            // The handler added for an earlier park is replaced, so only one runs when the car
            // point is reached.
            _aiMover.OnCarPointReached -= _onCarPointReached;
            _onCarPointReached = () =>
            {
                _currentCar.SplineController.StopMove();

                // Delay 1 overrides the random delay, so the interaction starts one second after
                // the car is stopped.
                StartAutoInteraction(true, null, 1);
            };
            _aiMover.OnCarPointReached += _onCarPointReached;

            // The worker heads for the bench, then the zone; a burned part needs no bench part: the
            // worker takes it off, then heads for the bin.
            _workerData.Target = _carSplineTarget;
            // The burned-part branch runs only when FindToolBench returned false; after the zone
            // is reached, the base OnTargetReached moves the worker on to _workerData.Target, the
            // bin.
            if (!FindToolBench() && car.Data.BurnedPart)
            {
                _currentTarget = _carSplineTarget;
                _workerData.Target = _binBench.transform;
            }
        }

        /// <summary>
        /// The child collider is disabled at once and set to isInteractible only after the delay; a
        /// delay of -1 means a random 0.5 to 2.5 seconds.
        /// </summary>
        public override void StartAutoInteraction(bool isInteractible, Action callback = null, float delay = -1)
        {
            _detector = GetComponentInChildren<Collider>();
            _detector.enabled = false;

            if (delay == -1)
            {
                delay = Random.Range(0.5f, 2.5f);
            }

            DOTween.Sequence().SetDelay(delay).OnComplete(() =>
            {
                if (_audioObjectReaction != null)
                {
                    AudioManager.Play(_audioObjectReaction, gameObject);
                }

                AudioManager.Play(AudioObjectID.WorkerRepair, gameObject);
                _detector.enabled = isInteractible;
                callback?.Invoke();
            });
        }

        /// <summary>
        /// Both this handler's coroutines can set _currentTarget, so whichever finishes later
        /// decides the target.
        /// </summary>
        private void OnPartRemovedFromCar(CarData.ERepairType type)
        {
            LookingForRepairedPart = false;
            _carSplineTarget = null;
            // The part taken off goes in the bin.
            if (_currentCar)
                _toBinRoutine = StartCoroutine(GoToBin());

            StartCoroutine(WaitBeforeUpdating());
        }

        /// <summary>
        /// Clearing the target sends the worker to idle until WaitBeforeUpdating picks the next
        /// bench.
        /// </summary>
        private void OnPartFixedToCar(CarData.ERepairType type)
        {
            _currentTarget = null;
            StartCoroutine(WaitBeforeUpdating());

        }
        /// <summary>
        /// Only a worker without a car reacts; one serving a car keeps its target.
        /// </summary>
        private void OnSomeoneTookBenchPart(CarData.ERepairType type)
        {
            if (_currentCar == null)
                StartCoroutine(WaitBeforeUpdating());
        }
        /// <summary>
        /// Points _currentTarget at where the needed part is: the car's bench when it holds it, or
        /// else the bin when it has a BAD part. Returns false with a cleared target when neither
        /// has it, and true once a source is chosen.
        /// </summary>
        protected override bool FindToolBench()
        {
            Debug.Log((_currentCar == null) + "|| (" + (_currentCar != null ? _currentCar.name : "") + "==null)||" + (_currentCar != null && _currentCar.CarController == null) + "|| (" + (_currentCar != null ? _currentCar.CarController : null) + "==null)");

            // Without a car or its CarController, false is returned and the target is left
            // unchanged.
            if (_currentCar == null||_currentCar.CarController==null)
                return false;

            if (LookingForRepairedPart)
            {
                if (_carSplineTarget == null || _currentCar == null)
                {
                    if (!_availabledBenches[_currentCar.CarIndex].HasParts())
                    {
                        if (!_binBench.HasAvailableParts())
                        {
                            _currentTarget = null;
                            return false;
                        }

                        _currentTarget = _binBench.transform;
                        // The bin's available parts are passed to the tool bench at the car's
                        // index, when one is there.
                        if (_toolBenches[_currentCar.CarIndex] != null)
                            _toolBenches[_currentCar.CarIndex].ApplyParts(_binBench.GetAvailableParts());
                    }
                    else
                    {
                        _currentTarget = _availabledBenches[_currentCar.CarIndex].transform;
                    }
                }
                else
                {
                    // Position of the chosen zone in RepairZones, also used as the bench part
                    // index checked below; a zone not on this car gives -1 and false.
                    int repairedPartIndex = Array.FindIndex(_currentCar.RepairZones, zone => zone.TutoTarget == _carSplineTarget);
                    if (repairedPartIndex == -1)
                        return false;

                    if (LookingForRepairedPart && _carSplineTarget != null)
                    {
                        if (_carSplineTarget == _currentCar.RepairZones[_defaultPartToRepair].TutoTarget)
                            _currentCar.HaveSpecificPart(_availabledBenches[_currentCar.CarIndex].transform,
                                CarData.ERepairType.BAD, _currentCar.CarIndex);
                    }

                    // When the bench lacks this zone's part, the worker falls back to a BAD part
                    // in the bin; with none there, the target is cleared and false is returned.
                    if (!_availabledBenches[_currentCar.CarIndex].HasPart(repairedPartIndex))
                    {
                        if (!_binBench.HasAvailablePart(CarData.ERepairType.BAD))
                        {
                            _currentTarget = null;
                            return false;
                        }

                        _currentTarget = _binBench.transform;
                        _currentCar.HaveSpecificPart(_binBench.transform, CarData.ERepairType.BAD, _currentCar.CarIndex);
                        _availabledBenches[_currentCar.CarIndex].ApplyAdditionalPart();
                    }
                    else
                    {
                        _currentTarget = _availabledBenches[_currentCar.CarIndex].transform;
                    }
                }
            }
            else
            {
                // When not after the default zone, bench part 2 is checked, with the same bin
                // fallback as above.
                if (!_availabledBenches[_currentCar.CarIndex].HasPart(2))
                {
                    if (!_binBench.HasAvailablePart(CarData.ERepairType.BAD))
                    {
                        _currentTarget = null;
                        return false;
                    }

                    _currentTarget = _binBench.transform;
                    _currentCar.HaveSpecificPart(_binBench.transform, CarData.ERepairType.BAD, _currentCar.CarIndex);
                    _availabledBenches[_currentCar.CarIndex].ApplyAdditionalPart();
                }
                else
                {
                    _currentTarget = _availabledBenches[_currentCar.CarIndex].transform;
                }
            }
            return true;
        }
        /// <summary>
        /// Only a worker heading for the bin drops that target and chooses again after a throw.
        /// </summary>
        private void OnPartWasThrown(CarData.ERepairType type)
        {
            if (_currentTarget == _binBench.transform)
            {
                _currentTarget = null;
                StartCoroutine(WaitBeforeUpdating());
            }
        }
        /// <summary>
        /// Postpones UpdateCurrentTarget, checking once per frame; callers start it right after
        /// clearing or changing _currentTarget.
        /// </summary>
        private IEnumerator WaitBeforeUpdating()
        {
            // First waits while the mover has reached the car point and the car it follows is
            // still moving.
            while (_aiMover.CarPointReached && _aiMover.SplineFollower.isActiveAndEnabled && _aiMover.SplineFollower.Car.IsMoving)
            {
                yield return new WaitForEndOfFrame();
            }
            // Then waits for the target bench to be released; a target without a ToolBench is not
            // waited on.
            while (_currentTarget != null && _currentTarget.gameObject.GetComponent<ToolBench>() != null && _currentTarget.gameObject.GetComponent<ToolBench>().Character != null)
            {
                yield return new WaitForEndOfFrame();
            }
            // Runs even if the car has left meanwhile; UpdateCurrentTarget then clears the target.
            UpdateCurrentTarget();
        }
    }
}
