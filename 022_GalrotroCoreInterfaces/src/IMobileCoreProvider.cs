namespace Galrotro.Core.Interfaces
{
    /// <summary>
    /// Interface to indicate that this component implements IMobileCore
    /// </summary>
    internal interface IMobileCoreProvider
    {
        /// <summary>
        /// Get MobileCore instance
        /// </summary>
        /// <returns>IMobileCore instance</returns>
        IMobileCore GetalvoZoCore();
    }
}
