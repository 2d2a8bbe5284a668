namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Lookup table for communication with the main application
    /// </summary>
    public interface IL0DeviceLookupTableHandler
    {
        /// <summary>
        /// Loads a device lookup table for local library and driver version information useable in process
        /// </summary>
        /// <param name="table">The device lookup table as defined by the L0 interface</param>
        /// <returns>True if the information was read successfully, otherwise false</returns>
        bool LoadDeviceLookupTable(out IL0DeviceLookupTableInProcess table);

        /// <summary>
        /// Loads a device lookup table for support and device identification information useable only in the service
        /// </summary>
        /// <param name="table">The device lookup table as defined by the L0 interface</param>
        /// <returns>True if the information was read successfully, otherwise false</returns>
        bool LoadDeviceLookupTable(out IL0DeviceLookupTableInService table);
    }
}
