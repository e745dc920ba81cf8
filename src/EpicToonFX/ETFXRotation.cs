/*
 * Spins the object every frame by rotateVector degrees per second around its local or world axes,
 * chosen by rotateSpace; e.g. (0, 90, 0) makes a quarter turn each second.
 */
using UnityEngine;
namespace EpicToonFX
{
    public class ETFXRotation : MonoBehaviour
    {

        [Header("Rotation Space")]
        public Vector3 rotateVector;
        public spaceEnum rotateSpace = spaceEnum.Local;

        public enum spaceEnum { Local, World };
        //Start of script
        void Start()
        {
        }
        //Update called every frame
        void Update()
        {
            if (rotateSpace == spaceEnum.Local)
            {
                transform.Rotate(rotateVector * Time.deltaTime);
            }
            else if (rotateSpace == spaceEnum.World)
            {
                transform.Rotate(rotateVector * Time.deltaTime, Space.World);
            }
        }
    } 
}
