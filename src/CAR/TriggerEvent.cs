using System;
using UnityEngine;
using UnityEngine.Events;

namespace CAR
{
    [RequireComponent(typeof(Collider))]
    public class TriggerEvent : MonoBehaviour
    {
        [SerializeField]
        private LayerMask m_triggerWithLayers;

        [SerializeField]
        private UnityEvent m_onTrigger;

        [Space]
        [SerializeField]
        private bool    m_drawArea;

        [SerializeField]
        private Color   m_areaColor;

        protected Collider m_collider;

        public LayerMask  TriggerWithLayers { get => m_triggerWithLayers; set => m_triggerWithLayers = value; }

        public Collider Collider => GetComponent<Collider>();

        /// <summary>
        /// The last character that entered.
        /// </summary>
        public CharacterController CharacterController { get; private set; }

        public Action<Collider, TriggerEvent> OnTriggerEnterEvent;

        public Action<Collider, TriggerEvent> OnTriggerExitEvent;

        public Action<Collider, TriggerEvent> OnTriggerStayEvent;

        private void InitCollider()
        {
            m_collider        = GetComponent<Collider>();
            m_collider.isTrigger = true;
        }

        private void Awake()
        {
            InitCollider();
        }

        private void OnTriggerEnter(Collider other)
        {
            if ((m_triggerWithLayers.value & 1 << other.gameObject.layer) == 0)
            {
                return;
            }

            CharacterController = other.GetComponentInParent<CharacterController>();
            m_onTrigger?.Invoke();
            OnTriggerEnterEvent?.Invoke(other, this);
        }

        private void OnTriggerStay(Collider other)
        {
            if ((m_triggerWithLayers.value & 1 << other.gameObject.layer) == 0)
            {
                return;
            }

            OnTriggerStayEvent?.Invoke(other, this);
        }

        private void OnTriggerExit(Collider other)
        {
            if ((m_triggerWithLayers.value & 1 << other.gameObject.layer) == 0)
            {
                return;
            }

            OnTriggerExitEvent?.Invoke(other, this);
        }

        private void OnDrawGizmos()
        {
            if (m_drawArea == false)
            {
                return;
            }

            if (m_collider is BoxCollider box)
            {
#if UNITY_EDITOR
                DrawAreaHelper.DrawBox(transform.position, transform.rotation, box.center, box.size, m_areaColor);
#endif
            }
        }
    }
}
