/*
 * Queries and changes system and network adapter state, keyed by adapter GUID. Lookups that can
 * fail return a bool with out values, list queries take a caller-supplied list, and the setters
 * return nothing.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    public interface IL0WmiHandler
    {
        bool GetLoggedOnUser(out string domain, out string user);
        bool GetManufacturer(out string manufacturer);
        bool NetworkAdapterExists(Guid networkAdapterId);
        void GetNetworkAdapterIpAddresses(Guid adapterId, IList<string> ipAddresses);
        void GetNetworkAdapterDnsServers(Guid adapterId, IList<string> dnsServers);
        void EnableNetworkAdapterDhcp(Guid adapterId);
        void SetNetworkAdapterDnsSearchOrder(Guid networkAdapterId, string[] dnsServers);
        /// <summary>
        /// The IP addresses and the subnet mask are each passed as a single string, not as arrays.
        /// </summary>
        void SetNetworkAdapterStaticIp(Guid adapterId, string ipAddresses, string subnetMask);
        string GetNetworkAdapterName(Guid adapterId);
    }
}
