using System;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using DalbeNix.Core.Extensions;
using DalbeNix.Core.DesignPatterns;

namespace DalbeNix.Core.Helpers
{
    [ScriptExecutionOrder(-50404)]
    public class Device : SingletonAutoInitialize<Device>
    {
        private const float minTabletDiagonal = 6.5f; // 6.5 in = tablet
        private const float inchToCm          = 2.54f;
        private const float fallbackDpi       = 160f;

        private static float ratio;
        private static float lastScreenRatio;
        public static float Ratio { get { return ratio; } }
        public static event Action OnRatioChanged;

        public static float PxPerCm
        {
            get
            {
                float dpi = Screen.dpi;
                if (dpi <= 0f)
                    dpi = fallbackDpi;
                return dpi / inchToCm;
            }
        }
        public static float ResolutionDownScale
        {
            get
            {
                return (700 * ResolutionDpi) / (FixedTargetDpi * 1000f); //1 = 700px / 160dpi
            }
        }
        public static float ResolutionDpi
        {
            get
            {
                float calculDpi = 160;
                if (Screen.dpi < 600)
                {
                    calculDpi = Screen.dpi;
                }
                else if (Screen.dpi > 600 || Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    calculDpi = 600;
                }
                return calculDpi;
            }
        }
        public static float FixedTargetDpi
        {
            get
            {
                float calculDpi = 160;
                if (Screen.dpi < 600)
                {
                    if (IsTablet)
                    {
#if UNITY_IOS
                        if (Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            if (SystemInfo.deviceModel.Contains("iPad"))
                            {
                                calculDpi = 260;
                                if (SystemInfo.deviceModel.Contains("iPad"))
                                    calculDpi = 264;
                            }
                        }
                        else
                        {
                            calculDpi = 150;
                        }
#else
                        calculDpi = 150;
#endif
                        calculDpi += ResolutionDpi + 5;
                    }
                    else
                        calculDpi = Screen.dpi;
                }

                return calculDpi;
            }
        }

        public static float DeviceDiagonal
        {
            get
            {
                if (Screen.dpi < 1f)
                    return 0f;
                float widthInches = Screen.width / Screen.dpi;
                float heightInches = Screen.height / Screen.dpi;
                return Mathf.Sqrt(Mathf.Pow(widthInches, 2) + Mathf.Pow(heightInches, 2));
            }
        }

        public static bool IsPhone
        {
            get
            {
                return DeviceDiagonal < minTabletDiagonal;
            }
        }
        public static bool IsTablet
        {
            get
            {
                return DeviceDiagonal >= minTabletDiagonal;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            ratio = (FixedTargetDpi - Screen.dpi) / 1000;

            lastScreenRatio = (700 * ResolutionDownScale) / (Screen.dpi * 1000f);
            OnRatioChanged?.Invoke();
        }

        private void Update()
        {
            float screenRatio = (700 * ResolutionDownScale) / (Screen.dpi * 1000f);
            if (!lastScreenRatio.Equals(screenRatio))
            {
                lastScreenRatio = screenRatio;
                ratio = (FixedTargetDpi - Screen.dpi) / 1000;
                OnRatioChanged?.Invoke();
            }
        }
    }
}
