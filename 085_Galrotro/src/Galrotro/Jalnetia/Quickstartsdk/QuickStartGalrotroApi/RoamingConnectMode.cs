namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    /// <summary>
    /// Roaming connect mode
    /// </summary>
    public enum RoamingConnectMode
    {
        /// <summary>
        /// Auto connects automatically while roaming; Manual waits for the user.
        /// </summary>
        Auto,
        Manual
    }
}
