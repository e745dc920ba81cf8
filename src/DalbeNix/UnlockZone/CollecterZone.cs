/*
 * Tracks which collecters are inside a trigger zone and starts an interaction with each one after
 * it has stayed for a delay. A trigger entry or a manual call adds the collecter with its own data
 * and starts a waiting coroutine. That coroutine reports progress each frame and calls the
 * subclass start hook once the delay is reached. A trigger exit or a restart stops that coroutine,
 * calls the stop hook where needed and drops the collecter. The dictionary is created in Awake, so
 * Awake must run before any collecter is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalbeNix.UnlockZone
{
    [RequireComponent(typeof(Collider))]
    public abstract class CollecterZone : MonoBehaviour
    {
        public event Action EventCollecterEnter;
        public event Action<float> EventCollecterWaitingInteraction;
        public event Action EventCollecterExit;
        public event Action<CollecterZone> EventRestartTrigger;

        [SerializeField] private bool _autoInteraction;
        [SerializeField] private float _triggerDelay;
        [SerializeField] private bool _isVisible;
        private Collider _collider;

        /// <summary>
        /// One entry per collecter in the zone; because keys are unique, each collecter has at most
        /// one tracked waiting coroutine.
        /// </summary>
        private Dictionary<ICollecter, CollecterData> _collecters;

        /// <summary>
        /// Starts the wait without a trigger entry, skipping the CanInteraction check and the enter
        /// event; a collecter already in the zone makes Dictionary.Add throw.
        /// </summary>
        public void StartManualInteraction(ICollecter collecter)
        {
            var collecterData = AddCollecter(collecter);
            var coroutine = StartCoroutine(OnTriggerStayCoroutine(collecter, collecterData));
            collecterData.Coroutine = coroutine;
        }

        public float TriggerDelay => _triggerDelay;
        public bool IsVisible { get => _isVisible; set => _isVisible = value; }

        protected abstract void OnCollecterStartInteraction(ICollecter collecter);

        protected abstract void OnCollecterStopInteraction(ICollecter collecter);

        protected virtual bool UpdateCollider()
        {
            return false;
        }

        public Collider Collider
        {
            get
            {
                return _collider;
            }
        }

        private CollecterData AddCollecter(ICollecter collecter)
        {
            var collecterData = new CollecterData();
            // Throws ArgumentException if the collecter is already present, for instance on a
            // second entry without an exit.
            _collecters.Add(collecter, collecterData);

            return collecterData;
        }

        private void RemoveCollecter(ICollecter collecter, CollecterData collecterData)
        {
            if (!_collecters.Remove(collecter))
            {
                return;
            }

            if (collecterData.Coroutine != null)
            {
                StopCoroutine(collecterData.Coroutine);
            }
        }

        public void RemoveAllCollecters()
        {
            // Keys are copied first because RemoveCollecter removes entries, and changing a
            // Dictionary while enumerating its keys throws.
            var keys = new List<ICollecter>(_collecters.Keys);

            for (int i = 0; i < keys.Count; i++)
            {
                var collecter = keys[i];
                var collecterData = _collecters[collecter];

                RemoveCollecter(collecter, collecterData);
            }

            _collecters.Clear();
        }

        private IEnumerator OnTriggerStayCoroutine(ICollecter collecter, CollecterData collecterData)
        {
            // EnterTime is reset here, so a restarted wait counts the delay from the restart, not
            // from the first entry.
            var time = Time.time;
            collecterData.EnterTime = time;

            // For push effect manual interaction
            var lastPushTime = time;

            // Keeps waiting until the delay elapses. Without auto interaction, it also needs the
            // collecter to be interacting, or less than 0.01 s since lastPushTime. Example: with a
            // delay of 2 s and 1 s gone, the progress sent is 0.5. With a delay of 0 the loop is
            // skipped and the interaction starts in the same frame.
            while (time - collecterData.EnterTime < _triggerDelay && (_autoInteraction || collecter.IsInteracting || time - lastPushTime < 0.01f))
            {
                // Needed for grab effect
                if (!collecter.IsInteracting)
                {
                    lastPushTime = time;
                }

                // !this is true once the zone object has been destroyed; the wait then ends
                // without starting the interaction.
                if (!this || collecter.IsNull || !collecter.Components.activeInHierarchy)
                {
                    yield break;
                }

                // Still waiting: interaction starts only once the delay is reached.
                collecterData.CanInteract = false;

                EventCollecterWaitingInteraction?.Invoke(Mathf.Clamp01((time - collecterData.EnterTime) / _triggerDelay));

                yield return null;

                time = Time.time;
            }

            // If the loop ended because the collecter stopped interacting before the delay, the
            // time check fails, so the start hook runs only after the full delay.
            if (!this || collecter.IsNull || !collecter.Components.activeInHierarchy || time - collecterData.EnterTime < _triggerDelay)
            {
                yield break;
            }

            collecterData.CanInteract = true;

            OnCollecterStartInteraction(collecter);

            yield break;
        }

        protected void RestartInteraction()
        {
            var keys = new List<ICollecter>(_collecters.Keys);

            for (int i = 0; i < keys.Count; i++)
            {
                var collecter = keys[i];
                var collecterData = _collecters[collecter];

                if (collecterData.Coroutine != null)
                {
                    StopCoroutine(collecterData.Coroutine);
                }

                // A collecter that is still waiting and still interacting gets a fresh wait. Any
                // other, including one whose interaction already started, gets the exit event and
                // the stop hook and is removed.
                if (!collecterData.CanInteract && collecter.IsInteracting)
                {
                    var coroutine = StartCoroutine(OnTriggerStayCoroutine(collecter, collecterData));
                    collecterData.Coroutine = coroutine;
                }
                else
                {
                    collecterData.CanInteract = false;

                    EventCollecterExit?.Invoke();
                    OnCollecterStopInteraction(collecter);

                    RemoveCollecter(collecter, collecterData);
                }
            }

            EventRestartTrigger?.Invoke(this);
        }

        protected virtual void Awake()
        {
            _collider = GetComponent<Collider>();
            _collecters = new Dictionary<ICollecter, CollecterData>();

            IsVisible = _isVisible;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!enabled)
            {
                return;
            }

            ICollecter collecter = other.GetComponent<ICollecter>();

            if (collecter == null || !collecter.CanInteraction)
            {
                return;
            }

            var collecterData = AddCollecter(collecter);
            var coroutine = StartCoroutine(OnTriggerStayCoroutine(collecter, collecterData));
            collecterData.Coroutine = coroutine;

            EventCollecterEnter?.Invoke();
        }

        private void OnTriggerExit(Collider other)
        {
            DebugDisplayText.Instance.SetLine("OnTriggerExit", 0);

            if (!enabled)
            {
                return;
            }

            ICollecter collecter = other.GetComponent<ICollecter>();

            // A collecter that never entered, or was already removed by a restart, is ignored.
            if (collecter == null || !Contains(collecter))
            {
                return;
            }

            var collecterData = _collecters[collecter];

            // The stop hook runs only if the start hook ran, so each start is matched by one stop.
            if (collecterData.CanInteract)
            {
                collecterData.CanInteract = false;
                OnCollecterStopInteraction(collecter);
            }

            RemoveCollecter(collecter, collecterData);

            EventCollecterExit?.Invoke();
        }

        public bool Contains(ICollecter collecter)
        {
            return _collecters.ContainsKey(collecter);
        }

        /// <summary>
        /// Per-collecter state: the waiting coroutine's handle, the time its wait began, and
        /// whether the start hook has run.
        /// </summary>
        [Serializable]
        public class CollecterData
        {
            public Coroutine Coroutine;
            public float EnterTime;
            public bool CanInteract;
        }
    }
}
