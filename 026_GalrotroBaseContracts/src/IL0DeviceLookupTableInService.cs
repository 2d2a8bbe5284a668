using System;
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// A device lookup table for support and device identification information useable only in the service
    /// </summary>
    public interface IL0DeviceLookupTableInService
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
        /// Gets a collection of guids where parental relations are mandatory to be detected properly by any lookup and detection mechanism
        /// </summary>
        /// <param name="importantGuids">The collection of guids that contains those important guids on return</param>
        void GetImportantGuids(IList<Guid> importantGuids);

        /// <summary>
        /// Gets the device instance information for the specific scope as defined by its parameter arguments
        /// </summary>
        /// <param name="instanceId">A valid instance id to lookup for</param>
        /// <param name="instanceClass">A valid class to lookup for</param>
        /// <param name="instanceService">A valid service to lookup for</param>
        /// <returns>An IL0DeviceInstanceInfo object containing the device information or null if not found</returns>
        IL0DeviceInstanceInfo GetDeviceInstance(string instanceId, string instanceClass, string instanceService);
    }
}
