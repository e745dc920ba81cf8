using Lofelt.NiceVibrations;

namespace DalbeNix.IncremenTool {
    /// <summary>
    /// The haptic a tap on an upgrade plays, through the scene's VibrationManager when there is one
    /// (it plays only while the player's vibration setting is on).
    /// </summary>
    public static class Feedback {
        public static void TapImpact() => VibrationManager.VibrationManager.Instance?.Vibrate(HapticPatterns.PresetType.LightImpact);
    }
}
