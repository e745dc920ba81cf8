using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using Lofelt.NiceVibrations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CAR
{
    public class WashingCarSpec : CarSpec
    {
        // BASE VARIABLES
        [SerializeField] private CurvySpline _waterJetSpline;

        [SerializeField] private SWashingZone[] _washingZone;

        [SerializeField] private float _rotationSpeed;
        [SerializeField] private float _foamHideDuration;
        [SerializeField] private float _chechWaterJetUsefulDelay;

        // FINAL WASH
        [Space] [SerializeField] private Texture _defaultMaskController;
        [SerializeField] private string _maskControllerName;
        [SerializeField] private string _dirtMaskName;
        [SerializeField] private string _dirtOffsetName;
        [SerializeField] private Vector2 _dirtRange;
        [SerializeField] private Color _cleanColor;
        [SerializeField] private Texture2D _cleanTexture;
        [SerializeField] [Space] private float _foamMinReduceSpeed;
        [SerializeField] private float _foamReduceSpeedDelay;
        [SerializeField] [Space] private ParticleSystem _waterFX;
        [SerializeField] private ParticleSystem _cleanFX;

        /// <summary>
        /// The car's face (1-based) whose water the station shows.
        /// </summary>
        public int faceNumber = 1;
        public SplineController splineController;
        public float currentSplineDistance;
        public bool IsCharacterOnSplinePath;

        private List<CharacterController> Characters { get; } = new List<CharacterController>();
        private List<CharacterController> SecondaryCars { get; } = new List<CharacterController>();
        private bool IsGrouped => SecondaryCars.Count > 0;
        public EDrivingMode DrivingMode { get; private set; }

        private int _nbDirt;
        private int _nbSoap;

        public bool ThereIsDirt { get; private set; }
        public bool ThereIsSoap { get; private set; }

        /// <summary>
        /// True once no dirt zone is left to foam.
        /// </summary>
        public bool IsFullSoap => _nbDirt < 1;

        /// <summary>
        /// Scans every zone each call, so the cost grows with the zone count.
        /// </summary>
        public bool IsWaterJetUseful
        {
            get
            {
                foreach (var washingZone in _washingZone)
                {
                    if (washingZone.IsWaterJet) return true;
                }

                return false;
            }
        }

        public CurvySpline WaterJetSpline => _waterJetSpline;

        [Serializable]
        public struct SWashingZone
        {
            public TriggerEvent Trigger;
            public Transform VisualFoam;
            public MeshRenderer[] OptionalMeshRenderers;
            [HideInInspector] public int Id;
            [HideInInspector] public bool IsDirt;
            [HideInInspector] public FoamPresence IsFoam;
            [HideInInspector] public bool IsWaterJet;
            [HideInInspector] public float FoamHideStartTime;
            [HideInInspector] public float FoamHideEndTime;
            [HideInInspector] public Vector3 VisualFoamInitialScale;
        }

        [Serializable]
        public enum FoamPresence
        {
            No,
            InTransition,
            Yes
        }

        public override void Init(Car car)
        {
            base.Init(car);

            // SET ALL WASHING PARTS
            foreach (var washingPart in _washingZone)
            {
                washingPart.Trigger.Collider.isTrigger = true;
                washingPart.Trigger.OnTriggerEnterEvent += OnWashingTriggerPartEnter;
                washingPart.Trigger.OnTriggerExitEvent += OnWashingTriggerPartExit;
                washingPart.Trigger.OnTriggerStayEvent += OnWashingTriggerPartStay;
            }

            // Ids and initial foam scales are written back through the array index. The foreach
            // above works on struct copies and could not store them.
            var nbPart = _washingZone.Length;
            for (int i = 0; i < nbPart; i++)
            {
                _washingZone[i].Id = i;
                _washingZone[i].VisualFoamInitialScale = _washingZone[i].VisualFoam.localScale;

                // An empty renderer list falls back to every MeshRenderer under the foam visual.
                if (_washingZone[i].OptionalMeshRenderers.Length <= 0)
                    _washingZone[i].OptionalMeshRenderers =
                        _washingZone[i].VisualFoam.GetComponentsInChildren<MeshRenderer>();
            }

            // RANDOM THE THINGS TO WASH
            RandomDirt();
        }

        protected override void OnCarParked(Lane lane)
        {
            _isUsed = true;

            // START WATER FX
            _waterFX.Play();
        }

        /// <summary>
        /// Leaving the stand ends the wash where it is: the characters on the car's path are let go.
        /// </summary>
        protected override void OnCarExit()
        {
            _isUsed = false;
            IsCharacterOnSplinePath = false;
            _waterFX.Stop();
        }

        private void OnWashingTriggerPartEnter(Collider collider, TriggerEvent triggerEvent)
        {
            // Washing happens only while the car stands at the station.
            if (!_isUsed || _isDone) return;

            // CHID IF IS A DIRT
            if (_washingZone[FindWashingZoneIndex(triggerEvent)].IsDirt)
            {
                if (collider.CompareTag(ETag.TagFoam.ToString()))
                {
                    // START THE SEQUENCE FOAM
                    SetActiveFoamFX(ref _washingZone[FindWashingZoneIndex(triggerEvent)], true);
                    OnZoneFoamed(ref _washingZone[FindWashingZoneIndex(triggerEvent)], triggerEvent.CharacterController);
                }
            }
            else
            {
                // CHECK IF IS A CHARACTER
                if (collider.TryGetComponent(out CharacterController character))
                    CheckOnSpongeEnter(character, triggerEvent);
                else if (collider.GetComponentInParent<Tools.WaterJetTool>() != null)
                    CheckOnWaterJetEnter(collider, triggerEvent);
            }
        }

        /// <summary>
        /// A foamed dirt zone waits for the water jet; the sponge is linked to the car on its first zone.
        /// </summary>
        private void OnZoneFoamed(ref SWashingZone washingZone, CharacterController character)
        {
            washingZone.IsDirt = false;
            washingZone.IsWaterJet = true;
            _nbDirt--;
            ThereIsDirt = _nbDirt > 0;
            ThereIsSoap = true;

            if (character != null && character.CurrentState is CharacterStates.SpongeState spongeState && !spongeState.IsLinkedToCar)
                spongeState.LinkCar(Car);

            Car.DataUpdatedByCarSpec(_isDone);
        }

        private void RandomDirt()
        {
            // Zone count 0 or 1 gives 1, otherwise count minus 2. With 6 zones this is 4, so
            // Random.Range(0, 4) yields 0 to 3 dirt zones, because the int upper bound is
            // exclusive.
            var sumDirtAndSoap = _washingZone.Length < 2 ? 1 : _washingZone.Length - 2;
            _nbDirt = Random.Range(0, sumDirtAndSoap);
            // Water-jet zones fill what dirt leaves, capped at 2. With 4 and 1 dirt, that is
            // min(2, 3) = 2.
            _nbSoap = Mathf.Min(2, sumDirtAndSoap - _nbDirt);

            var nbPart = _washingZone.Length;
            // Zones are assigned in array order: dirt first, then water jet, then plain.
            // Reordering _washingZone in the inspector changes which parts get dirt.
            for (int i = 0; i < nbPart; i++)
            {
                // DIRT
                if (i < _nbDirt)
                {
                    _washingZone[i].IsDirt = true;
                    _washingZone[i].IsWaterJet = false;
                    continue;
                }

                // WATER JET
                if (i < _nbDirt + _nbSoap)
                {
                    _washingZone[i].IsDirt = false;
                    _washingZone[i].IsWaterJet = true;
                    continue;
                }

                _washingZone[i].IsDirt = false;
                _washingZone[i].IsWaterJet = false;
            }

            ThereIsDirt = _nbDirt > 0;
            ThereIsSoap = _nbSoap > 0;
        }

        private void CheckOnSpongeEnter(CharacterController character, TriggerEvent triggerEvent)
        {
            // Only the player starts a sponge; other characters entering a clean zone are ignored.
            if (character.CharacterType != ECharacterType.Player) return;

            // SORT CHARACTERS
            if (Characters.Contains(character) == false)
            {
                Characters.Add(character);
                character.transform.parent = null;
                character.CurrentCar = this;
                character.SetControlledByCar(Car.SplineController.Distance);
            }

            // Every entry (re)starts the path, so a jet put away mid-rinse and taken again rinses on.
            IsCharacterOnSplinePath = true;

            if (IsGrouped)
            {
                // When grouped, each secondary car gets the sponge effect too.
                SecondaryCars.ForEach(StartSponge);
            }

            StartSponge(character);
        }

        private static void StartSponge(CharacterController character)
        {
            // Kills any running tweens on the character root before the looping effect starts.
            DOTween.Kill(character.transform);

            // The sponge effect is taken to be the character's last child; adding children after
            // it would animate the wrong object.
            var effect = character.transform.GetChild(character.transform.childCount - 1);
            effect.gameObject.SetActive(true);
            effect.DOLocalRotate(new Vector3(0f, 0f, -360f), .35f, RotateMode.FastBeyond360)
                .SetLoops(-1, LoopType.Restart);
            // Both tweens loop forever (-1) until StopSoap kills them.
            effect.DOLocalMoveY(1.2f, .35f).SetLoops(-1, LoopType.Yoyo);
        }


        private void CheckOnWaterJetEnter(Collider collider, TriggerEvent triggerEvent)
        {
            // A zone with no foam on it has nothing to rinse.
            if (!_washingZone[FindWashingZoneIndex(triggerEvent)].IsWaterJet) return;

            // START WASHING JET
            _washingZone[FindWashingZoneIndex(triggerEvent)].VisualFoam.localScale =
                _washingZone[FindWashingZoneIndex(triggerEvent)].VisualFoamInitialScale;

            // The foam is rinsed away from its full size.
            StopSoap(ref _washingZone[FindWashingZoneIndex(triggerEvent)]);

            // CLEAN WHEN NO DIRT AND NO FOAM IS LEFT
            if (!ThereIsDirt && !IsWaterJetUseful)
            {
                _isDone = true;
                IsCharacterOnSplinePath = false;
                FinalWashedTexture();

                // The station shows its water and feedback.
                if (Car.CurrentLane.Station is WashingStation station)
                    station.StartCoroutine(station.StartAnimWaterRoutine(this, true));
            }

            Car.DataUpdatedByCarSpec(_isDone);
        }

        private void OnWashingTriggerPartExit(Collider collider, TriggerEvent triggerEvent)
        {
            // Only dirt zones hide their foam on exit.
            if (!_washingZone[FindWashingZoneIndex(triggerEvent)].IsDirt) return;

            // STOP FOAM
            SetActiveFoamFX(ref _washingZone[FindWashingZoneIndex(triggerEvent)], false);
        }

        private void OnWashingTriggerPartStay(Collider collider, TriggerEvent triggerEvent)
        {
            // GO FORWARD IF NO DIRT AND NO SOAP
            if (ThereIsDirt == false && ThereIsSoap == false)
            {
                // Once nothing is left to wash, the car drives on as soon as anything stays in the
                // last zone.
                if (FindWashingZoneIndex(triggerEvent) == _washingZone.Length - 1)
                {
                    DrivingMode = EDrivingMode.GoToCompletionPoint;
                }
            }
        }

        /// <summary>
        /// The zone arrives by reference, so IsFoam is written to _washingZone.
        /// </summary>
        private void SetActiveFoamFX(ref SWashingZone washingZone, bool value)
        {
            // CORRECTION BUG SOAP DIRT
            if (value)
                washingZone.VisualFoam.DOKill();

            foreach (var mr in washingZone.OptionalMeshRenderers)
            {
                // A dirt zone shows its foam only when it had none yet.
                mr.enabled = washingZone.IsDirt == true ? value == true && washingZone.IsFoam == FoamPresence.No : value;
            }

            washingZone.IsFoam = value == true ? FoamPresence.Yes : FoamPresence.No;

            // Foam shows or hides by scaling X alone to full or zero over _foamHideDuration.
            washingZone.VisualFoam.DOScaleX(washingZone.VisualFoamInitialScale.x * (value ? 1f : 0f), _foamHideDuration);

            // SET FOAM FX
            FoamUpdateSpeed(washingZone.VisualFoam.GetComponentInChildren<ParticleSystem>(),
                value == false);
        }

        /// <summary>
        /// Counts the zones before the trigger's zone in _washingZone. If the zone is absent, this
        /// returns the zone count.
        /// </summary>
        private int FindWashingZoneIndex(TriggerEvent triggerEvent)
        {
            var index = 0;
            for (int i = 0; i < _washingZone.Length; i++)
            {
                if (_washingZone[i].Trigger != triggerEvent)
                {
                    index++;
                }
                else
                {
                    // Pushing i to Count stops the loop after the match.
                    i = _washingZone.Length;
                }
            }

            return index;
        }

        private void StopSoap(ref SWashingZone washingZone)
        {
            washingZone.IsWaterJet = false;
            ThereIsSoap = false;

            // STOP FOAM
            SetActiveFoamFX(ref washingZone, false);

            // KICK CHARACTERS
            var nbChar = Characters.Count;
            // After each removal i and nbChar both step back, so index 0 is read every pass until
            // the list is empty.
            for (var i = 0; i < nbChar; i++)
            {
                CharacterController character = Characters[i];

                // CHARACTER EFFECT
                Transform effect = character.transform.GetChild(character.transform.childCount - 1);
                effect.gameObject.SetActive(false);
                DOTween.Kill(effect);

                // Characters leave with zero delay at the car's current distance on its road.
                character.End(0f, Car.SplineController.Distance, ECharacterState.Exiting);

                // REMOVE THIS CHARACTER
                Characters.Remove(character);
                i--;
                nbChar--;
            }
        }

        private IEnumerator FoamUpdateSpeedWithDelay(ParticleSystem particle, bool reduceSpeed)
        {
            // The speed change lands _foamReduceSpeedDelay seconds later, not right away.
            yield return new WaitForSeconds(_foamReduceSpeedDelay);

            var main = particle.main;
            // The full speed is twice the reduced one, whatever the speed already is.
            main.startSpeed =
                reduceSpeed == true ? _foamMinReduceSpeed : _foamMinReduceSpeed * 2f;
        }

        private void FoamUpdateSpeed(ParticleSystem particle, bool reduceSpeed)
        {
            StartCoroutine(FoamUpdateSpeedWithDelay(particle, reduceSpeed));
        }

        private void FinalWashedTexture()
        {
            // GOT TEXTURE FROM FIRST MESH RENDERER WITH DEFAULT MASK CONTROLLER
            Texture controllerTexture = _defaultMaskController;
            // The controller texture comes from the first direct child with a MeshRenderer;
            // _defaultMaskController is kept only when no child has one.
            int nbChildren = transform.childCount;
            for (int i = 0; i < nbChildren; i++)
            {
                MeshRenderer mr = transform.GetChild(i).GetComponent<MeshRenderer>();
                if (mr == null) continue;
                controllerTexture = mr.material.GetTexture(_maskControllerName);
                break;
            }

            // WASH EACH MESH RENDERER
            for (int i = 0; i < nbChildren; i++)
            {
                MeshRenderer mr = transform.GetChild(i).GetComponent<MeshRenderer>();
                if (mr == null) continue;

                // UPDATE MASK CONTROLLER VALUE
                mr.material.SetColor("_NormalColor", _cleanColor);
                mr.material.SetTexture("_NormalTex", _cleanTexture);
                mr.material.SetTexture(_maskControllerName, controllerTexture);
                // The dirt mask goes to the clean end of the dirt range.
                mr.material.SetFloat(_dirtMaskName, _dirtRange.x);
                mr.material.SetFloat(_dirtOffsetName, 0f);
            }

            // PLAY CLEAN FX
            _cleanFX.Play();

            // UPDATE WATER FX
            _waterFX.transform.localPosition = new Vector3(0f, 1.5f, 1f);
            FoamUpdateSpeed(_waterFX, true);
            // Only the first zone's foam particles are slowed here.
            FoamUpdateSpeed(_washingZone[0].VisualFoam.GetComponentInChildren<ParticleSystem>(), true);
        }
    }
}
