using System;
using System.Collections;
using DalbeNix.CharacterController.Scripts.Runtime;
using UnityEngine;
using UnityEngine.AI;

namespace CAR
{
    [RequireComponent(typeof(NavMeshAgent))]
    public class AIMover : MoverBase
    {
        // Variables
        private CharacterController _characterController;
        private NavMeshAgent _navMeshAgent;


        // Events
        public event Action TargetReachedEvent;
        public event Action OnCarPointReached;

        public bool CarPointReached { get; private set; }
        public CarSplineController SplineFollower { get; set; }

        private Coroutine _currentCoroutine;
        private Vector3 _currentTarget;
        private Transform _transform => transform;

        //--------------------------------------------------------------------------
        // MONO
        //--------------------------------------------------------------------------

        private void Awake()
        {
            // Component
            _navMeshAgent = GetComponent<NavMeshAgent>();
        }

        public override void Move(Vector3 target)
        {
            // Called every frame with the same target: the walk and its arrival wait go on.
            if (_navMeshAgent.hasPath && target == _currentTarget)
                return;
            Disable();

            // Only one arrival check runs at a time; a new target replaces the old wait.
            if (_currentCoroutine != null) StopCoroutine(_currentCoroutine);
            _currentCoroutine = StartCoroutine(WaitingTargetReachedCoroutine());

            _currentTarget = target;
            // The path is reset in Disable before the new destination is set, then the agent is
            // unstopped.
            _navMeshAgent.SetDestination(_currentTarget);
            _navMeshAgent.isStopped = false;
        }

        private IEnumerator WaitingTargetReachedCoroutine()
        {
            while (true)
            {
                yield return null;
                // Distance is checked only when the path is computed and not stale, and one frame
                // is skipped first so SetDestination can start.
                if (_navMeshAgent.pathPending == false && _navMeshAgent.isPathStale == false)
                {
                    if (_navMeshAgent.remainingDistance <= _navMeshAgent.stoppingDistance)
                    {
                        // Correction
                        Vector3 direction = (_navMeshAgent.destination - _transform.position).normalized;
                        float dot = Vector3.Dot(direction, _transform.forward);
                        // Arrival also needs the destination to lie roughly ahead: dot above 0.7
                        // is within about 45 degrees of forward. A stopped agent turns no more, so
                        // it has arrived wherever the destination lies.
                        if (dot > .7f || _navMeshAgent.velocity == Vector3.zero) break;
                    }
                }
            }

            TargetReachedEvent?.Invoke();
        }

        //--------------------------------------------------------------------------
        // PUBLIC METHODS
        //--------------------------------------------------------------------------

        public void Enable()
        {
            _navMeshAgent.isStopped = false;
        }

        /// <summary>
        /// ResetPath drops the destination, so Enable alone does not resume the old move.
        /// </summary>
        public void Disable()
        {
            _navMeshAgent.isStopped = true;
            _navMeshAgent.ResetPath();
        }
    }
}
