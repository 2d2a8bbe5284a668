/*
 * Declares three IP-related enums: PDP context types as single bits, IP version support, and IPv6
 * address validity results. In IP version support, IPv4IPv6 is 3, the sum of IPv4Only 1 and
 * IPv6Only 2.
 */
using System;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    [Flags]
    public enum PdpType
    {
        Unknown = 0,
        Ipv4 = 1,
        Ppp = 2,
        Ipv6 = 4,
        Ipv4v6 = 8,
    }

    [Flags]
    public enum IPVersionSupport
    {
        Unknown = 0,
        IPv4Only = 1,
        IPv6Only = 2,
        IPv4IPv6 = 3,
        CheckError = 4,

        // Names the core uses
        None = Unknown,
        IPv4Supported = IPv4Only,
        IPv6Supported = IPv6Only,
        BothStackSupported = IPv4IPv6,
        NotSupported = CheckError,
    }

    /// <summary>
    /// Valid is 0, and CheckError, 3, has the same bits as InvalidType and InvalidValue combined.
    /// </summary>
    [Flags]
    public enum IPv6AddressValidity
    {
        Valid = 0,
        InvalidType = 1,
        InvalidValue = 2,
        CheckError = 3,
        Unknown = 4,

        // Names the core uses (InvalidFormat: not a global address, 2000::/3)
        InvalidFormat = InvalidType,
        Empty = InvalidValue,
    }
} // Galrotro.Core.Contracts
