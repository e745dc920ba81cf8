using System;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using static UnityEngine.Object;

namespace DalbeNix.Menus
{
    [RequireComponent(typeof(RectTransform))]
    public class ScreenSpaceCamera : MonoBehaviour
    {
        /// <summary>
        /// Single shared instance; Exists is false until something assigns it.
        /// </summary>
        public static ScreenSpaceCamera Instance;

        public static bool Exists => Instance != null;

        private Camera m_camera;
        private UniversalAdditionalCameraData m_cameraData;

        private void Awake()
        {
        }

        public Camera GetCamera => m_camera;
        private UniversalAdditionalCameraData cameraData => m_cameraData;

        /// <summary>
        /// Empty bodies: the camera role never changes and GetCamera stays null.
        /// </summary>
        public void SetOverlay()
        {
        }

        public void SetBase()
        {
        }
    }
}
