// Stand-in for Unity's Behaviour: a component that can be enabled and disabled.
using System;

namespace UnityEngine
{
    public partial class Behaviour : Component
    {
        [NonSerialized] internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                EngineLoop.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_running;
    }
}
