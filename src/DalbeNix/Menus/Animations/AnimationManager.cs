using System.Collections;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    /// <summary>
    /// Optional scene host for preset routines; without one they run on the AnimationService.
    /// </summary>
    public class AnimationManager : MonoBehaviour
    {
        public static AnimationManager Instance { get; private set; }

        private void Awake() => Instance = this;

        public Coroutine StartRoutine(IEnumerator routine) => StartCoroutine(routine);
    }
}
