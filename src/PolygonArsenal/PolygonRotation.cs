/*
 * Spins its object every frame by rotateVector, read as degrees per second around each axis, in
 * local or world space as rotateSpace selects.
 */
using UnityEngine;

namespace PolygonArsenal
{
    public class PolygonRotation : MonoBehaviour 
    {
	
        public enum spaceEnum
        {
            Local,
            World
        }
	
        [Header("Постоянно вращаемый объект")]
        public Vector3 rotateVector;
        public spaceEnum rotateSpace;
        //====================================================

        void Start()
        {
		
        }

        //====================================================
        // Update is called once per frame
        void Update()
        {
            // Scaling by deltaTime keeps the speed independent of frame rate: a rotateVector of
            // (0, 90, 0) gives a quarter turn per second.
            if (rotateSpace == spaceEnum.Local)
                transform.Rotate(rotateVector * Time.deltaTime);
            else if (rotateSpace == spaceEnum.World)
                transform.Rotate(rotateVector * Time.deltaTime, Space.World);
        }

    }
}
