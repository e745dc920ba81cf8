/*
 * Runs one customer car: it gets an id and its own copy of a data asset, moves by tween or along a
 * road spline, and on its first park turns on the repair zones its data calls for. Each zone's
 * trigger callbacks drive the character's animations and pass parts between car and character.
 * Part callbacks come back into OnBrokenPartReturn and OnCarPartRepaired, which clear data flags,
 * mark the zone repaired and recompute IsRepaired. Awake wires the zones and collects specs; Init
 * and ApplyCarData must run before the first park, because DisplayRepairsOnFirstPark reads _data.
 * The bubble methods map a fuel type, paint type or station color onto one particle effect in the
 * car's speech bubble.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CAR.Tools;
using DG.Tweening;
using FluffyUnderware.Curvy;
using DalbeNix.AudioManager;
using CAR.Entity;
using KetchappLib.SignalsSystem;
using PaintIn3D;
using Sirenix.OdinInspector;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

namespace CAR
{
    public class Car : MonoBehaviour
    {
        #region SERIALIZABLE STRUCTURES
        /// <summary>
        /// One repairable spot on the car. Awake subscribes to its Trigger and gives its Part the
        /// zone's array index. The ints handed back to OnBrokenPartReturn and OnCarPartRepaired are
        /// used as indexes into this same array, so reordering the array changes which zone a
        /// callback hits.
        /// </summary>
        [Serializable]
        public struct SRepairZone
        {
            public CarData.ERepairType RepairType;
            public TriggerEvent Trigger;
            public CarPart Part;
            public GameObject GreyPart;
            public GameObject HealthyPart;
            public GameObject BrokenPart;
            public Transform BrokenPartPivot;
            /// <summary>
            /// x is the lower and y the upper bound for the random rotation DisplayRepairZones
            /// passes to DisplayBroken.
            /// </summary>
            public Vector2 MinAndMaxRotations;
            public ParticleSystem PartMissingFX;
            /// <summary>
            /// Set by ActivateRepairZone when the car's data asks for this zone's repair type.
            /// </summary>
            public bool IsActive;
            /// <summary>
            /// Set by OnCarPartRepaired; AvailablesParts keeps only zones where this is still
            /// false.
            /// </summary>
            public bool Repaired;
            /// <summary>
            /// True while the data still holds a broken or burned need for this type; cleared when
            /// the part returns or when the repair scan finds the zone.
            /// </summary>
            public bool IsInteracting;
            /// <summary>
            /// The character currently inside the zone's trigger: set on enter, cleared on exit.
            /// </summary>
            public CharacterController Character;
            public Transform TutoTarget;
        }

        /// <summary>
        /// Particle systems of the car's speech bubble. _mainBubble is switched on by DisplayBubble
        /// and off by HideBubble, and its position and rotation place each emoji that
        /// DisplayBubbleReaction instantiates.
        /// </summary>
        [Serializable]
        public struct SBubble
        {
            public ParticleSystem _mainBubble;
            public ParticleSystem _emojiWin;
            public ParticleSystem _emojiOk;
            public ParticleSystem _emojiLose;
            public ParticleSystem _emojiWaiting;

            public ParticleSystem _redFuel;
            public ParticleSystem _yellowFuel;
            public ParticleSystem _greenFuel;
            
            public ParticleSystem _bluePaint;
            public ParticleSystem _greenPaint;
            public ParticleSystem _redPaint;
            public ParticleSystem _yellowPaint;
        }
        #endregion
        
        #region ENUMS
        /// <summary>
        /// CarIndex casts this to int, so the declaration order is the index other code receives.
        /// </summary>
        public enum CarModel
        {
            Model1,
            Model2,
            Model3, 
            Model4,
            ModelVIP
        }
        /// <summary>
        /// DisplayBubble plays one effect per value. PaintBlue, and any value not matched there,
        /// falls to the blue paint effect.
        /// </summary>
        [Serializable]
        public enum BubbleRequest
        {
            FuelRed,
            FuelGreen, 
            FuelYellow,
            PaintBlue, 
            PaintGreen, 
            PaintRed, 
            PaintYellow
        }
        [Serializable]
        public enum BubbleFeedback
        {
            Happy, 
            Ok, 
            Angry, 
            Waiting
        }
        [field: SerializeField]
        public CarModel ModelType { get; private set; }
        #endregion

        #region VARIABLES
        /// <summary>
        /// ActivateRepairZone turns this into a solid collider and moves its center;
        /// DisableCollider switches it off.
        /// </summary>
        [SerializeField] private BoxCollider _collider;
        /// <summary>
        /// Default exit wait in seconds, copied into _actualDelay in Awake.
        /// </summary>
        [SerializeField] private float _exitStantDelay;
        /// <summary>
        /// The wait ExitStandRoutine actually uses; SetExitStandDelay replaces it for later exits.
        /// </summary>
        private float _actualDelay;
        [SerializeField] private CurvySpline _playerSpline;
        [SerializeField] [Space(20)] private SRepairZone[] _repairZones;
        [SerializeField] [Space] private MeshRenderer _bodyMeshRenderer;
        [SerializeField] private MeshRenderer[] _otherMeshRenderers;
        
        /// <summary>
        /// Cleared to a given texture and color by ClearMaskController.
        /// </summary>
        [SerializeField] private P3dPaintableTexture _paintableTexture;
        [SerializeField] [Space] private Color _cleanColor;
        [SerializeField] private Texture2D _cleanTexture;
        
        [SerializeField] [Space] private Transform _moneySpawnTarget;
        [SerializeField] [Space(20)] private ParticleSystem _readyFX;
        [SerializeField] [Space(20)] protected SBubble _bubble;
        [SerializeField] [Space(20)] protected Transform _tutoTarget;
        [SerializeField] [Space(20)] protected AudioObject _audioObjectStarting;
        [SerializeField] protected AudioObject _audioObjectDetachPart;
        [SerializeField] protected AudioObject _audioObjectFixPart;
        [SerializeField] protected AudioObject _audioObjectDriving;
        [SerializeField] protected AudioObject _audioObjectStopping;
        [SerializeField] protected AudioObject _audioObjectWaiting;
        /// <summary>
        /// Seconds between the waiting emoji and the waiting sound.
        /// </summary>
        [SerializeField] [Space(20)] protected float _audioWaitingDelay;
        
        /// <summary>
        /// This car's own CarData instance from ApplyCarData, or whatever SetData was given;
        /// repairs write their flags back into it.
        /// </summary>
        private CarData _data;

        /// <summary>
        /// Number of zones ActivateRepairZone has turned on; DisplayRepairZones loops this many
        /// times.
        /// </summary>
        private int _nbRepairParts;
        private float _startWashTime;
        private bool _isMoving;
        /// <summary>
        /// The character from the latest trigger enter or exit; each handler sets it before using
        /// it.
        /// </summary>
        private CharacterController _currentCharacter;
        /// <summary>
        /// Collected once in Awake from this object and its children; Init passes the car to each
        /// of them.
        /// </summary>
        private CarSpec[] _specs;

        /// <summary>
        /// Created on the first AddDataUpdatedListener call, so a car with no listeners never
        /// allocates it.
        /// </summary>
        private UnityEvent<Car> _dataUpdatedEvent;

        /// <summary>
        /// Raised when the character takes a broken part off the car.
        /// </summary>
        public Action<CarData.ERepairType> OnPartRemoved;
        /// <summary>
        /// Raised by every OnCarPartRepaired call, with the repaired zone's type.
        /// </summary>
        public Action<CarData.ERepairType> OnPartFixed;

        public bool IsMoving
        {
            get => _isMoving;
            set => _isMoving = value;
        }
        public bool IsRepaired { get; private set; }
        public CarZone CurrentCarZone { get; set; }
        public Lane CurrentLane { get; set; }
        public SRepairZone[] RepairZones => _repairZones;
        /// <summary>
        /// The component is looked up once and cached. If the car has no CarSplineController, the
        /// cache stays null and every read repeats the lookup.
        /// </summary>
        public CarSplineController SplineController
        {
            get
            {
                if (_currentSplineController == null)
                    _currentSplineController = GetComponent<CarSplineController>();
                
                return _currentSplineController;
            }
        }
        public CarSplineController _currentSplineController;
        public CurvySpline PlayerSpline => _playerSpline;
        public Transform MoneySpawnTarget => _moneySpawnTarget;
        public float WashDuration => 1f;
        public float ExitStandDelay => _exitStantDelay;
        public float Length => 5;
        /// <summary>
        /// The Part transform of the first zone whose type is EmptyTank, or null when the car has
        /// no such zone.
        /// </summary>
        public Transform FuelTank
        {
            get
            {
                foreach (SRepairZone zone in _repairZones)
                {
                    if (zone.RepairType == CarData.ERepairType.EmptyTank)
                        return zone.Part.transform;
                }
                
                return null;
            }
        }
        public CarData Data => _data;
        public Collider Collider => _collider;
        public MeshRenderer BodyMeshRenderer => _bodyMeshRenderer;
        public MeshRenderer[] OtherMeshRenderers => _otherMeshRenderers;
        public string Id { get; private set; }
        /// <summary>
        /// A car is a VIP car when it carries a VIP spec.
        /// </summary>
        public bool HasVipSpec => VIPSpec != null;
        /// <summary>
        /// Searched on this object and then its children on every read, so each HasVipSpec check
        /// repeats that search.
        /// </summary>
        public VIPCarSpec VIPSpec => TryGetCarSpec<VIPCarSpec>();
        /// <summary>
        /// False while the car is in no zone.
        /// </summary>
        public bool InStation => CurrentCarZone != null && CurrentCarZone.IsStation;
        public Transform Transform => transform;
        public Transform CachedTransform => transform;
        /// <summary>
        /// The car drives itself.
        /// </summary>
        public Car CarController => this;
        public Transform FollowSplineTransform => _playerSpline.transform;
        public float CurrentSpeed => SplineController.Speed;
        /// <summary>
        /// Checks for the component on every read.
        /// </summary>
        public bool IsUsingNavMesh => GetComponent<UnityEngine.AI.NavMeshAgent>() != null;
        /// <summary>
        /// Unity's overloaded equality makes a destroyed object compare equal to null, so this
        /// turns true once the car is destroyed.
        /// </summary>
        public bool Destroyed => this == null;
        public int CarIndex => (int)ModelType;
        /// <summary>
        /// The road ahead of the car and the node marking the car on it.
        /// </summary>
        public (Road Road, CurvySplineSegment Node) FrontLane { get; set; }
        /// <summary>
        /// The repair zones not yet repaired.
        /// </summary>
        public List<SRepairZone> AvailablesParts => new List<SRepairZone>(Array.FindAll(_repairZones, zone => !zone.Repaired));
        #endregion

        #region EVENTS
        /// <summary>
        /// Awake adds DisplayRepairsOnFirstPark, which unsubscribes itself the first time it runs.
        /// </summary>
        public event Action<Lane> ParkedEvent;
        /// <summary>
        /// Awake adds a listener that sends the OnCarDepart signal each time this is raised.
        /// </summary>
        public event Action ExitEvent;
        public event Action<Car, bool> Exiting;
        /// <summary>
        /// MoveTo clears this before invoking it, so listeners must be added again for every move.
        /// </summary>
        public event Action<Car, CarZone> onCarMoveFinished;
        #endregion

        #region UNITY CALLBACKS
        /// <summary>
        /// A false argument is ignored; only a finished spec notifies listeners, and only if a
        /// listener was ever added.
        /// </summary>
        public void DataUpdatedByCarSpec(bool carSpecIsDone)
        {
            if(carSpecIsDone)
                _dataUpdatedEvent?.Invoke(this);
        }

        public void AddDataUpdatedListener(UnityAction<Car> callback)
        {
            // Makes the event on first use so DataUpdatedByCarSpec can invoke it afterward.
            _dataUpdatedEvent = _dataUpdatedEvent ?? new UnityEvent<Car>();
            
            _dataUpdatedEvent.AddListener(callback);
        }

        public void RemoveDataUpdatedListener(UnityAction<Car> callback)
        {
            // Does nothing if no listener was ever added.
            _dataUpdatedEvent?.RemoveListener(callback);
        }

        private void Awake()
        {
            for (int i = 0; i < _repairZones.Length; i++)
            {
                // The zone handlers find their zone by comparing the TriggerEvent that fired, so
                // each zone needs its own trigger.
                _repairZones[i].Trigger.OnTriggerEnterEvent += OnRepairZoneTriggerEnter;
                _repairZones[i].Trigger.OnTriggerExitEvent += OnRepairZoneTriggerExit;
                // Each zone's part knows its type and its zone.
                _repairZones[i].Part.SetRepairType(_repairZones[i].RepairType);
                _repairZones[i].Part.Initialize(false, i, this);
            }
            // Only the first park shows the repairs; later parks leave the zones as they are.
            ParkedEvent += DisplayRepairsOnFirstPark;
            ExitEvent += () => SignalSystem<CarSignals>.InvokeSignal(CarSignals.OnCarDepart);
            
            // Collected once, so specs added to the hierarchy later are not passed the car by
            // Init.
            _specs = GetComponentsInChildren<CarSpec>();
            // The default wait applies until SetExitStandDelay changes it.
            _actualDelay = _exitStantDelay;
        }

        /// <summary>
        /// Returns the first match on this object or its children, or the default value when there
        /// is none.
        /// </summary>
        public T TryGetCarSpec<T>()
        {
            return GetComponentInChildren<T>();
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Gives the car its id and hands it to its specs.
        /// </summary>
        public void Init(string id)
        {
            // Relies on _specs, which Awake has already filled.
            Id = id;
            foreach (CarSpec spec in _specs)
                spec.Init(this);
        }

        /// <summary>
        /// The car gets its own copy of the data asset, so its needs can change without touching
        /// the asset.
        /// </summary>
        public void ApplyCarData(CarData carDataRef)
        {
            // A fresh instance on every call, so writes like BrokenPart = false touch only this
            // car's data, never the asset passed in.
            CarData data = ScriptableObject.CreateInstance<CarData>();
            data.Init(carDataRef);
            SetData(data);
        }

        /// <summary>
        /// Drives straight from start to end at speed, then reports the zone it was in.
        /// </summary>
        public void MoveTo(Vector3 start, Vector3 end, float speed)
        {
            // Snaps to start first, so the tween always runs from the given point.
            transform.position = start;
            IsMoving = true;
            AudioManager.Play(_audioObjectDriving, gameObject);
            // Duration is distance divided by speed: 20 units at speed 10 takes 2 seconds, and
            // linear easing keeps the speed even. A speed of zero makes the duration infinite.
            transform.DOMove(end, Vector3.Distance(start, end) / speed).SetEase(Ease.Linear).OnComplete(() =>
            {
                // Cleared before the listeners run, so they already see the car as stopped.
                IsMoving = false;
                // Listeners are cleared before the call, so each move reports to those added for it.
                Action<Car, CarZone> moveFinished = onCarMoveFinished;
                onCarMoveFinished = null;
                moveFinished?.Invoke(this, CurrentCarZone);
            });
        }

        /// <summary>
        /// The car gets a node marking it on the road, destroyed when it leaves the zone.
        /// </summary>
        public void MoveWithSplineOnRoad(Road road, Action<CarSplineController> callback)
        {
            // A new node named after the road is created on each call and stored with the road in
            // FrontLane.
            FrontLane = (road, new GameObject(road.name).AddComponent<CurvySplineSegment>());
            // Keeping local values on a freshly created object puts the node at the car's origin,
            // and it follows the car from then on.
            FrontLane.Node.transform.SetParent(transform, false);
            // SplineController does the move and runs the callback.
            SplineController.StartMove(road, callback);
        }

        public Vector3 GetInitPosition() => transform.position;

        public void SetCurrentLane(Lane lane) => CurrentLane = lane;

        /// <summary>
        /// Arriving at the stand parks the car on its lane.
        /// </summary>
        public void TriggerArrivalTransition() => Parked(CurrentLane);

        /// <summary>
        /// Raises ExitEvent right away, with no wait, no starting sound and no callback, unlike
        /// ExitStand.
        /// </summary>
        public void TriggerDepartureTransition() => ExitEvent?.Invoke();

        /// <summary>
        /// Stops the moves under way, so the car stays where it was put.
        /// </summary>
        public void PlaceObject()
        {
            // DOKill stops the tweens without completing them, so MoveTo's OnComplete does not
            // run: IsMoving and any move listeners are left as they are.
            transform.DOKill();
        }

        public int GetBrokenPartIndex(CarData.ERepairType repairType)
        {
            // Gives the first zone of that type, or -1 when there is none.
            return Array.FindIndex(_repairZones, zone => zone.RepairType == repairType);
        }

        public void HaveSpecificPart(Transform partSource, CarData.ERepairType repairType, int carIndex)
        {
        }

        public void Parked(Lane lane)
        {
            // The lane is stored before the event, so ParkedEvent listeners can read CurrentLane.
            CurrentLane = lane;
            AudioManager.Play(_audioObjectStopping, gameObject);
            ParkedEvent?.Invoke(lane);
        }

        /// <summary>
        /// The wait runs as a coroutine on this car, so it ends if the car is disabled or
        /// destroyed.
        /// </summary>
        public void ExitStand(float additionalDelay, Action callback)
        {
            StartCoroutine(ExitStandRoutine(additionalDelay, callback));
        }

        private IEnumerator ExitStandRoutine(float additionalDelay, Action callback)
        {
            // A zero or negative delay skips the wait. With _actualDelay 1.5 and additionalDelay
            // 0.5, the car leaves after 2 seconds.
            if(_actualDelay > 0)
                yield return new WaitForSeconds(_actualDelay);
            
            if(additionalDelay > 0)
                yield return new WaitForSeconds(additionalDelay);
            
            // Order: starting sound, then ExitEvent with its OnCarDepart signal, then the caller's
            // callback.
            AudioManager.Play(_audioObjectStarting, gameObject);
            ExitEvent?.Invoke();
            callback?.Invoke();
        }

        public void SetExitStandDelay(float delay)
        {
            // Only affects exits started afterward.
            _actualDelay = delay;
        }

        public void DisplayRepairZones()
        {
            // The integer Random.Range excludes its upper bound, so the offset is 0 or 1 and the
            // start index falls in 0 to zone count minus one.
            int startOffset = Random.Range(0, 2);
            int startZoneIndex = Random.Range(0, _repairZones.Length);

            // Zones are picked by position in the array starting at a random point, not by
            // IsActive. If there are no zones, nothing was activated, so the loop never reaches
            // the modulo by zero.
            for (int i = 0; i < _nbRepairParts; i++)
            {
                // The start index is offset by 0 or 1, then by the pass, and wrapped by the zone
                // count. For example, start 4 plus offset 1 with 5 zones gives index 0 first.
                int newIndex = (startOffset + startZoneIndex + i) % _repairZones.Length;
                // The float Random.Range includes both bounds of MinAndMaxRotations.
                float rotation = Random.Range(_repairZones[newIndex].MinAndMaxRotations.x,
                    _repairZones[newIndex].MinAndMaxRotations.y);
                
                _repairZones[newIndex].Part.DisplayBroken(rotation);
                
                // A burned look is added on top of the broken one when the data also marks this
                // type as burned.
                if(_data.ContainsBurnedCarPart(_repairZones[newIndex].RepairType))
                    _repairZones[newIndex].Part.DisplayBurned();
            }
        }

        /// <summary>
        /// The first park shows the repairs the car's data asks for.
        /// </summary>
        private void DisplayRepairsOnFirstPark(Lane lane)
        {
            // Unsubscribes first, so a later park cannot run this a second time.
            ParkedEvent -= DisplayRepairsOnFirstPark;
            for (int i = 0; i < _repairZones.Length; i++)
            {
                // Each zone whose type the data needs is activated; _nbRepairParts grows by one
                // each time.
                if (_data.ContainsCarPart(_repairZones[i].RepairType))
                    ActivateRepairZone(ref _repairZones[i]);
            }
            DisplayRepairZones();
            // The map is told about the car only after its zones are shown.
            SignalSystem<MapSignals>.InvokeSignal(MapSignals.OnCarUpdated, this);
        }

        /// <summary>
        /// Takes the zone by ref so its flag writes land in the array element; a struct copy would
        /// drop them.
        /// </summary>
        private void ActivateRepairZone(ref SRepairZone zone)
        {
            zone.IsActive = true;
            
            // Broken takes precedence over burned; a type that is neither is shown healthy.
            if(_data.ContainsBrokenCarPart(zone.RepairType))
                zone.Part.DisplayBroken();
            else if(_data.ContainsBurnedCarPart(zone.RepairType))
                zone.Part.DisplayBurned();
            else
                zone.Part.DisplayHealthy();

            // The paint zone's brush stays hidden until a character leaves the zone, when the exit
            // handler shows it.
            if (zone.RepairType == CarData.ERepairType.BrokenPaint)
            {
                zone.Part.HideBrush();
            }
            
            zone.IsInteracting = _data.ContainsBrokenCarPart(zone.RepairType) ||
                                 _data.ContainsBurnedCarPart(zone.RepairType);
            
            // Every activated zone applies the same collider settings, so activating several zones
            // gives the same result as activating one.
            _collider.isTrigger = false;
            _collider.center = new Vector3(0, 2.5f, 0); 
            
            _nbRepairParts++;
        }

        public void DisplayBubbleRequest(CarData.EFuelType fuelType)
        {
            // A fuel type not matched below stays FuelRed.
            BubbleRequest bubbleRequest = BubbleRequest.FuelRed;
            
            switch (fuelType)
            {
                case CarData.EFuelType.Red:
                    bubbleRequest = BubbleRequest.FuelRed;
                    break;
                case CarData.EFuelType.Yellow:
                    bubbleRequest = BubbleRequest.FuelYellow;
                    break;
                case CarData.EFuelType.Green:
                    bubbleRequest = BubbleRequest.FuelGreen;
                    break;
            }
            
            DisplayBubble(bubbleRequest);
        }

        public void DisplayBubbleRequest(CarData.EPaintType paintColor)
        {

            // A paint type not matched below stays PaintBlue.
            BubbleRequest bubbleRequest = BubbleRequest.PaintBlue;
            
            switch (paintColor)
            {
                case CarData.EPaintType.Red:
                    bubbleRequest = BubbleRequest.PaintRed;
                    break;
                case CarData.EPaintType.Yellow:
                    bubbleRequest = BubbleRequest.PaintYellow;
                    break;
                case CarData.EPaintType.Green:
                    bubbleRequest = BubbleRequest.PaintGreen;
                    break;
                case CarData.EPaintType.Blue:
                    bubbleRequest = BubbleRequest.PaintBlue;
                    break;
            }

            DisplayBubble(bubbleRequest);
        }

        public void DisplayBubbleRequest(Station station)
        {
            // A station color not matched below stays FuelRed.
            BubbleRequest bubbleRequest = BubbleRequest.FuelRed;
            
            switch (station.Color)
            {
                case Station.ECarColor.Blue:
                    bubbleRequest = BubbleRequest.PaintBlue;
                    break;
                case Station.ECarColor.Red:
                    bubbleRequest = BubbleRequest.PaintRed;
                    break;
                case Station.ECarColor.Green:
                    bubbleRequest = BubbleRequest.PaintGreen;
                    break;
                case Station.ECarColor.Yellow:
                    bubbleRequest = BubbleRequest.PaintYellow;
                    break;
                case Station.ECarColor.Red_Fuel:
                    bubbleRequest = BubbleRequest.FuelRed;
                    break;
                case Station.ECarColor.Yellow_Fuel:
                    bubbleRequest = BubbleRequest.FuelYellow;
                    break;
                case Station.ECarColor.Green_Fuel:
                    bubbleRequest = BubbleRequest.FuelGreen;
                    break;
            }

            DisplayBubble(bubbleRequest);
        }

        public void HideBubble()
        {
            _bubble._mainBubble?.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each reaction instantiates its emoji at the bubble's pose as a new object. All cases
        /// except Waiting play their sound at once; Waiting schedules the waiting sound after
        /// _audioWaitingDelay.
        /// </summary>
        public void DisplayBubbleReaction(BubbleFeedback bubbleFeedback)
        {
            switch (bubbleFeedback)
            {
                case BubbleFeedback.Happy:
                    AudioManager.I.Play("FEEDBACK_POSITIVE_SOUND");
                    Instantiate(_bubble._emojiWin, _bubble._mainBubble.transform.position, _bubble._mainBubble.transform.rotation);
                    break;
                case BubbleFeedback.Ok:
                    AudioManager.I.Play("FEEDBACK_OK_SOUND");
                    Instantiate(_bubble._emojiOk, _bubble._mainBubble.transform.position, _bubble._mainBubble.transform.rotation);
                    break;
                case BubbleFeedback.Angry:
                    AudioManager.I.Play("FEEDBACK_NEGATIVE_SOUND");
                    Instantiate(_bubble._emojiLose, _bubble._mainBubble.transform.position, _bubble._mainBubble.transform.rotation);
                    break;
                case BubbleFeedback.Waiting:
                    Instantiate(_bubble._emojiWaiting, _bubble._mainBubble.transform.position, _bubble._mainBubble.transform.rotation);
                    CAR.Tools.Timer.StartTimer(_audioWaitingDelay, PlayWaitingSound);
                    break;
            }
        }

        private void PlayWaitingSound()
        {
            AudioManager.I.Play("WAITING_CLIENT_SOUND");
        }

        private void DisplayBubble(BubbleRequest bubbleRequest)
        {
            // The main bubble is shown before the matching effect plays; HideBubble is the only
            // thing here that hides it again.
            _bubble._mainBubble.gameObject.SetActive(true);
            
            switch (bubbleRequest)
            {
                case BubbleRequest.FuelRed:
                    _bubble._redFuel.Play();
                    break;
                case BubbleRequest.FuelYellow:
                    _bubble._yellowFuel.Play();
                    break;
                case BubbleRequest.FuelGreen:
                    _bubble._greenFuel.Play();
                    break;
                case BubbleRequest.PaintRed:
                    _bubble._redPaint.Play();
                    break;
                case BubbleRequest.PaintYellow:
                    _bubble._yellowPaint.Play();
                    break;
                case BubbleRequest.PaintGreen:
                    _bubble._greenPaint.Play();
                    break;
                default:
                    _bubble._bluePaint.Play();
                    break;
            }
            
        }

        public void SetStartWash(float time)
        {
            _startWashTime = time;
        }
        
        public Vector3 GetNearestPosition(Vector3 position)
        {
            // The point on the player spline nearest the given position, in world space.
            return _playerSpline.GetNearestPoint(position, Space.World);
        }
        #endregion

        #region FUNCTIONS
        public void SetData(CarData carDataRef)
        {
            // The car keeps this reference, so SetData alone does not copy the data the way
            // ApplyCarData does.
            _data = carDataRef;

            // The model number wraps around the body's material count: model 3 with 2 materials
            // gives index 1. The chosen material is then set as the body's material.
            int materialIndex = (int)_data.Model % _bodyMeshRenderer.materials.Length;
            
            _bodyMeshRenderer.material = _bodyMeshRenderer.materials[materialIndex];
            
        }

        private void OnRepairZoneTriggerEnter(Collider collider, TriggerEvent triggerEvent)
        {
            // Only colliders tagged Character count; the first zone whose trigger matches is
            // handled and the search stops.
            if (collider.CompareTag("Character"))
            {
                for (int i = 0; i < _repairZones.Length; i++)
                {
                    if (_repairZones[i].Trigger == triggerEvent)
                    {
                        // The character comes from the trigger's own record, not from the collider
                        // that entered.
                        _currentCharacter = triggerEvent.CharacterController;
                        _repairZones[i].Character = _currentCharacter;
                        
                        switch (_repairZones[i].RepairType)
                        {
                            case CarData.ERepairType.EmptyTank:
                            {
                                // Each case acts only while the data flag for its type is still
                                // set, so a zone already repaired plays no animation.
                                if (_data.EmptyTank)
                                {
                                    Animator animator = _currentCharacter.SkinAnimator;
                                    animator.transform.LookAt(_repairZones[i].Part.transform.position);
                                    animator.SetTrigger(Animator.StringToHash("PumpFuel"));

                                    // The tank's feedback runs until the exit handler calls
                                    // FinishFeedbackUsage.
                                    _repairZones[i].Part.StartFeedbackUsage();

                                }
                                break;
                            }
                            case CarData.ERepairType.BrokenPaint:
                                if (_data.BrokenPaint)
                                {

                                    Animator animator = _currentCharacter.SkinAnimator;
                                    animator.transform.LookAt(_repairZones[i].Part.transform.position);

                                    // The paint animation is chosen by the car's model number.
                                    animator.SetInteger(Animator.StringToHash("PaintType"), (int)_data.Model);
                                    animator.SetTrigger(Animator.StringToHash("Painting"));

                                    _repairZones[i].Part.HideBrush();
                                }

                                break; 
                            case CarData.ERepairType.BrokenPart:
                                if (_data.BrokenPart)
                                {
                                    Animator animator = _currentCharacter.SkinAnimator;
                                    animator.transform.LookAt(_repairZones[i].Part.transform.position);
                                    animator.SetTrigger(Animator.StringToHash("PartBroken"));
                                    // The broken part comes off, then goes into the hand for the
                                    // bin; a matching part in hand takes its place.
                                    CarPart part = _currentCharacter.RepairState.HeldPart;
                                    // An inactive part means it has already been taken off the
                                    // car.
                                    bool partOnCar = _repairZones[i].Part.gameObject.activeSelf;
                                    if (partOnCar)
                                    {
                                        _repairZones[i].Part.HideRepairPart();
                                        OnPartRemoved?.Invoke(CarData.ERepairType.BrokenPart);
                                        AudioManager.Play(_audioObjectDetachPart, gameObject);
                                    }
                                    // A held part is swapped in only if it is a different part of
                                    // the same type. Its return callback is set before
                                    // DoStopFixing, so the callback is in place when the part
                                    // comes back to the car.
                                    if (part != null && part != _repairZones[i].Part && part.RepairType == _repairZones[i].RepairType)
                                    {
                                        part.OnBrokenReturnToCar = OnBrokenPartReturn;
                                        part.DoStopFixing();
                                        AudioManager.Play(_audioObjectFixPart, gameObject);
                                    }
                                    // The held part was read into a local variable first, so
                                    // handing over the removed part here does not change which
                                    // part was swapped in.
                                    if (partOnCar)
                                        _currentCharacter.RepairState.SetCarPart(_repairZones[i].Part);
                                }

                                break;
                            case CarData.ERepairType.BurnedPart:
                                if (_data.BurnedPart)
                                {
                                    Animator animator = _currentCharacter.SkinAnimator;
                                    animator.transform.LookAt(_repairZones[i].Part.transform.position);
                                    animator.SetTrigger(Animator.StringToHash("IntriguerOut"));
                                    
                                    // The burned part reacts while the character stands in the
                                    // zone; the exit handler passes false.
                                    _repairZones[i].Part.InteractWithRefuelPart(true);
                                    // The burned part comes off into the hand: in the bin, the zone
                                    // is repaired.
                                    _repairZones[i].Part.OnThrownInBin = OnCarPartRepaired;
                                    _currentCharacter.RepairState.SetCarPart(_repairZones[i].Part);
                                }

                                break;
                        }
                        // The character is marked busy only while the data still needs this zone's
                        // repair type.
                        if(_data.ContainsCarPart(_repairZones[i].RepairType))
                            _currentCharacter.IsInteracting = true;
                        break;
                    }
                }
            }
        }

        private void OnBrokenPartReturn(int partIndex, CarPart part)
        {
            // The zone stops counting as in use once its new part is back on the car.
            _repairZones[partIndex].IsInteracting = false;
            
            if (_data.BrokenPart)
                _data.BrokenPart = false;
            
            // The returned part is shown on the zone before the shared repair step runs.
            _repairZones[partIndex].Part.BrokenPartReturn(part);
            OnCarPartRepaired(partIndex);
        }

        private void OnCarPartRepaired(int partIndex)
        {
            // Only a burned repair clears its data flag here; a broken part's flag is cleared in
            // OnBrokenPartReturn.
            if (_repairZones[partIndex].RepairType == CarData.ERepairType.BurnedPart)
            {
                _data.BurnedPart = false;
            }
            _repairZones[partIndex].Repaired = true;
            OnPartFixed?.Invoke(_repairZones[partIndex].RepairType);

            // Assumed repaired, then the scan below undoes that at the first zone whose type the
            // data still marks broken or burned. With zones BrokenPart and BurnedPart, after
            // fixing the burned one while BrokenPart is still set, IsRepaired ends false.
            IsRepaired = true;
            
            for (int indexo = 0; indexo < _repairZones.Length; indexo++)
            {
                if (_data.ContainsBrokenCarPart(_repairZones[indexo].RepairType) ||
                    _data.ContainsBurnedCarPart(_repairZones[indexo].RepairType))
                {
                    _repairZones[indexo].IsInteracting = false;
                    IsRepaired = false;
                    break;
                }

            }

            // The manager is looked up on this object or its children on every repair. Ready for the
            // next car, the car plays its ready effect and leaves its lane.
            if(transform.GetComponentInChildren<CarManager>().ReadyForNextCar)
            {
                _readyFX.Play();
                CurrentLane.OnCarFinished();
            }
        }

        public void DisableCollider()
        {
            _collider.enabled = false;
        }

        private void OnRepairZoneTriggerExit(Collider collider, TriggerEvent triggerEvent)
        {
            // Same zone lookup as the enter handler. Unlike enter, the stop steps run whatever the
            // data flags say.
            if (collider.CompareTag("Character"))
            {
                for (int i = 0; i < _repairZones.Length; i++)
                {
                    if (_repairZones[i].Trigger == triggerEvent)
                    {
                        // The character leaving, not the trigger's last entry (any collider
                        // entering since, a passing car's, has replaced it).
                        _currentCharacter = collider.GetComponentInParent<CharacterController>();
                        switch (_repairZones[i].RepairType)
                        {
                            case CarData.ERepairType.EmptyTank:
                            {
                                // Every repair type ends the character's animation; the cases
                                // differ only in what they undo on the part.
                                Animator animator = _currentCharacter.SkinAnimator;
                                animator.SetTrigger(Animator.StringToHash("StopInteraction"));
                                
                                _repairZones[i].Part.FinishFeedbackUsage();
                                

                                break;
                            }
                            case CarData.ERepairType.BrokenPaint:
                            {
                                Animator animator = _currentCharacter.SkinAnimator;
                                animator.SetTrigger(Animator.StringToHash("StopInteraction"));
                                
                                _repairZones[i].Part.ShowBrush();

                                break; 
                            }
                            case CarData.ERepairType.BrokenPart:
                            {
                                Animator animator = _currentCharacter.SkinAnimator;
                                animator.SetTrigger(Animator.StringToHash("StopInteraction"));
                                break;
                            }
                            case CarData.ERepairType.BurnedPart:
                            {
                                Animator animator = _currentCharacter.SkinAnimator;
                                animator.SetTrigger(Animator.StringToHash("StopInteraction"));
                                _repairZones[i].Part.InteractWithRefuelPart(false);
                                
                                break;
                            }
                        }
                        // The character and the zone are released whatever the repair type.
                        _currentCharacter.IsInteracting = false;
                        _repairZones[i].Character = null;
                        break;
                    }
                }
            }
        }

        public void ClearMaskController(Texture texture, Color color)
        {
            // Resets the paintable body texture to the given texture and color.
            _paintableTexture.Clear(texture, color);
        }
        #endregion

    }
}
