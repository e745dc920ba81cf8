// Stand-in for Unity's ParticleSystem (continued): Clear and the start speed, kept as set.
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        MinMaxCurve m_StartSpeed = 5f;

        public partial struct MainModule
        {
            public MinMaxCurve startSpeed
            {
                get => m_System.m_StartSpeed;
                set => m_System.m_StartSpeed = value;
            }
        }

        public partial struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }
}
