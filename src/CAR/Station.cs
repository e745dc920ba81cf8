/*
 * Routes cars through a three-lane station: a car is parked at a stand, held there until the
 * subclass's CheckCar accepts its data, then driven out along an exit spline to a front road.
 * AssignCar places an arriving car on the nearest free active lane or in the first lane queue with
 * room, and otherwise sends it through the station on the inside road. Each lane's assigned and
 * finished listeners, registered in Awake, lead to AssignToStand and AssignToFrontRoad, and the
 * parked car's data updates drive the step between them. Unlocking a zone or lane, or restoring
 * one from save in Start, always activates the main lane first, then recomputes this station
 * zone's lock state and those of the zones that follow it. The inherited _waitingCars,
 * _laneWhereCarCanExit and _carsList fields carry the shared queue, exit-lane and
 * spline-controller state.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DalbeNix.UnlockZone;
using UnityEngine;

namespace CAR {
    public abstract class Station : CarZone, ICarSplineControllersInstantiated {
        #region VARIABLES
        public enum ECarColor {
            Blue,
            Red,
            Green,
            Yellow,
            Red_Fuel,
            Yellow_Fuel,
            Green_Fuel
        }

        /// <summary>
        /// Unlocking this zone activates the main lane through OnUnlockMainZone. Its lock state is
        /// recomputed in Start from the lane states and then pushed to the zones that follow it.
        /// </summary>
        [SerializeField] protected UnlockZone _stationZone;
        [SerializeField] private ECarColor _color;

        [Space]
        [SerializeField] private Lane _topLane;
        [SerializeField] protected MainLane _mainLane;
        [SerializeField] private Lane _bottomLane;

        [Space]
        [SerializeField] private GameObject _teasingPanel;

        [Space]
        [SerializeField] protected float _exitDelay;

        [Space]
        [SerializeField] private Ease _enterStationEase;
        [SerializeField] private Ease _exitStationEase;
        #endregion

        #region EVENTS
        public event Action<Station> LevelUpEvent;
        public event Action WaitingCarListUpdatedEvent;
        #endregion

        #region ABSTRACT METHODS
        /// <summary>
        /// A station never reports itself full. AssignCar decides per lane instead, and sends a car
        /// that no lane takes through the station.
        /// </summary>
        public override bool IsFull(Car car, float _distanceBetweenCars) => false;
        /// <summary>
        /// Runs on every data update of a parked car; returning true releases that car's stand.
        /// </summary>
        public abstract bool CheckCar(Car car);

        protected abstract void DisplayReaction(Car car);
        #endregion

        #region PROPERTIES
        public override bool IsStation => true;
        public Lane TopLane => _topLane;
        public Lane MainLane => _mainLane;
        public Lane BottomLane => _bottomLane;
        public ECarColor Color => _color;
        public override int NbAvailableLanes => this.GetLanes(onlyActiveLanes: true).Length;
        #endregion

        #region PUBLIC METHODS
        public void SetAllLanesRoads(Lane.ERoadUsed roadUsed) {
            this.TopLane.SetRoadUsed(roadUsed);
            this.MainLane.SetRoadUsed(roadUsed);
            this.BottomLane.SetRoadUsed(roadUsed);
        }

        /// <summary>
        /// Scans only active lanes that are not busy and keeps the one whose parking position is
        /// closest to the car's initial position. It returns null when every active lane is busy.
        /// Ties keep the earlier lane in GetLanes order. Example: bottom at distance 3 and main at
        /// distance 2, with top busy, gives main.
        /// </summary>
        public override Lane GetNearestLane(Car car) {
            List<Lane> lanes = this.GetLanes(onlyActiveLanes: true).ToList();
            Lane nearestLane = null;
            float minDistance = 99999990.0f;

            foreach(Lane lane in lanes) {
                if(!lane.IsBusy) {
                    float distance = Vector3.Distance(car.GetInitPosition(), lane.GetParkingPos());
                    if(minDistance > distance) {
                        minDistance = distance;
                        nearestLane = lane;
                    }
                }
            }

            return nearestLane;
        }

        /// <summary>
        /// Subscribed in OnCarParked. The listener removes itself as soon as CheckCar passes, so
        /// the reaction and the lane's OnCarFinished run only once per parked car.
        /// </summary>
        protected virtual void OnCurrentCarDataUpdated(Car car) {
            if(this.CheckCar(car)) {
                DisplayReaction(car);
                car.RemoveDataUpdatedListener(this.OnCurrentCarDataUpdated);
                car.CurrentLane.OnCarFinished();
            }
        }

        /// <summary>
        /// Registered in Awake as each lane's car-finished listener; it sends the car from its
        /// stand toward the front road.
        /// </summary>
        private void OnCarFinishedStand(Car car) {
            this.AssignToFrontRoad(car);
        }

        /// <summary>
        /// One-shot handler that AssignToStand subscribes for VIP cars. It detaches itself first,
        /// switches all three lanes to Exit, then passes the float returned by the exit move to the
        /// lane.
        /// </summary>
        private void MoveAfterVipCarIsGone(VIPCarSpec vip, Car car) {
            vip.VipCarGoneAway -= this.MoveAfterVipCarIsGone;
            this.BottomLane.SetRoadUsed(Lane.ERoadUsed.Exit);
            this.MainLane.SetRoadUsed(Lane.ERoadUsed.Exit);
            this.TopLane.SetRoadUsed(Lane.ERoadUsed.Exit);
            // The VIP's stand is free once the car has driven the exit path.
            car.CurrentLane.OnCarIsExiting(this.MoveToExit(car, OnMoveToExitCompleted));
        }

        /// <summary>
        /// Only cars still in the station are retried. The attempt runs as a coroutine so that
        /// _exitDelay can elapse first.
        /// </summary>
        public void OnNextStandIsReady(Car car) {
            if(car.InStation) {
                this.StartCoroutine(this.TryToExitCar(car));
            }
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// A car on one of this station's lanes advances with TryToGetNextLane. A car on another
        /// lane is first mapped to a station lane by TryToGetLane. If no lane is found, the car
        /// stays where it is and nothing else happens.
        /// </summary>
        private IEnumerator TryToExitCar(Car car) {
            yield return new WaitForSeconds(_exitDelay);

            Lane nextLane = null;
            bool laneFound;
            //GET NEXT LANE IF CAR IS ON A STATION LANE (stand, entry), ELSE GET CURRENT LANE (road)
            if(car.CurrentLane.Zone == this) {
                //STATION CARS -> GET NEXT LANE
                laneFound = this.TryToGetNextLane(car.CurrentLane, out nextLane);
            }
            else {
                //ROAD CARS -> GET CURRENT LANE
                this.TryToGetLaneFromCurrentCarLane(car, out nextLane);
                // The helper returns void, so success is read from whether it set a lane.
                laneFound = nextLane != null;
            }

            if(laneFound) {
                car.SetCurrentLane(nextLane);
                this.MoveToExit(car, callback: OnMoveToExitCompleted);
            }
        }

        /// <summary>
        /// Plays the arrival transition before OnCarParked subscribes the car to data updates.
        /// </summary>
        private void OnMoveToStandCompleted(Car car) {
            car.TriggerArrivalTransition();
            this.OnCarParked(car);
        }

        /// <summary>
        /// After the exit spline the car plays its departure transition, drives its lane's front
        /// road, and leaves through OnExitingParking.
        /// </summary>
        private void OnMoveToExitCompleted(Car car) {
            car.TriggerDepartureTransition();
            this.MoveWithSpline(car, car.CurrentLane.FrontRoad, this.OnExitingParking);
        }

        /// <summary>
        /// Lanes come in the order top, bottom, main. Without the filter, all three are returned.
        /// With it, inactive lanes are dropped: for example, top active, bottom inactive and main
        /// active gives [top, main]. This order decides ties in GetNearestLane and which queue
        /// AssignCar tries first.
        /// </summary>
        public override Lane[] GetLanes(bool onlyActiveLanes) {
            List<Lane> lanes = new() {
                _topLane,
                _bottomLane
            };

            if(!onlyActiveLanes || this.MainLane.IsActive) {
                lanes.Add(_mainLane);
            }

            return lanes.Where(lane => !onlyActiveLanes || lane.IsActive).ToArray();
        }

        //ASSIGN CAR TO STAND IF POSSIBLE --> Car - 1
        public override void AssignCar(Car newCar, Action<Car, CarZone> exitCallback) {
            base.AssignCar(newCar, exitCallback);
            // The nearest free stand takes the car, else it waits in the first queue with room; a car
            // that no lane can take drives through the station.
            Lane lane = this.GetNearestLane(newCar)?.TryToAddCar(newCar)
                        ?? Array.Find(this.GetLanes(onlyActiveLanes: true), waitingLane => waitingLane.TryToAddCar(newCar) != null);
            if(lane == null) {
                this.MoveWithSpline(newCar, _insideRoad, this.OnExitingParking);
            }
            else if(lane.CurrentCar != newCar) {
                _waitingCars.Add(newCar);
            }
        }

        //ASSIGN CAR TO STAND --> Car - 2 (the lane that takes the car raises its assigned event)
        private void AssignToStand(Car newCar) {
            this.ClearDisplayWaitingCar(newCar);
            Lane nextLane = newCar.CurrentLane;
            newCar.SetCurrentLane(nextLane);
            // The lane is marked busy before the car starts moving, so GetNearestLane skips it
            // while the car is still approaching.
            OnCarStartStand(nextLane);
            MoveToStand(car: newCar,
                        callback: parkedCar => {
                            // Once parked, the car listens for the end of its next spline, which
                            // triggers OnCarFinishMoveOnFrontSpline.
                            parkedCar.SplineController.OnLastPointReached += this.OnCarFinishMoveOnFrontSpline;
                        }
                    );

            if(newCar.HasVipSpec) {
                newCar.VIPSpec.VipCarGoneAway += this.MoveAfterVipCarIsGone;
            }
        }

        /// <summary>
        /// Tolerates a null lane and does nothing with it.
        /// </summary>
        private void OnCarStartStand(Lane lane) {
            if(lane != null) {
                lane.IsBusy = true;
            }
        }

        /// <summary>
        /// Moves along the station's own spline mesh and ends at the lane's parking position. The
        /// station's arrival handling runs before the caller's optional callback. AssignToStand
        /// discards the returned float.
        /// </summary>
        private float MoveToStand(Car car, [Optional] Action<Car> callback) {
            return SplineTriggerToCarController.MoveAlongSpline(
                this.SplineMeshInstantiator,
                car,
                this._enterStationEase,
                callback: c => {
                    this.OnMoveToStandCompleted(c);
                    callback?.Invoke(c);
                },
                end: car.CurrentLane.GetParkingPos()
            );
        }

        /// <summary>
        /// The release path through CheckCar depends on this subscription. An override that skips
        /// base would leave the car parked for good.
        /// </summary>
        protected virtual void OnCarParked(Car car) {
            car.AddDataUpdatedListener(this.OnCurrentCarDataUpdated);
            car.CurrentLane.OnCarIsParkedEvent();
        }

        /// <summary>
        /// Every exit uses the main lane's precomputed spline, whichever lane the car stood in.
        /// </summary>
        private float MoveToExit(Car car, [Optional] Action<Car> callback) {
            return SplineTriggerToCarController.MoveAlongSpline(
                _mainLane.PrecomputedSplineMesh,
                car,
                this._exitStationEase,
                callback
            );
        }

        //Try to assign car to next lane
        //Get car's lane and try to assign the next one
        private void TryToGetLaneFromCurrentCarLane(Car car, out Lane newLane) {
            // newLane stays null when the car's lane maps to no station lane or when no next lane
            // qualifies.
            newLane = null;

            //Find station's lane and try to assign next one
            if(!this.TryToGetLane(car.CurrentLane, out Lane currentLane)) {
                return;
            }

            //Find the next available lane
            this.TryToGetNextLane(currentLane, out newLane);
        }

        //Get next lane that can be filled, several lanes can be skipped and returned
        public bool TryToGetNextLane(Lane lane, out Lane laneFound) {
            laneFound = null;

            // Walks upward from the lane's index: index 0 tries bottom, 1 tries main, 2 tries top,
            // and an inactive choice falls through to the next index. Example: at index 0 with
            // bottom inactive and main active, main is returned. Any other index returns false.
            int laneIndex = this.GetIndexOf(lane);
            //If index is 0, then we return bottom lane
            if(laneIndex == 0) {
                if(_bottomLane.IsActive) {
                    laneFound = _bottomLane;
                    return true;
                }
                else {
                    laneIndex = 1;
                }
            }
            //If index is 1, then we return main lane
            if(laneIndex == 1) {
                if(_mainLane.IsActive) {
                    laneFound = _mainLane;
                    return true;
                }
                else {
                    //When we don't have any active lane, bottom lane is free
                    //Return bottom lane without unlocking it - we only know it is free
                    if(!_bottomLane.IsActive) {
                        laneFound = _bottomLane;
                        return true;
                    }

                    laneIndex = 2;
                }
            }
            if(laneIndex == 2 && _topLane.IsActive) {
                laneFound = _topLane;
            }
            return laneFound != null;
        }

        //Get last lane, several lanes can be skipped and returned
        public bool TryToGetLastLane(Lane lane, out Lane laneFound) {
            laneFound = null;

            // Walks downward: index 2 tries main, then index 1 tries bottom. Index 0 always ends
            // with no lane. Example: at index 2 with main inactive and bottom active, bottom is
            // returned.
            int laneIndex = this.GetIndexOf(lane);
            if(laneIndex == 2) {
                if(_mainLane.IsActive) {
                    laneFound = this.MainLane;
                    return true;
                }

                laneIndex = 1;
            }
            if(laneIndex == 1) {
                if(_bottomLane.IsActive) {
                    laneFound = this.BottomLane;
                    return true;
                }

                laneIndex = 0;
            }

            if(laneIndex == 0) {
                laneFound = null;
            }

            return laneFound != null;
        }

        //ASSIGN CAR TO FRONT ROAD --> Car - 3
        private void AssignToFrontRoad(Car newCar) {
            // The exit path is the main lane's spline when main is active; otherwise it is the
            // lane after the top lane. If that mapping fails, the method returns and the car stays
            // on its stand.
            SplineMeshInstantiator splineMesh;
            Lane lane;
            //GO TO CENTER LANE
            if(_mainLane.IsActive) {
                splineMesh = _mainLane.PrecomputedSplineMesh;
                lane = _mainLane;
            }
            //GO TO LAST LANE
            else {
                if(!this.TryToGetLane(_topLane, out Lane currentLane) ||
                    !this.TryToGetNextLane(currentLane, out Lane nextLane)) {
                    return;
                }

                splineMesh = nextLane.PrecomputedSplineMesh;
                lane = nextLane;
            }
            // Captured before the move so that the teleport case can put the car back where it
            // started.
            Vector3 initCarPosition = newCar.GetInitPosition();

            Action<Car, bool> handleCarExiting = null;
            // Shared by normal completion (false) and the alternate completion (true), which also
            // teleports the car and places it. It ignores any car other than newCar.
            handleCarExiting = (exitingCar, teleportToFrontRoad) => {
                if(newCar != exitingCar) {
                    return;
                }
                if(teleportToFrontRoad) {
                    newCar.transform.position = initCarPosition;
                    newCar.PlaceObject();
                }

                exitingCar.Exiting -= handleCarExiting;
                Lane newCarLane = exitingCar.CurrentLane;
                // The lane's busy flag is cleared at once only when more than one car is waiting
                // or when the car was teleported, and only for lanes whose index in their zone is
                // above 0.
                bool removeLaneBusyInstantly = _waitingCars.Count > 1 || teleportToFrontRoad;
                if(removeLaneBusyInstantly && newCarLane.Zone.GetIndexOf(newCarLane) > 0) {
                    newCar.CurrentLane.IsBusy = false;
                }

                GameManager.Instance.CarsManager.CarGoesToFrontRoad();
                // The car drives the front road and leaves the station at its end.
                this.MoveWithSpline(exitingCar, newCarLane.FrontRoad, this.OnExitingParking);
                // Removing and then re-adding the handler keeps exactly one subscription however
                // many cars pass here, while the direct call refreshes the waiting display now.
                this.WaitingCarListUpdatedEvent -= this.OnWaitingCarListUpdated;
                this.OnWaitingCarListUpdated();
                this.WaitingCarListUpdatedEvent += this.OnWaitingCarListUpdated;
            };
            // The stand's lane is free once the car has driven this path.
            newCar.CurrentLane.OnCarIsExiting(SplineTriggerToCarController.MoveAlongSpline(
                splineMesh,
                newCar,
                this._exitStationEase,
                exitingCar => handleCarExiting(exitingCar, false),
                exitingCar => handleCarExiting(exitingCar, true),
                () => {
                    // The first car to the front road has no car ahead to follow and keeps its speed.
                    Car frontCar = GameManager.Instance.CarsManager.CurrentFrontCar;
                    if(frontCar != null) {
                        newCar.SplineController.SetSpeed(frontCar.CurrentSpeed);
                    }
                }
            ));

            // The car is reassigned and reparented to the chosen exit lane, and its waiting
            // display is cleared.
            newCar.SetCurrentLane(lane);
            newCar.transform.SetParent(parent: lane.transform);
            this.ClearDisplayWaitingCar(newCar);
        }

        /// <summary>
        /// Displays the most recently queued car; an empty queue changes nothing.
        /// </summary>
        private void OnWaitingCarListUpdated() {
            if(this._waitingCars.Count != 0) {
                this.DisplayWaitingCar(this._waitingCars.Last());
            }
        }

        /// <summary>
        /// Detaches after the first call, so later splines on the same controller do not report the
        /// car as ready again.
        /// </summary>
        private void OnCarFinishMoveOnFrontSpline(CarSplineController carSplineController) {
            carSplineController.OnLastPointReached -= this.OnCarFinishMoveOnFrontSpline;
            GameManager.Instance.CarsManager.OnNewCarIsReady(carSplineController.Car);
        }

        /// <summary>
        /// A side lane is unlocked only after the main lane is guaranteed active, without
        /// animation. TryToUnlockMainLane does nothing when main is already active, so repeated
        /// unlocks are harmless.
        /// </summary>
        private void OnUnlockBottomLane(bool withAnim) {
            this.TryToUnlockMainLane(withAnim: false);
            this._bottomLane?.SetActive(true, withAnim);
        }

        private void OnUnlockTopLane(bool withAnim) {
            this.TryToUnlockMainLane(withAnim: false);
            this._topLane?.SetActive(true, withAnim);
        }

        private void OnUnlockMainZone() {
            this.TryToUnlockMainLane(withAnim: true);
        }

        private void OnUnlockMainLaneBySave() {
            this.TryToUnlockMainLane(withAnim: false);
        }

        private void TryToUnlockMainLane(bool withAnim) {
            if(!_mainLane.IsActive) {
                this.SetActiveMainLane(withAnim);
            }
        }

        /// <summary>
        /// The station zone unlock always animates, whatever withAnim is, and then updates the
        /// following zones.
        /// </summary>
        private void SetActiveMainLane(bool withAnim) {
            this.OnActiveLane(_mainLane, withAnim);
            if(_stationZone.IsLocked) {
                this._stationZone.Unlock(withAnim: true);
                this.UpdateNextStationZoneLocked();
            }
        }

        /// <summary>
        /// Hides the teaser, activates the lane, sets its road to Exit, and registers each of the
        /// lane's spline controllers into _carsList through the interface method.
        /// </summary>
        private void OnActiveLane(Lane lane, bool withAnim) {
            if(lane == null) {
                return;
            }

            this._teasingPanel?.SetActive(false);
            lane.SetActive(true, withAnim);
            lane.SetRoadUsed(Lane.ERoadUsed.Exit);

            foreach(CarSplineController splineController in this.GetSplineControllers(new Lane[] { lane })) {
                (this as ICarSplineControllersInstantiated).OnCarSplineControllerCreated(splineController);
            }
        }

        public void OnNextStationLaneUnlocked(Lane nextLane) {
            //Do nothing if lane is same as last lane or current lane is last lane
            if(nextLane == _laneWhereCarCanExit || nextLane.IsLastLane) {
                return;
            }

            //0 -> New lane index cannot != 0 or nextLane == _laneWhereCarCanExit
            else if(nextLane.LaneIndex == 1 &&
                    _laneWhereCarCanExit.LaneIndex == 0) {
                // Example: with the exit lane at index 0, unlocking an index 1 lane moves the exit
                // there and refreshes the display of waiting cars.
                _laneWhereCarCanExit = nextLane;
                //Send cars to open lane
                this.OnWaitingCarListUpdated();
            }

            //1 -> New lane index can be 2 even if not logic (because of using instantiated special zone)
            else if(nextLane.LaneIndex == 2) {
                _laneWhereCarCanExit = nextLane;
            }
        }

        /// <summary>
        /// The zone stays locked unless both bottom and main are active; the top lane does not
        /// count. Example: main active and bottom inactive gives locked.
        /// </summary>
        private void UpdateStationZoneLocked() {
            _stationZone.SetLocked(
                !_bottomLane.IsActive || !_mainLane.IsActive,
                withAnim: false
            );
        }

        /// <summary>
        /// Each locked zone taken from _transitionWith that follows this station's zone is unlocked
        /// when the station zone is unlocked, and locked otherwise.
        /// </summary>
        public void UpdateNextStationZoneLocked() {
            List<UnlockZone> nextStationZonesLocked = DalbeNix.Extensions.Extensions.ToUnlockZoneLockedList(_transitionWith);
            if(nextStationZonesLocked is { Count: 0 }) {
                return;
            }

            foreach(UnlockZone nextZoneLocked in nextStationZonesLocked) {
                // Zones that do not follow this station are skipped.
                if(!this._stationZone.IsNextZone(nextZoneLocked)) {
                    continue;
                }

                if(_stationZone is { IsLocked: false }) {
                    nextZoneLocked.UnlockByNextZoneUnlocked();
                }
                else {
                    nextZoneLocked.LockByNextZoneLocked();
                }
            }
        }

        /// <summary>
        /// The list is created on the first controller and reused after that.
        /// </summary>
        public void OnCarSplineControllerCreated(CarSplineController carSplineController) {
            (_carsList ??= new List<CarSplineController>()).Add(carSplineController);
        }
        #endregion

        #region MONOBEHAVIOURS
        /// <summary>
        /// Listeners go on all three lanes, including inactive ones, so a lane activated later
        /// already routes its cars. The lambda subscriptions here are never removed.
        /// </summary>
        protected virtual void Awake() {
            if(this._teasingPanel != null) {
                this._teasingPanel.SetActive(!_stationZone.IsLocked);
            }

            this._stationZone.UnlockZoneEvent += this.OnUnlockMainZone;
            this._bottomLane.UnlockLaneEvent += this.OnUnlockBottomLane;
            this._topLane.UnlockLaneEvent += this.OnUnlockTopLane;
            foreach(Lane lane in this.GetLanes(onlyActiveLanes: false)) {
                lane.AddCarAssignedListener(this.AssignToStand);
                lane.AddCarFinishedListener(this.OnCarFinishedStand);
                // A lane opened while cars wait takes one of them.
                lane.ActiveLaneEvent += (activeLane, isActive) => this.OnWaitingCarListUpdated();
            }
        }

        protected virtual void Start() {
            // Save-based unlocks run once the zones (children of the station) have loaded their save
            // in their Awake, then the zone lock state is recomputed from the resulting lane states.
            this._topLane.InitLockFromSave(OnUnlockTopLane);
            this._bottomLane.InitLockFromSave(OnUnlockBottomLane);
            this._mainLane.InitLockFromSave(OnUnlockMainLaneBySave);

            // Runs after the save-based unlocks above, so the lock state reflects the restored
            // lanes.
            this.UpdateStationZoneLocked();
            this.UpdateNextStationZoneLocked();
        }
        #endregion
    }
}
