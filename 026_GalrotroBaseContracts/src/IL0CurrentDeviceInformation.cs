using System;
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// A collection of all currently available network adapters and modems
    /// </summary>
    public interface IL0CurrentDeviceInformation
    {
        /// <summary>
        /// The time stamp when this information was created
        /// </summary>
        DateTime Timestamp { get; }

        /// <summary>
        /// Gets a collection of mbn interface guids
        /// </summary>
        /// <param name="uniqueIds">The collection that contains all resulting mbn interfaces on return</param>
        void GetMbnInterfaces(IList<Guid> uniqueIds);

        /// <summary>
        /// Gets a collection of network adapters
        /// </summary>
        /// <param name="networkAdapters">The collection that contains all resulting network adapters on return</param>
        void GetNetworkAdapters(IList<IL0NetworkAdapter> networkAdapters);

        /// <summary>
        /// Gets a collection of composite devices
        /// </summary>
        /// <param name="compositeDevices">The collection that contains all resulting composite devices on return</param>
        void GetCompositeDevices(IList<IL0CompositeDevice> compositeDevices);
    }
}
