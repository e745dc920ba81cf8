// Stand-in for Unity's ContactPoint: a point where two colliders touch.
namespace UnityEngine
{
    public partial struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;

        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
    }
}
