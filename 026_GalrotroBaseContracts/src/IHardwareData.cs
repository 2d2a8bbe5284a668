namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// The current hardware information
    /// </summary>
    public interface IHardwareData
    {
        /// <summary>
        /// The model name
        /// </summary>
        string Model { get; }

        /// <summary>
        /// The manufacturer
        /// </summary>
        string ManuFacturer { get; }

        /// <summary>
        /// Is this OEM determined?
        /// </summary>
        OemDeterminedMode OemDetermined { get; set; }

        /// <summary>
        /// The OEM id
        /// </summary>
        string VF_OEMID { get; set; }

        /// <summary>
        /// Gets the computer system
        /// </summary>
        /// <returns>The system as a string</returns>
        string GetComputerSystem();

        /// <summary>
        /// Gets all signed drivers
        /// </summary>
        /// <returns>The collection as a string</returns>
        string ListSignedDrivers();

        /// <summary>
        /// Gets driver information for one or more drivers
        /// </summary>
        /// <param name="driverDirectory">The driver directory containing the driver information txt file</param>
        /// <returns>The information as a string</returns>
        string GetDriverInfos(string driverDirectory);

        /// <summary>
        /// Determines if a WiFi connection is available
        /// </summary>
        /// <param name="connection">Name of the connecton to check for</param>
        /// <returns>True if a connection is available, otherwise false</returns>
        bool CheckWirelessConnection(string connection);
    }
}
