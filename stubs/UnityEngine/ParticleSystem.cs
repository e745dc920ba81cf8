// Stand-in for Unity's ParticleSystem: a data holder that reports playing after Play until Stop;
// no particle is simulated.
namespace UnityEngine
{
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

    public partial class ParticleSystem : Component
    {
        ParticleSystemStopAction m_StopAction;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        /// <summary>A handle: what is set on it is kept by its system, as in Unity.</summary>
        public partial struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public ParticleSystemStopAction stopAction
            {
                get => m_System.m_StopAction;
                set => m_System.m_StopAction = value;
            }
        }
    }
}
