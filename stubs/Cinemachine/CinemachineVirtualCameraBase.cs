// Stand-in for Cinemachine's virtual camera base: a Priority, and a count of when it was last
// enabled or given a priority, which the brain uses to break ties (the most recent wins).
using UnityEngine;

namespace Cinemachine
{
    public abstract partial class CinemachineVirtualCameraBase : MonoBehaviour
    {
        static int s_activations;
        [SerializeField] int m_Priority = 10;
        internal int m_Activation;

        public int Priority { get => m_Priority; set { m_Priority = value; m_Activation = ++s_activations; } }

        protected virtual void OnEnable() { m_Activation = ++s_activations; }
    }
}
