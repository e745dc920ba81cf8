// Stand-in for Unity's CapsuleCollider: a capsule of the given radius and height along its
// direction axis (0 = X, 1 = Y, 2 = Z).
namespace UnityEngine
{
    public partial class CapsuleCollider : Collider
    {
        private Vector3 m_Center;
        private float m_Radius = 0.5f;
        private float m_Height = 2f;
        private int m_Direction = 1;

        internal override Bounds LocalBounds
        {
            get
            {
                Vector3 size = Vector3.one * (2f * m_Radius);
                size[m_Direction] = Mathf.Max(m_Height, 2f * m_Radius);
                return new Bounds(m_Center, size);
            }
        }
    }
}
