using System.Collections.Generic;
using System.Linq;
using CAR.Tools;
using UnityEngine;

namespace CAR
{
    public class PaintingWorkerController : WorkerController
    {
        #region Serialized Fields

        [SerializeField] private ToolBench _mainToolBench;

        #endregion

        #region Overrides

        protected override bool FindToolBench()
        {
            // The chosen bench is stored in _mainToolBench, overwriting the inspector value, and
            // becomes default when no slot is free.
            bool found = FindToolBench(out _mainToolBench);
            _currentTarget = found ? _mainToolBench.transform : null;
            return found;
        }

        protected bool FindToolBench(out ToolBench target)
        {
            // Only a car still wanting paint is served, at its paint zones.
            var slots = _workerData.Car.TryGetCarSpec<PaintingCarSpec>() is { IsUsed: true, IsDone: false } ? GetFreeSlots(CarData.ERepairType.BrokenPaint) : new List<Car.SRepairZone>();
            if (slots.Count > 0)
            {
                var slot = slots[Random.Range(0, slots.Count)];

                _workerData.NoGoalLeft = false;
                _workerData.Target = slot.Trigger.transform;

                // The bucket of the car's colour nearest the slot.
                target = _toolBenches.OfType<PaintBucketToolBench>().Where(x => x.PaintColor == _workerData.Car.Data.PaintingRequested)
                    .OrderBy(x => Vector3.Distance(x.transform.position, slot.Trigger.transform.position)).First();

                return true;
            }

            _workerData.NoGoalLeft = true;
            target = default;
            return false;
        }

        /// <summary>
        /// Picks the nearest free slot to the current target by its trigger position, after the gun
        /// once the bucket is taken. Only Target changes; _mainToolBench stays the bench from
        /// FindToolBench. An empty list leaves no goal.
        /// </summary>
        protected override void UpdateCurrentTarget()
        {
            // Search in radar list closest
            Vector3 targetPos = _workerData.Target.position;
            var radarSlots = GetFreeSlots(CarData.ERepairType.BrokenPaint);
            var sortedSlots = radarSlots.OrderBy(x => Vector3.Distance(x.Trigger.transform.position, targetPos));

            _workerData.NoGoalLeft = true;
            foreach (var radarSlot in sortedSlots)
            {
                _workerData.NoGoalLeft = false;
                _workerData.Target =
                    radarSlot.Trigger.transform;
                break;
            }

            if (CurrentToolBench is PaintBucketToolBench)
                _workerData.Target = _toolBenches.OfType<PaintGunToolBench>().OrderBy(x => Vector3.Distance(x.transform.position, targetPos)).First().transform;
        }

        #endregion
    }
}
