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
            // With no free slot the worker is marked as having no goal and no target is set.
            if (_workerData.Car.AvailablesParts.Count > 0)
            {
                int nbPart = _workerData.Car.AvailablesParts.Count;

                _workerData.NoGoalLeft = false;
                _workerData.Target =
                    _workerData.Car.AvailablesParts[Random.Range(0, nbPart)].Trigger.transform;
                _currentTarget = _toolBenches.OfType<FuelToolBench>().OrderBy(x => Vector3.Distance(x.transform.position, _workerData.Target.position)).First().transform;
                return true;
            }

            _workerData.NoGoalLeft = true;
            return false;
        }


        /// <summary>
        /// Retargets to the free slot nearest the current target, by its trigger position. With no
        /// free slot, Target and NoGoalLeft stay unchanged.
        /// </summary>
        protected override void UpdateCurrentTarget()
        {
            // Search in radar list closest
            Vector3 stationPos = _workerData.Target.position;
            var radarSlots = _workerData.Car.AvailablesParts;
            // OrderBy sorts every slot just to take the first; the sort is lazy and runs once
            // inside the foreach.
            var sortedSlots = radarSlots.OrderBy(x => Vector3.Distance(x.Trigger.transform.position, stationPos));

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
