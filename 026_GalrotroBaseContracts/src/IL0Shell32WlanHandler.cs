/*
 * Declares a contract that takes a list of wireless connection names and answers a yes/no query
 * for one named connection.
 */
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    public interface IL0Shell32WlanHandler
    {
        void WirelessConnections(IList<string> wirelessConnections);
        bool ViewAvailableWirelessNetwork(string wirelessConnection);
    }
}
