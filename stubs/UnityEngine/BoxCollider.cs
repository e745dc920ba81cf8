// Stand-in for Unity's BoxCollider: a box of the given size around its local centre.
namespace UnityEngine
{
    public partial class BoxCollider : Collider
    {
        private Vector3 m_Center;
        private Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override Bounds LocalBounds => new Bounds(m_Center, m_Size);
    }
}
