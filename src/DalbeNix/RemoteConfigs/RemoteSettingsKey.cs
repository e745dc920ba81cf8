namespace DalbeNix.RemoteConfigs
{
    /// <summary>
    /// The game's remote settings: the master registers each [RemoteConfig] static field, keyed by
    /// its name unless the attribute gives a key, and sets it from the fetched value.
    /// </summary>
    public static class RemoteSettingsKey
    {
        [RemoteConfig] public static bool  autoAdsEnable            = false;
        [RemoteConfig] public static int   autoAdsEvery             = 120;
        [RemoteConfig] public static float checkAdsAvailablityEvery = 10.0f;
    }
}
