/*
 * Plays haptic presets only while vibration is enabled, and keeps the on/off choice in PlayerPrefs
 * under one key so it survives restarts.
 */
using DalbeNix.Core.DesignPatterns;
using Lofelt.NiceVibrations;
using UnityEngine;

namespace DalbeNix.VibrationManager
{
    public class VibrationManager : Singleton<VibrationManager>
    {
        [SerializeField, Min(0.05f)] private float m_transientDelay = 0.1f;
        
        private const string VIBRATION_PARAM = "VibrationEnabled";
        private bool m_vibrationEnabled;
        private float m_lastTransientHaticTime = 0;
        
        public bool IsEnableInSettings => m_vibrationEnabled;

        /// <summary>
        /// Does nothing while vibration is disabled; otherwise passes the preset straight to the
        /// haptics library.
        /// </summary>
        public void Vibrate(HapticPatterns.PresetType presetType)
        {
            if (m_vibrationEnabled)
            {
                HapticPatterns.PlayPreset(presetType);
            }
        }
        
        public void Transient(float intensity, float sharpness)
        {
        }

        public void SwitchVibration()
        {
            m_vibrationEnabled = !m_vibrationEnabled;
            // Saved as 1 or 0; Awake treats only 1 as enabled.
            PlayerPrefs.SetInt(VIBRATION_PARAM, m_vibrationEnabled ? 1 : 0);
        }

        protected override void Awake()
        {
            base.Awake();

            // A missing key reads as disabled, so vibration stays off until SwitchVibration is
            // first called.
            m_vibrationEnabled = PlayerPrefs.HasKey(VIBRATION_PARAM) &&
                                 (PlayerPrefs.GetInt(VIBRATION_PARAM) == 1);
        }

        private void Start()
        {
            
        }
    }
}
