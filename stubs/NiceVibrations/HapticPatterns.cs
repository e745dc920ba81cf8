// Stand-in for Lofelt NiceVibrations' HapticPatterns: there is no device here; each haptic call is
// recorded in LastHaptic, not felt.
namespace Lofelt.NiceVibrations
{
    public static partial class HapticPatterns
    {
        public enum PresetType { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact, RigidImpact, SoftImpact, None }

        /// <summary>Host-only: the last haptic played since EngineLoop.Reset, e.g. "Success" or "Emphasis 0.5 1".</summary>
        public static string LastHaptic { get; private set; }

        static HapticPatterns()
        {
            UnityEngine.EngineLoop.OnReset += () => LastHaptic = null;
        }

        public static void PlayPreset(PresetType presetType)
        {
            LastHaptic = presetType.ToString();
        }

        public static void PlayEmphasis(float amplitude, float frequency)
        {
            LastHaptic = $"Emphasis {amplitude} {frequency}";
        }
    }
}
