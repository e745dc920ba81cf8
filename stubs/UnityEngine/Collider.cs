// Stand-in for Unity's Collider: the base of the collider shapes. Its world bounds (the AABB of the
// shape through the transform) are what trigger detection and Physics queries test.
using System;

namespace UnityEngine
{
    public abstract partial class Collider : Component
    {
        private bool m_Enabled = true;
        private bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // The shape's box in local space.
        internal abstract Bounds LocalBounds { get; }

        internal bool IsLive => m_Enabled && !m_destroyed && gameObject.activeInHierarchy;

        public Bounds bounds => IsLive ? WorldBounds() : new Bounds();

        internal virtual Bounds WorldBounds()
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Bounds local = LocalBounds;
            Vector3 e = local.extents;
            // World extents of the oriented box: |M| applied to the local extents.
            Vector3 world = new Vector3(
                Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
            return new Bounds(m.MultiplyPoint3x4(local.center), world * 2f);
        }
    }
}
