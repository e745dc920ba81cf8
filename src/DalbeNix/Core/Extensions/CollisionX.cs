using UnityEngine;

namespace DalbeNix.Core.Extensions
{
    public static class CollisionX
    {
        public static Vector3 GetAverageNormal(this Collision collision)
        {
            Vector3 normal = Vector3.zero;
            if (collision == null || collision.contacts.Length == 0) return normal;
            foreach (ContactPoint contact in collision.contacts)
                normal += contact.normal;
            // The average of unit normals is not normalised. For example, two opposite normals
            // average to zero. With no contacts it is zero.
            normal /= collision.contacts.Length;
            return normal;
        }

        public static Vector3 GetAverageCenter(this Collision collision)
        {
            Vector3 point = Vector3.zero;
            if (collision == null || collision.contacts.Length == 0) return point;
            foreach (ContactPoint contact in collision.contacts)
                point += contact.point;
            point /= collision.contacts.Length;

            return point;
        }
    }
}
