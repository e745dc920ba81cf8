/*
 * Spawns cars one after another at a start zone and moves each along a chain of car zones until no
 * zone follows, then destroys it. Start launches a coroutine that instantiates, places and moves a
 * car, waits until it is far enough from every other live car, and then starts the next spawn, so
 * spawning never stops. When a car arrives, its move-finished callback calls OnCarExit, which
 * picks the next zone and then hands the car to a station, moves it on, or deletes it. A VIP
 * request is served by the next spawn while no VIP car is alive.
 */
using System.Collections;
using System.Collections.Generic;
using CAR.Tools;
using DG.Tweening;
using Ketchapp.Mayo.Dependencies;
using Lofelt.NiceVibrations;
using UnityEngine;

namespace CAR
{
    public class StationsManager : MonoBehaviour
    {
        [SerializeField]
        private bool _useDebug;

        [SerializeField]
        private Car[] _carRefsDebug;

        [Space]
        [SerializeField]
        private Car[] _carRefs;

        [SerializeField]
        private Car[] _vipCarRefs;

        [SerializeField]
        private CarData[] _carDataRefs;

        [Space]
        [SerializeField]
        private CarZone _startCarZone;

        [SerializeField]
        private Station[] _stations;

        [SerializeField]
        private CarZone _endCarZone;

        [Space]
        [SerializeField]
        private float _spawnCarDelay;

        [SerializeField]
        private float _distanceBetweenCars;

        /// <summary>
        /// Every live spawned car, used for the spacing check before the next spawn. Cars leave
        /// this list only through DeleteCar.
        /// </summary>
        private List<Car> _currentCars       = new List<Car>();
        /// <summary>
        /// Refs not yet drawn in the current cycle of random picks. The list is refilled from
        /// _carRefs when empty.
        /// </summary>
        private List<Car> _carRefsAvailabled = new List<Car>();

        /// <summary>
        /// Increases by one per spawn, so the first car is initialized with "1", the next with "2",
        /// and so on.
        /// </summary>
        private int _carCounter;

        private Car _currentVIPCar;

        private bool _vipCarIsResquested;

        private const string FIRST_TIME = "StationsManagerFirstTime";

        /// <summary>
        /// Stored through PlayerManager and read as true until first set, so the debug override
        /// fires once across sessions.
        /// </summary>
        private bool IsFirstTime
        {
            set => Dependencies.Get<PlayerManager>().SetBool(FIRST_TIME, value);

            get => Dependencies.Get<PlayerManager>().GetBool(FIRST_TIME, true);
        }

        /// <summary>
        /// The car that went last to the front road, whose speed the next ones follow.
        /// </summary>
        public Car CurrentFrontCar { get; private set; }

        public Station[] GetStations()
            => _stations;

        public void CarGoesToFrontRoad()
        {
        }

        public void OnNewCarIsReady(Car car)
        {
            CurrentFrontCar = car;
        }

        public void RequestVIPCar()
        {
            _vipCarIsResquested = true;
        }

        private Car InstantiateCar(Car carRef)
        {
            var car = Instantiate(carRef, transform);
            _carCounter += 1;
            car.Init(_carCounter.ToString());
            _currentCars.Add(car);

            return car;
        }

        private CarData SelectRandomCarData(Car carRef)
            => _carDataRefs[Random.Range(0, _carDataRefs.Length)];

        /// <summary>
        /// Draws without replacement: with three refs, three picks return each one once in random
        /// order, and the fourth pick refills the list. _carRefs must not be empty, or indexing the
        /// empty list fails.
        /// </summary>
        private Car PickRandomCarRef()
        {
            if (_carRefsAvailabled.Count <= 0)
            {
                _carRefsAvailabled.AddRange(_carRefs);
            }

            int index   = Random.Range(0, _carRefsAvailabled.Count);
            Car carRef  = _carRefsAvailabled[index];
            _carRefsAvailabled.RemoveAt(index);

            return carRef;
        }

        private void Start()
        {
            TryToSpawnCar();
        }

