/*
 * Handles one zone in a linked chain of car zones: each zone has a road whose spline cars drive
 * along, and it keeps an exit callback for each car. AddCar registers the car's callback, places
 * the car at the road's start node and sends it down the road. When the spline ends,
 * OnExitingParking passes the controller to InvokeExitCallback, which runs the stored callback
 * with this zone, destroys the car's front lane node and drops the car from the registry a frame
 * later. Lane queries are virtual and empty in this base: no lanes, zero available, never full.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DalbeNix.UnlockZone;
using UnityEngine;

namespace CAR
{
    public partial class CarZone : MonoBehaviour
    {
        /// <summary>
        /// Null on either link marks this zone as an end of the chain; IsFirstCarZone and
        /// IsLastCarZone report true exactly when the link is null.
        /// </summary>
        [SerializeField] private CarZone _previousCarZone;
        [SerializeField] private CarZone _nextCarZone;

        [Space]
        
        [SerializeField] private bool _isUnlocked;

        [Space]
        
        [SerializeField] protected Road _insideRoad;
        [SerializeField] protected SplineMeshInstantiator _splineMeshInstantiator;
        [SerializeField] protected UnlockZone[] _transitionWith;

        [Space]

        [SerializeField] private bool _useRotationStart;
        /// <summary>
        /// A local-space point that GetEndOffsetPosition converts to world space with the zone's
        /// transform; for example, a zone at (10,0,0) with no rotation, unit scale and offset
        /// (0,0,2) gives (10,0,2).
        /// </summary>
        [SerializeField] private Vector3 _endOffset;
        [SerializeField] private float _speed;
        [SerializeField] private CarZone _carZoneExitChecker;
        
        /// <summary>
        /// Keyed by car, and Dictionary.Add throws on a car that is already registered, so a car
        /// must leave and its deferred removal must run before it can be added again.
        /// </summary>
        protected Dictionary<Car, Action<Car, CarZone>> _cars = new Dictionary<Car, Action<Car, CarZone>>();

        protected List<CarSplineController> _carsList;

        protected List<Car> _waitingCars = new List<Car>();
        protected Lane _laneWhereCarCanExit;
        
        public virtual bool IsStation => false;

        public bool IsUnlocked => _isUnlocked;

        public bool IsFirstCarZone => _previousCarZone == null;
        public bool IsLastCarZone => _nextCarZone == null;
        
        public CarZone PreviousCarZone => _previousCarZone;
        public CarZone NextCarZone => _nextCarZone;

        public Road InsideRoad => _insideRoad;
        public SplineMeshInstantiator SplineMeshInstantiator => _splineMeshInstantiator;

        public bool useRotationStart => _useRotationStart;
        public float speed => _speed;
        public bool useCarZoneExitChecker => _carZoneExitChecker != null;
        public CarZone carZoneExitChecker => _carZoneExitChecker;
        public CarZone nextCarZone => NextCarZone;

        public Vector3 GetPosition() => transform.position;
        public Quaternion GetRotation() => transform.rotation;
        public Vector3 GetEndOffsetPosition() => transform.TransformPoint(_endOffset);

        public bool IsLaneAvailable => NbAvailableLanes > 0;
        /// <summary>
        /// This getter-only auto-property has no setter, so the base value stays 0 and
        /// IsLaneAvailable is false unless a subclass overrides it.
        /// </summary>
        public virtual int NbAvailableLanes { get; }
        
        public Vector3 StartPosition => _insideRoad.StartNode.Position;
        public Quaternion StartRotation => _insideRoad.StartNode.LocalRotation;

        public virtual bool IsFull(Car car, float _distanceBetweenCars) => false;
        public virtual Lane GetNearestLane(Car car) => null;

        public virtual Lane[] GetLanes(bool onlyActiveLane) => null;
        
        /// <summary>
        /// Registers the car with the callback that InvokeExitCallback runs when it leaves.
        /// </summary>
        public virtual void AssignCar(Car newCar, Action<Car, CarZone> exitCallback) => _cars.Add(newCar, exitCallback);

        protected void AddCar(Car newCar, Action<Car, CarZone> exitCallback)
        {
            // Registering first matters because the end of the spline calls InvokeExitCallback,
            // which looks the car up in _cars.
            _cars.Add(newCar, exitCallback);
            
            newCar.Transform.position = StartPosition;
            newCar.Transform.rotation = StartRotation;
            
            newCar.MoveWithSplineOnRoad(_insideRoad, OnExitingParking);
        }

        /// <summary>
        /// Searches all lanes, active or not, and returns -1 when the lane is not among them.
        /// </summary>
        public int GetIndexOf(Lane lane) => Array.IndexOf(GetLanes(false), lane);

        public bool TryToGetLane(Lane lane, out Lane laneFound)
        {
            // laneFound is null when no zone lane matches, which makes the method return false.
            laneFound = Array.Find(GetLanes(false), zoneLane => zoneLane == lane);
            return laneFound != null;
        }

        protected IEnumerable<CarSplineController> GetSplineControllers(Lane[] lanes)
        {
            // A lazy iterator that yields each waiting car's controller lane by lane, in array
            // order, only as the caller enumerates.
            foreach (Lane lane in lanes)
                foreach (Car car in lane.WaitingCars)
                    yield return car.SplineController;
        }

        /// <summary>
        /// A waiting car goes to the nearest free stand, if any.
        /// </summary>
        protected void DisplayWaitingCar(Car car) => GetNearestLane(car)?.TryToAddCar(car);

        protected void ClearDisplayWaitingCar(Car car)
        {
            _waitingCars.Remove(car);
        }

        protected void OnExitingParking(CarSplineController carSplineController) => InvokeExitCallback(carSplineController);

        protected void MoveWithSpline(Car car, Road road, Action<CarSplineController> callback) =>
            car.MoveWithSplineOnRoad(road, callback);

        protected void InvokeExitCallback(CarSplineController carSplineController)
        {
            // Throws KeyNotFoundException if the car was never registered through AssignCar or
            // AddCar.
            Action<Car, CarZone> exitCallback = _cars[carSplineController.Car];

            exitCallback(carSplineController.Car, this);
            
            // Unity defers Destroy to the end of the frame, so the node still exists for the rest
            // of this call.
            Destroy(carSplineController.Car.FrontLane.Node.gameObject);
            StartCoroutine(RemoveCarRoutine(carSplineController.Car));
        }
        
        private IEnumerator RemoveCarRoutine(Car car)
        {
            // Waits one frame, so the car stays in _cars for the rest of the frame in which its
            // callback ran.
            yield return null;
            
            _cars.Remove(car);
        }
    }
}
