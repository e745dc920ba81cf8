using CAR;
using DalbeNix.VibrationManager;
using UnityEngine;
using AudioManager = DalbeNix.AudioManager.AudioManager;

namespace Menus
{
    /// <summary>
    /// The player's settings: the sound toggle mutes every audio channel, the vibration toggle
    /// switches the haptics and shows their state.
    /// </summary>
    public class SettingsMenu : DalbeNix.Menus.Menu
    {
        [SerializeField] private SettingToggle _soundToggle;
        [SerializeField] private SettingToggle _vibrationToggle;

        private void Awake()
        {
            _soundToggle.onToggle += enabled => AudioManager.Instance.MuteAllChannels(!enabled);
            _vibrationToggle.onToggle += _ => VibrationManager.Instance.SwitchVibration();
        }

        protected override void OnShowStart()
        {
            base.OnShowStart();
            _vibrationToggle.SetState(VibrationManager.Instance.IsEnableInSettings);
        }
    }
}
