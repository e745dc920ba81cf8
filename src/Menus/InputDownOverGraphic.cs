using System;
using UnityEngine;

namespace Menus
{
    /// <summary>
    /// A screen-wide graphic (e.g. "tap to play"): raises Down when the player presses while it is
    /// shown.
    /// </summary>
    public class InputDownOverGraphic : MonoBehaviour
    {
        public event Action Down;

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
                Down?.Invoke();
        }
    }
}
