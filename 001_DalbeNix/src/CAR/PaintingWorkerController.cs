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
            if (_workerData.Car.AvailablesParts.Count > 0)
            {
                int nbPart = _workerData.Car.AvailablesParts.Count;
                var slot = _workerData.Car.AvailablesParts[Random.Range(0, nbPart)];

                _workerData.NoGoalLeft = false;
                _workerData.Target = slot.Trigger.transform;

                // The bench is searched under the slot collider's parent, so bench and collider
                // must share that parent. A null result still returns true.
                target = slot.Trigger.transform.parent
                    .GetComponentInChildren<ToolBench>();

                return true;
            }

            _workerData.NoGoalLeft = true;
            target = default;
            return false;
        }

        /// <summary>
        /// Picks the nearest free slot to the current target by its trigger position. Only Target
        /// changes; _mainToolBench stays the bench from FindToolBench. An empty list leaves
        /// everything untouched.
        /// </summary>
        protected override void UpdateCurrentTarget()
        {
            // Search in radar list closest
            Vector3 stationPos = _workerData.Target.position;
            var radarSlots = _workerData.Car.AvailablesParts;
            var sortedSlots = radarSlots.OrderBy(x => Vector3.Distance(x.Trigger.transform.position, stationPos));

            foreach (var radarSlot in sortedSlots)
            {
                _workerData.NoGoalLeft = false;
                _workerData.Target =
                    radarSlot.Trigger.transform;
                break;
            }
        }

        #endregion
    }
}
