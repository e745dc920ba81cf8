// Stand-in for the publisher SDK's haptic helper: plays the emphasis haptic of the vibration
// library stand-in, which records it.
namespace KetchappAdventure.Runtime.Utility
{
    public static partial class HapticPatterns
    {
        public static void PlayEmphasis() => Lofelt.NiceVibrations.HapticPatterns.PlayEmphasis(1f, 1f);
    }
}
