/*
 * Switches the Camera on this object between a URP base camera and an overlay, fetching the Camera
 * and its URP data on first use and caching them.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using static UnityEngine.Object;

namespace DalbeNix.Menus
{
    [RequireComponent(typeof(RectTransform))]
    public class ScreenSpaceCamera : MonoBehaviour
    {
        public static ScreenSpaceCamera Instance;

        public static bool Exists => Instance != null;

        private Camera m_camera;
        private UniversalAdditionalCameraData m_cameraData;

        private void Awake()
        {
        }

        /// <summary>
        /// The cached field uses Unity's null check, so a destroyed or missing camera is looked up
        /// again on the next access.
        /// </summary>
        public Camera GetCamera => m_camera ? m_camera : m_camera = GetComponent<Camera>();
        public Camera Camera => GetCamera;
        private UniversalAdditionalCameraData cameraData => m_cameraData ? m_cameraData : m_cameraData = GetCamera.GetUniversalAdditionalCameraData();

        /// <summary>
        /// Sets the camera's role: an overlay in another camera's stack, or a base camera.
        /// </summary>
        public void SetOverlay()
        {
            // An overlay camera draws only when it is added to a base camera's stack.
            cameraData.renderType = CameraRenderType.Overlay;
        }

        public void SetBase()
        {
            cameraData.renderType = CameraRenderType.Base;
        }
    }
}