        private void TryToSpawnCar()
        {
            Car carRef = null;

            // A VIP ref is used only when one is requested, VIP refs exist and no VIP car is
            // alive. Otherwise the ref comes from the bag.
            carRef = _vipCarIsResquested &&  _vipCarRefs.Length > 0 && _currentVIPCar == null
                     ? _vipCarRefs[Random.Range(0, _vipCarRefs.Length)]
                     : PickRandomCarRef();

            // In debug mode, the first spawn ever replaces that choice with a debug ref, or with a
            // random _carRefs entry if there are no debug refs. This does not touch the bag.
            if (_useDebug == true && IsFirstTime == true)
            {
                carRef        = _carRefsDebug.Length > 0 ? _carRefsDebug[Random.Range(0, _carRefsDebug.Length)] : _carRefs[Random.Range(0, _carRefs.Length)];
                IsFirstTime = false;
            }

            StartCoroutine(TryToSpawnCarRoutine(carRef));
        }

        private IEnumerator TryToSpawnCarRoutine(Car carRef)
        {
            var newCar = InstantiateCar(carRef);

            // The VIP state follows the spawned car's spec, not the array its ref came from.
            // Spawning a VIP car clears the request.
            if (newCar.HasVipSpec == true)
            {
                _currentVIPCar      = newCar;
                _vipCarIsResquested = false;
            }

            newCar.CurrentCarZone = _startCarZone;
            // Subscribing before the move lets OnCarExit run when the car reaches the start zone's
            // end offset.
            newCar.onCarMoveFinished += OnCarExit;
            newCar.transform.position = _startCarZone.GetPosition();
            newCar.transform.rotation = _startCarZone.useRotationStart == true ? _startCarZone.GetRotation() : Quaternion.identity;
            newCar.ApplyCarData(SelectRandomCarData(newCar));

            newCar.MoveTo(_startCarZone.GetPosition(), _startCarZone.GetEndOffsetPosition(), _startCarZone.speed);

            // Waits at least one delay. With a 0.5 s delay and a car still too close at 0.5 s and
            // 1.0 s but clear at 1.5 s, the next spawn starts after 1.5 s.
            do
            {
                yield return new WaitForSeconds(_spawnCarDelay);
            }
            while (_currentCars.Exists(car => car != newCar && Vector3.Distance(newCar.transform.position, car.transform.position) < _distanceBetweenCars));

            // Each spawn starts a new coroutine, so cars keep coming while the component is
            // active.
            TryToSpawnCar();
        }

        private void OnCarExit(Car car, CarZone carZoneExited)
        {
            // A null zone means the car has passed the last zone and is removed.
            var carZoneFound = FindNextCarZone(carZoneExited);

            if (carZoneFound == null)
            {
                DeleteCar(car);
                return;
            }

            car.CurrentCarZone = carZoneFound;
            // A station takes the car to a stand and sends it on through this same callback.
            if (carZoneFound.IsStation)
            {
                carZoneFound.AssignCar(car, OnCarExit);
                return;
            }

            // An ordinary zone moves the car from its position to its end offset, and the car
            // reports back here on arrival.
            car.MoveTo(carZoneFound.GetPosition(), carZoneFound.GetEndOffsetPosition(), carZoneFound.speed);
            car.onCarMoveFinished += OnCarExit;
        }

        private void DeleteCar(Car car)
        {
            // Clearing the VIP reference lets a later VIP request be served.
            if (car == _currentVIPCar)
            {
                _currentVIPCar = null;
            }

            _currentCars.Remove(car);
            Destroy(car.gameObject);
        }

        private CarZone FindNextCarZone(CarZone carZoneExited)
        {
            // The checker applies only when an end zone exists and has its exit checker enabled.
            var carZoneChecker = _endCarZone != null && _endCarZone.useCarZoneExitChecker == true ? _endCarZone.carZoneExitChecker : null;

            // Leaving the checker zone sends the car to the end zone. Leaving any other zone leads
            // to that zone's nextCarZone.
            if (carZoneExited == carZoneChecker)
            {
                return _endCarZone;
            }

            if (carZoneChecker == null)
            {
                return carZoneExited.nextCarZone;
            }

            return carZoneExited.nextCarZone;
        }
    }
}
