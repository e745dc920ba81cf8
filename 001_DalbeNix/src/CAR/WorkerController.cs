using System;
using CarInteraction;
using CarInteraction.Data;
using CarPainters;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using Cars.Localization;
using CAR.Signals;
using Cars.Manager;
using Cinemachine;
using GrandSDK.Framework;
using GrandSDK.Tools;
using DalbeNix.AudioManager;
using DalbeNix.Managers;
using DalbeNix.Signals;
using Lofelt.NiceVibrations;
using Localizations;
using Other;
using Sirenix.OdinInspector;
using Swipe_n_Park.Hub;
using Swipe_n_Park.Signals;
using VehicleController;
using Debug = UnityEngine.Debug;
using AudioObjectID = ENUMS.AudioObjectID;
using CAR.Tools;
using ChallengeMode.Hub;
using GrandSDK.DTOS;
using ENUMS;
using GrandSDK.InterstitialAds;
using DalbeNix.Mathematics;
using Signals;
using Swipe_n_Park.Helpers;
using Random = UnityEngine.Random;
using CarController;
using Main.Hub;
using _Source.Scripts.Controllers.CharacterController;
using Sellingcars.Managers;
using ShopModule.Models;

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
