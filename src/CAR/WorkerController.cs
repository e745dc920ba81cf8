using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using Cinemachine;
using DalbeNix.AudioManager;
using Lofelt.NiceVibrations;
using Sirenix.OdinInspector;
using Debug = UnityEngine.Debug;
using CAR.Tools;
using DalbeNix.CharacterController.Scripts.Runtime;
using Random = UnityEngine.Random;

namespace CAR
{
    /// <summary>
    /// Base worker that keeps a _currentTarget transform chosen by subclasses, with tool benches as
    /// fallback.
    /// </summary>
    public class WorkerController : CharacterController
    {
        [SerializeField] protected Transform _idleTarget = null;
        [SerializeField] protected ToolBench[] _toolBenches = null;
        [SerializeField] protected AudioObject _audioObjectReaction = null;

        protected AIMover _aiMover;
        protected Transform _lastTarget;
        protected Transform _currentTarget;
        protected Transform _carSplineTarget;
        protected int _currentTargetIndex;
        protected WorkerData _workerData = new WorkerData();

        /// <summary>
        /// The car the worker serves and its current goal on it.
        /// </summary>
        [Serializable]
        protected class WorkerData
        {
            public Car Car;
            public Transform Target;
            public bool NoGoalLeft;
        }

        protected override void Start()
        {
            base.Start();
            // Replaces any benches set in the inspector with every ToolBench in the scene; their
            // order is not defined.
            _toolBenches = FindObjectsOfType<ToolBench>();
            
            _aiMover = GetComponentInChildren<AIMover>();
            Assert.IsNotNull(_aiMover);
            _aiMover.TargetReachedEvent += OnTargetReached;
            _lastTarget = new GameObject(name + " Target").transform;
            _defaultLane.AddCarParkedListener(OnCarParked);
            _defaultLane.AddCarFinishedListener(OnCarFinished);
            
            // A worker hired beside a parked car serves it as if it had just parked.
            if (_defaultLane.CarIsParked)
                OnCarParked(_defaultLane.CurrentCar);
            
            if (_audioObjectReaction != null)
                _audioObjectReaction = AudioManager.GetAudioByID(_audioObjectReaction.AudioID);
        }

        protected virtual bool FindToolBench()
        {
            int candidateIndex;
            
            UpdateCurrentTarget();
            
            // No target from the subclass: default to the first tool bench, which throws if the
            // scene has none.
            if (_currentTarget == null)
            {
                candidateIndex = 0;
                
                _currentTarget = _toolBenches[0].transform;
            }
            else
            {
                // The computed index is never stored; this method always returns true.
                candidateIndex = _toolBenches.GetIndexFor(_currentTarget);
            }
            
            return true;
        }

        protected virtual void UpdateCurrentTarget() { }

        /// <summary>
        /// The car's zones needing the given service that the worker has not reached yet.
        /// </summary>
        protected List<Car.SRepairZone> GetFreeSlots(CarData.ERepairType repairType) =>
            _workerData.Car.AvailablesParts.FindAll(x => x.RepairType == repairType && x.Trigger.CharacterController != this);
        
        protected void OnToolTaken(CharacterController characterController)
        {
            // Only a change at the bench this worker is heading to triggers a retarget.
            if (characterController == null || _currentTarget == null || _currentTarget != characterController.transform)
                return;

            UpdateCurrentTarget();
        }
        
        protected virtual void OnCarParked(Car car)
        {
            _workerData.Car = car;
            FindToolBench();
        }
        
        private void OnCarFinished(Car car)
        {
            _workerData.Car = null;
            _currentTarget = null;
            OnCarFinished();
        }
        private void OnCarUpdated(Car car) {}

        /// <summary>
        /// At a bench the worker takes its tool, at a goal it looks for the next one; it heads for
        /// the car's goal, or idles when none is left.
        /// </summary>
        private void OnTargetReached()
        {
            if (_currentTarget == null)
                return;
            if (_currentTarget.TryGetComponent(out ToolBench toolBench))
                SwitchTool(toolBench);
            UpdateCurrentTarget();
            _currentTarget = _workerData.NoGoalLeft ? null : _workerData.Target;
        }

        private void Update()
        {
            // Without a target (the car's or the bin's) the worker waits at its idle target; the
            // target goes to the current state each frame, as a new tool changes the state.
            Transform target = _currentTarget != null ? _currentTarget : _idleTarget;
            _lastTarget.position = target.position;
            (GetCurrentState() as IAIMovement)?.UpdateTarget(_lastTarget.position);
        }
    }
}
