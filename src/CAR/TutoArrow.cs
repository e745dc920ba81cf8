using UnityEngine;

namespace CAR
{
    /// <summary>
    /// The tutorial arrow that shows the player where to go.
    /// </summary>
    public class TutoArrow : MonoBehaviour
    {
        public Transform Target { get; set; }

        // Turns on the ground plane towards the target.
        private void LateUpdate()
        {
            if (Target == null) return;
            Vector3 direction = Target.position - transform.position;
            direction.y = 0f;
            if (direction != Vector3.zero) transform.rotation = Quaternion.LookRotation(direction);
        }
    }
}
