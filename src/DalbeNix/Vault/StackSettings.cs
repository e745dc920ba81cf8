/*
 * Base for stack layouts: subclasses give the slot count and each slot's local position. Rotation
 * defaults to identity, and DrawGizmo is an overridable hook called from OnDrawGizmos.
 */
using UnityEngine;

namespace DalbeNix.Vault
{
    public abstract class StackSettings : MonoBehaviour
    {

        protected virtual void Awake()
        {

        }
        private void OnDrawGizmos()
        {
            DrawGizmo();
        }
        protected virtual void DrawGizmo()
        {

        }


        public abstract int Max();
        public virtual Quaternion GetLocalRotation(int index)
        {
            return Quaternion.identity;
        }

        public abstract Vector3 GetLocalPosition(int index);

    }
}
