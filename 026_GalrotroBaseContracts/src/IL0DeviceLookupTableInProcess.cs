using System;
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// A lookup table for local library and driver version information useable in process
    /// </summary>
    public interface IL0DeviceLookupTableInProcess
    {
        /// <summary>
        /// The version of this lookup table
        /// </summary>
        string Version { get; }

        /// <summary>
        /// The timestamp of this lookup table
        /// </summary>
        string Timestamp { get; }

        /// <summary>
        /// Gets a collection of library, driver and registry version definitions
        /// </summary>
        /// <param name="versionDefinitions">The collection of device lookup table version informaiton on return</param>
        void GetLibraryAndDriverVersionDefinitions(IList<IL0DeviceLookupTableVersionDefinition> versionDefinitions);

        /// <summary>
        /// Gets the device information for the specific manufacturer and reference number
        /// </summary>
        /// <param name="manufacturer">The manufactuerer to search for</param>
        /// <param name="reference">The reference to search for</param>
        /// <returns>An IL0DeviceInfo object containing the device information or null if not found</returns>
        IL0DeviceInfo GetDevice(string manufacturer, string reference);
    }
}
