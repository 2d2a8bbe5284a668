using System;
using System.Runtime.CompilerServices;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Bit mask Context type
    /// </summary>
    [Flags]
    public enum ContextType
    {
        /// <summary>
        /// Unknown context
        /// </summary>
        Unknown     = 0,
        /// <summary>
        /// IPv4 context
        /// </summary>
        Ipv4        = 1,
        /// <summary>
        /// IPv6 context
        /// </summary>
        Ipv6        = 2,
        /// <summary>
        /// IPv4 & IPv6 context
        /// </summary>
        Ipv4v6      = 4,
    }
}
