using System.Collections.Generic;
using CommonObjects.Level0;

namespace Quickstartsdk.Level0
{
    /// <summary>
    /// Reads network state and the list of operators the device can see.
    /// </summary>
    internal interface IRndisNetworkHandler
    {
        /// <summary>
        /// Get Current network status Info Done
        /// </summary>
        QsCurrentNetworkData GetCurrentNetwork();

        /// <summary>
        /// May return null when no operators are reported.
        /// </summary>
        List<NetworkDescription> GetPlmnList();
    }
}
