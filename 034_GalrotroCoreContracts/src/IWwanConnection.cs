using System;
using Galrotro.Core.Contracts;
using Galrotro.Platform;
using Galrotro.Base;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// WWAN connection interface
    /// </summary>
    [CLSCompliant(false)]
    public interface IWwanConnection : IConnection
    {
        /// <summary>
        /// Determine if we are using a web session
        /// This is not something we pass through from the DA but
        /// rather a cache necessary to determine http vs https traffic
        /// which is used when the user walks up to a misalia hotspot
        /// and the device is in another mode.  this is allowed
        /// when validating the connection
        /// </summary>
        bool? IsWebSession { get; }
        
    }
}
