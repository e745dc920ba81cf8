// Stand-in for Unity's SphereCollider: a sphere around its local centre, scaled by the largest
// axis of the transform's scale.
namespace UnityEngine
{
    public partial class SphereCollider : Collider
    {
        private Vector3 m_Center;
        private float m_Radius = 0.5f;

        internal override Bounds LocalBounds => new Bounds(m_Center, Vector3.one * (2f * m_Radius));

        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return new Bounds(transform.localToWorldMatrix.MultiplyPoint3x4(m_Center), Vector3.one * (2f * r));
        }
    }
}
