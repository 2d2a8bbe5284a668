/*
 * Reports IP status and two IPv6 enabled flags. IsValidGlobalIpv6Address checks an address given
 * as text, and allowEmpty is passed in by the caller.
 */
using System.Collections.Generic;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface IIpConnection
    {
        MisaliaIpStatus Ip { get; }
        bool AbcIp6Enabled { get; }
        bool GuiIp6Enabled { get; }
        List<string> AutoCurrentIp6Addresses { get; }
        string ManualCurrentIp6Address { get; }
        IPv6AddressValidity IsValidGlobalIpv6Address(string ip6String, bool allowEmpty);
    }
}
