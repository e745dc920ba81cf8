// Stand-in for Unity's Rigidbody: a body whose velocity moves its transform on each fixed step
// (when not kinematic; no gravity and no collision response, as nothing here has a floor).
namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        private Vector3 m_Velocity;
        private float m_Mass = 1f;
        private bool m_IsKinematic;
        private RigidbodyInterpolation m_Interpolate;

        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public RigidbodyInterpolation interpolation { get => m_Interpolate; set => m_Interpolate = value; }

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_Velocity += force / m_Mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: m_Velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: m_Velocity += force / m_Mass; break;
                case ForceMode.VelocityChange: m_Velocity += force; break;
            }
        }

        // One fixed step: the move.
        internal void Integrate(float dt)
        {
            if (m_IsKinematic) return;
            if (m_Velocity != Vector3.zero) transform.position += m_Velocity * dt;
        }
    }
}
