using System.Collections.Generic;
using System.Linq;
using CAR;
using CAR.Tools;
using UnityEngine;

namespace CAR
{
    public class FuelWorkerController : WorkerController
    {
        protected override bool FindToolBench()
        {
            // Only a car still wanting fuel is served, at its tank. With no free slot the worker is
            // marked as having no goal and no target is set.
            var slots = _workerData.Car.TryGetCarSpec<FuelCarSpec>() is { IsUsed: true, IsDone: false } ? GetFreeSlots(CarData.ERepairType.EmptyTank) : new List<Car.SRepairZone>();
            if (slots.Count > 0)
            {
                _workerData.NoGoalLeft = false;
                _workerData.Target =
                    slots[Random.Range(0, slots.Count)].Trigger.transform;
                // The hose of the car's fuel nearest the slot.
                _currentTarget = _toolBenches.OfType<FuelToolBench>().Where(x => x.FuelType == _workerData.Car.Data.FuelType).OrderBy(x => Vector3.Distance(x.transform.position, _workerData.Target.position)).First().transform;
                return true;
            }

            _workerData.NoGoalLeft = true;
            return false;
        }


        /// <summary>
        /// Retargets to the free slot nearest the current target, by its trigger position. With no
        /// free slot, Target stays unchanged and no goal is left.
        /// </summary>
        protected override void UpdateCurrentTarget()
        {
            // Search in radar list closest
            Vector3 stationPos = _workerData.Target.position;
            var radarSlots = GetFreeSlots(CarData.ERepairType.EmptyTank);
            // OrderBy sorts every slot just to take the first; the sort is lazy and runs once
            // inside the foreach.
            var sortedSlots = radarSlots.OrderBy(x => Vector3.Distance(x.Trigger.transform.position, stationPos));

            _workerData.NoGoalLeft = true;
            foreach (var radarSlot in sortedSlots)
            {
                _workerData.NoGoalLeft = false;
                _workerData.Target =
                    radarSlot.Trigger.transform;
                break;
            }
        }
    }
}
