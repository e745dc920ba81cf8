/*
 * Moves the object each frame by the joystick input, cast to Vector3, times movementFactor and
 * Time.deltaTime, so the speed does not depend on frame rate.
 */
using UnityEngine;
using DG.Tweening;

namespace DalbeNix.VirtualJoysticks.Examples
{
    public class BallControler : MonoBehaviour
    {

        [SerializeField] protected VirtualJoystick virtualJoystick;
        [SerializeField] protected float movementFactor;


        protected void Update()
        {
            transform.position += (Vector3)virtualJoystick.Input * movementFactor * Time.deltaTime;
        }


    }
}
