using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DalbeNix.UnlockZone;
using UnityEngine;

namespace CAR {
    /// <summary>
    /// Tutorial driver built from an ordered array of steps, each holding the unlock-zone
    /// conditions that belong to it.
    /// </summary>
    public class FTUEManager : MonoBehaviour {
        // -----PRIVATE VARS-----
        [SerializeField] private string _name;
        [SerializeField] private bool _autoStart;
        [SerializeField] private bool _camOnStart;
        [SerializeField] private float _delayBeforeCamMvt;
        [SerializeField] private float _delayBeforeDisplayUnlockZone;
        [SerializeField] private float _delayAfterDisplayUnlockZone;

        [SerializeField]  private CinemachineVirtualCamera[] _cams;
        [SerializeField] private Step[] _steps;

        private const string CURRENT_STEP_NAME       = "FTUE_CurrentStep";
        private const string CURRENT_CONDITIONS_NAME = "FTUE_CurrentConditions";

        private bool _isInitialized;

        public int CurrentStep {
            get {
                return 0;
            }
            set {}
        }

        public bool[] CurrentConditions {
            get {
                return null;
            }
            set {}
        }

        public void DrawDebugInfos() {
        }

        // Start is called before the first frame update
        private void Start() {
        }

        private void Initialize() {
        }

        public void Play() {
        }

        private void HideAllUnlockZones() {
        }

        /// <summary>
        /// Callers may omit index, which then defaults to -1.
        /// </summary>
        private void SetCurrentData(int currentStep, int index = -1) {
        }

        private void AddUnlockZoneLevelUpListener(int stepIndex, int conditionIndex) {
        }

        private void OnUnlockZoneLevelUp(UnlockZone unlockZone) {
        }

        private void OnOptionalUnlockZoneLevelUp(UnlockZone unlockZone) {
        }

        void NextStep() {
        }

        IEnumerator CamRoutine(int currentStep) {
            return null;
        }

        private void SetActiveCurrentUnlockZones(int currentStep, bool value, bool withAnim) {
        }

        private void SetActiveCurrentUnlockZone(int currentStep, int index, bool value, bool withAnim) {
        }

        private void Stop() {
        }

        public bool[] GetResultArray(int stepIndex) {
            return null;
        }

        public bool GetResult(int stepIndex) {
            return false;
        }
        
        /// <summary>
        /// Serializable lets Unity store and edit these structs inside the _steps array in the
        /// inspector.
        /// </summary>
        [Serializable]
        public struct Step {
            public UnlockZoneCondition[] Conditions;
        }

        /// <summary>
        /// Serializable so conditions can be set per step in the inspector.
        /// </summary>
        [Serializable]
        public struct UnlockZoneCondition {
            public UnlockZone UnlockZone;
            public int        LevelNeeded;
            public bool       DontHide;

            public bool                    IsOptional;
            public UnityEngine.Events.UnityEvent<UnlockZone> Callback;

            /// <summary>
            /// UnlockZoneCondition is a struct, so setting IsDone on a copy read out of Conditions
            /// leaves the array element unchanged; write through the array index instead.
            /// </summary>
            public bool IsDone;
        }
    }
}
