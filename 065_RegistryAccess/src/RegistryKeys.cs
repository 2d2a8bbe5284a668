namespace RegistryAccess
{
    /// <summary>
    /// MyLocation's registry key, the values its start and map page keep there (HKEY_CURRENT_USER), and
    /// its caller key for the positioning API, which its installation leaves (HKEY_LOCAL_MACHINE).
    /// </summary>
    public static class RegistryKeys
    {
        public const string MyLocationSubkey = RegistryConstants.HKCU_REG_KEY;
        public const string MyLocationLaunchCounter = "launchCounter";
        public const string MyLocationBingMapsVersion = "bingMapsVersion";
        public const string MyLocationPositioningApiKey = "positioningApiKey";
    }
}
