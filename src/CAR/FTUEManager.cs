/*
 * Runs a tutorial as an ordered list of steps, each a set of unlock-zone conditions, and saves the
 * current step index and one done flag per condition in PlayerPrefs so progress survives restarts.
 * Play restores the saved flags into the current step, hides zones from that step onward unless
 * they are marked DontHide, then shows the current step's zones either directly or through
 * CamRoutine. Showing a zone subscribes to its ConditionSuccess event. A success marks the
 * matching conditions of the current step done, saves them and runs their callbacks. Once every
 * non-optional condition is done, the listeners are removed and the next step is shown, or all
 * coroutines stop after the last step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DalbeNix.CameraManager;
using DalbeNix.UnlockZone;
using DG.Tweening;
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
        /// <summary>
        /// These three delays are the seconds CamRoutine waits: before the camera moves, between
        /// the camera arriving and the zones appearing, and between the zones appearing and the
        /// camera returning.
        /// </summary>
        [SerializeField] private float _delayBeforeCamMvt;
        [SerializeField] private float _delayBeforeDisplayUnlockZone;
        [SerializeField] private float _delayAfterDisplayUnlockZone;

        /// <summary>
        /// Indexed by step, so step i uses _cams[i]; a short array, a null entry or a camera
        /// without ManagedCamera skips the camera move for that step.
        /// </summary>
        [SerializeField]  private CinemachineVirtualCamera[] _cams;
        [SerializeField] private Step[] _steps;

        /// <summary>
        /// The keys are fixed, so every instance of this component reads and writes the same saved
        /// progress.
        /// </summary>
        private const string CURRENT_STEP_NAME       = "FTUE_CurrentStep";
        private const string CURRENT_CONDITIONS_NAME = "FTUE_CurrentConditions";

        private bool _isInitialized;

        public int CurrentStep {
            get {
                // The default of 0 makes a first run start at the first step.
                return PlayerPrefs.GetInt(CURRENT_STEP_NAME, 0);
            }
            set { PlayerPrefs.SetInt(CURRENT_STEP_NAME, value); }
        }

        /// <summary>
        /// Kept as one '0'/'1' character per condition of the current step.
        /// </summary>
        public bool[] CurrentConditions {
            get {
                // With no saved string the array is empty and Initialize restores nothing; a saved
                // "101" reads back as {true, false, true}.
                string saved = PlayerPrefs.GetString(CURRENT_CONDITIONS_NAME, "");
                bool[] result = new bool[saved.Length];
                for (int i = 0; i < saved.Length; i++) result[i] = saved[i] == '1';
                return result;
            }
            set {
                char[] chars = new char[value.Length];
                for (int i = 0; i < value.Length; i++) chars[i] = value[i] ? '1' : '0';
                PlayerPrefs.SetString(CURRENT_CONDITIONS_NAME, new string(chars));
            }
        }

        public void DrawDebugInfos() {
        }

        // Start is called before the first frame update
        private void Start() {
            // Without _autoStart, Play has to be called from elsewhere.
            if (_autoStart) Play();
        }

        private void Initialize() {
            // The guard keeps repeated Play calls from restoring and hiding zones again.
            if (_isInitialized) return;
            _isInitialized = true;
            if (CurrentStep >= _steps.Length) return;
            bool[] saved = CurrentConditions;
            UnlockZoneCondition[] conditions = _steps[CurrentStep].Conditions;
            // Bounded by both lengths, so a saved string of a different length restores only the
            // overlapping part; writing through the array index changes the stored struct.
            for (int i = 0; i < saved.Length && i < conditions.Length; i++) conditions[i].IsDone = saved[i];
            HideAllUnlockZones();
        }

        public void Play() {
            Initialize();
            // A finished tutorial leaves the zones as they are.
            if (CurrentStep >= _steps.Length) return;
            // _camOnStart affects only the first step shown by Play; NextStep always goes through
            // CamRoutine.
            if (_camOnStart) StartCoroutine(CamRoutine(CurrentStep));
            else SetActiveCurrentUnlockZones(CurrentStep, true, false);
        }

        private void HideAllUnlockZones() {
            // Starting at CurrentStep leaves the zones of finished steps as they are; passing
            // false only deactivates and adds no listener.
            for (int i = CurrentStep; i < _steps.Length; i++)
                for (int j = 0; j < _steps[i].Conditions.Length; j++)
                    if (!_steps[i].Conditions[j].DontHide) SetActiveCurrentUnlockZone(i, j, false, false);
        }

        /// <summary>
        /// Callers may omit index, which then defaults to -1.
        /// </summary>
        private void SetCurrentData(int currentStep, int index = -1) {
            // With the default index of -1 nothing is marked, and the method only moves the step
            // and saves.
            if (index >= 0) _steps[currentStep].Conditions[index].IsDone = true;
            CurrentStep = currentStep;
            // Past the last step an empty string is saved; otherwise the in-memory IsDone values
            // of the new step are saved.
            CurrentConditions = currentStep < _steps.Length ? GetResultArray(currentStep) : new bool[0];
        }

        private void AddUnlockZoneLevelUpListener(int stepIndex, int conditionIndex) {
            UnlockZoneCondition condition = _steps[stepIndex].Conditions[conditionIndex];
            // The cast gives both method groups one type. Optional conditions get a listener that
            // never checks for the end of the step.
            Action<UnlockZone> listener = condition.IsOptional ? (Action<UnlockZone>)OnOptionalUnlockZoneLevelUp : OnUnlockZoneLevelUp;
            // Removing before adding keeps a single subscription when a zone is shown more than
            // once.
            condition.UnlockZone.ConditionSuccess -= listener;
            condition.UnlockZone.ConditionSuccess += listener;
        }

        private void OnUnlockZoneLevelUp(UnlockZone unlockZone) {
            // The condition is marked first, so GetResult already counts it.
            OnOptionalUnlockZoneLevelUp(unlockZone);
            if (GetResult(CurrentStep)) NextStep();
        }

        private void OnOptionalUnlockZoneLevelUp(UnlockZone unlockZone) {
            UnlockZoneCondition[] conditions = _steps[CurrentStep].Conditions;
            for (int i = 0; i < conditions.Length; i++) {
                // Skips other zones, conditions already done, and levels below the target:
                // LevelNeeded 3 with Level 2 is skipped, and Level 3 passes. Several conditions on
                // one zone can all pass in one call.
                if (conditions[i].UnlockZone != unlockZone || conditions[i].IsDone || unlockZone.Level < conditions[i].LevelNeeded) continue;
                SetCurrentData(CurrentStep, i);
                conditions[i].Callback?.Invoke(unlockZone);
            }
        }

        void NextStep() {
            // Both handlers are removed because the one attached depended on IsOptional.
            foreach (UnlockZoneCondition condition in _steps[CurrentStep].Conditions) {
                condition.UnlockZone.ConditionSuccess -= OnUnlockZoneLevelUp;
                condition.UnlockZone.ConditionSuccess -= OnOptionalUnlockZoneLevelUp;
            }
            // From step 1 of 3 this moves to 2. From step 2 it moves to 3, which equals the step
            // count and so stops.
            SetCurrentData(CurrentStep + 1);
            if (CurrentStep >= _steps.Length) Stop();
            else StartCoroutine(CamRoutine(CurrentStep));
        }

        /// <summary>
        /// Moves to the step's camera (if it has one), shows the step's zones, then goes back to the
        /// camera it left.
        /// </summary>
        IEnumerator CamRoutine(int currentStep) {
            CinemachineVirtualCamera cam = currentStep < _cams.Length ? _cams[currentStep] : null;
            ManagedCamera managedCamera = cam != null ? cam.GetComponent<ManagedCamera>() : null;
            // Taken before any wait, so the routine returns to the camera that was active when it
            // began.
            ManagedCamera previous = CameraManager.Instance.CurrentManagedCamera;
            yield return new WaitForSeconds(_delayBeforeCamMvt);
            if (managedCamera != null) {
                bool arrived = false;
                managedCamera.Transition(() => arrived = true);
                // The flag is set by the callback that Transition receives.
                yield return new WaitUntil(() => arrived);
            }
            yield return new WaitForSeconds(_delayBeforeDisplayUnlockZone);
            SetActiveCurrentUnlockZones(currentStep, true, true);
            yield return new WaitForSeconds(_delayAfterDisplayUnlockZone);
            // The camera returns only if the routine moved it.
            if (managedCamera != null && previous != null) previous.Transition();
        }

        private void SetActiveCurrentUnlockZones(int currentStep, bool value, bool withAnim) {
            for (int i = 0; i < _steps[currentStep].Conditions.Length; i++)
                SetActiveCurrentUnlockZone(currentStep, i, value, withAnim);
        }

        private void SetActiveCurrentUnlockZone(int currentStep, int index, bool value, bool withAnim) {
            Transform zone = _steps[currentStep].Conditions[index].UnlockZone.transform;
            zone.gameObject.SetActive(value);
            // Hiding a zone does not remove its listener.
            if (!value) return;
            AddUnlockZoneLevelUpListener(currentStep, index);
            if (withAnim) {
                Vector3 scale = zone.localScale;
                // The zone grows from zero back to its own scale over 0.3 seconds.
                zone.localScale = Vector3.zero;
                zone.DOScale(scale, 0.3f);
            }
        }

        private void Stop() {
            // This also ends a CamRoutine that is still running.
            StopAllCoroutines();
        }

        public bool[] GetResultArray(int stepIndex) {
            UnlockZoneCondition[] conditions = _steps[stepIndex].Conditions;
            bool[] result = new bool[conditions.Length];
            for (int i = 0; i < conditions.Length; i++) result[i] = conditions[i].IsDone;
            return result;
        }

        /// <summary>
        /// A step is over when each of its conditions that is not optional is done.
        /// </summary>
        public bool GetResult(int stepIndex) {
            // Conditions {required and done, optional and not done} give true, and a step with no
            // conditions is over at once.
            foreach (UnlockZoneCondition condition in _steps[stepIndex].Conditions)
                if (!condition.IsOptional && !condition.IsDone) return false;
            return true;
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
