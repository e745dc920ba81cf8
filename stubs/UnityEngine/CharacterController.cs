// Stand-in for Unity's CharacterController: a capsule collider that the scripts move with Move.
// No collision response: Move translates the transform by the motion.
namespace UnityEngine
{
    public partial class CharacterController : Collider
    {
        private Vector3 m_Center;
        private float m_Radius = 0.5f;
        private float m_Height = 2f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override Bounds LocalBounds
            => new Bounds(m_Center, new Vector3(2f * m_Radius, Mathf.Max(m_Height, 2f * m_Radius), 2f * m_Radius));

        public CollisionFlags Move(Vector3 motion)
        {
            if (!IsLive)
            {
                Debug.LogWarning("CharacterController.Move called on inactive controller");
                return CollisionFlags.None;
            }
            transform.position += motion;
            return CollisionFlags.Below;
        }
    }
}
