namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// What happens to the device when the program starts and exits.
    /// </summary>
    public interface IL2MobileDevicePowerOptions
    {
        #region properties

        /// <summary>
        /// If true, the device will enabled after start;
        /// </summary>
        bool DeviceIsEnabledAfterStart { get; }

        /// <summary>
        /// If true, the device will disabled before exit;
        /// </summary>
        bool DeviceIsDisabledBeforeExit { get; }

        #endregion
    }
}
