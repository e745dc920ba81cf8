using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CAR
{
    public partial class CarZone : MonoBehaviour
    {
        /// <summary>
        /// Null on either link marks this zone as an end of the chain; IsPreviousCarZone and
        /// IsNextCarZone report true exactly when the link is null.
        /// </summary>
        [SerializeField] private CarZone _previousCarZone;
        [SerializeField] private CarZone _nextCarZone;

        [Space]
        
        [SerializeField] private bool _isUnlocked;

        [Space]
        
        [SerializeField] protected Road _insideRoad;
        
        /// <summary>
        /// Maps each car in the zone to the callback run when it leaves; a car can be added only
        /// once, since Add throws on a duplicate key.
        /// </summary>
        protected Dictionary<Car, Action<Car, CarZone>> _cars;

        protected List<CarSplineController> _carsList;
        
        public virtual bool IsStation => false;

        public bool IsUnlocked => _isUnlocked;

        public bool IsPreviousCarZone => _previousCarZone == null;
        public bool IsNextCarZone => _nextCarZone == null;
        
        public CarZone PreviousCarZone => _previousCarZone;
        public CarZone NextCarZone => _nextCarZone;

        public Road InsideRoad => _insideRoad;

        public bool IsLaneAvailable => NbAvailableLanes > 0;
        /// <summary>
        /// Base zones report zero lanes, so IsLaneAvailable stays false unless a subclass overrides
        /// this.
        /// </summary>
        public virtual int NbAvailableLanes { get; }
        
        public Vector3 StartPosition => _insideRoad.StartNode.Position;
        public Quaternion StartRotation => _insideRoad.StartNode.LocalRotation;

        public virtual bool IsFull(Car car, float _distanceBetweenCars) => false;
        public virtual Lane GetNearestLane(Car car) => null;

        public virtual Lane[] GetLanes(bool onlyActiveLane) => null;
        
        public virtual void AssignCar(Car newCar, Action<Car, CarZone> exitCallback) { }

        protected void AddCar(Car newCar, Action<Car, CarZone> exitCallback)
        {
            // Registers the car before it moves so the exit handling can find its callback.
            _cars.Add(newCar, exitCallback);
            
            newCar.Transform.position = StartPosition;
            newCar.Transform.rotation = StartRotation;
            
            newCar.MoveWithSplineOnRoad(_insideRoad, OnExitingParking);
        }

        protected void MoveWithSpline(Car car, Road road, Action<CarSplineController> callback) =>
            car.MoveWithSplineOnRoad(road, callback);

        protected void InvokeExitCallback(CarSplineController carSplineController)
        {
            // Throws if the car was never added or was already removed.
            Action<Car, CarZone> exitCallback = _cars[carSplineController.Car];

            exitCallback(carSplineController.Car, this);
            
            // The front lane node is destroyed after the callback, so the callback can still read
            // it.
            Destroy(carSplineController.Car.FrontLane.Node.gameObject);
            StartCoroutine(RemoveCarRoutine(carSplineController.Car));
        }
        
        private IEnumerator RemoveCarRoutine(Car car)
        {
            // Removal waits one frame, so the car stays in the dictionary for the rest of this
            // frame.
            yield return null;
            
            _cars.Remove(car);
        }
    }
}
