using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using Cinemachine;
using DalbeNix.AudioManager;
using Lofelt.NiceVibrations;
using Sirenix.OdinInspector;
using Debug = UnityEngine.Debug;
using CAR.Tools;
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

        protected override void NoTool(bool stopMovement = false)
        {
            
        }
        
        protected override void Start()
        {
            base.Start();
            // Replaces any benches set in the inspector with every ToolBench in the scene; their
            // order is not defined.
            _toolBenches = FindObjectsOfType<ToolBench>();
            
            _aiMover = GetComponentInChildren<AIMover>();
            Assert.IsNotNull(_aiMover);
            
            // Inside Assert, the call is dropped from builds without UNITY_ASSERTIONS, so there
            // the initial target is never set.
            Assert.IsTrue(FindToolBench(), "Tool Bench not found");
            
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
        
        protected void OnToolTaken(CharacterController characterController)
        {
            // Only a change at the bench this worker is heading to triggers a retarget.
            if (characterController == null || _currentTarget == null || _currentTarget != characterController.transform)
                return;

            UpdateCurrentTarget();
        }
        
        protected virtual void OnCarParked(Car car) {}
        
        private void OnCarFinished(Car car) {}
        private void OnCarUpdated(Car car) {}

        private void Update()
        {
            // _lastTarget is never assigned here; if it is null, this dereference throws once a
            // target exists.
            if (_currentTarget != null && _currentTarget.position == _lastTarget.position)
                return;
            if(_currentTarget != null)
                _lastTarget.position = _currentTarget.position;
        }
    }
}
