using System;
using System.Linq;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// represents a WWAN connection object which can exist without being attached to a device. Just Guid Key and ProfileType available
    /// </summary>
    public interface IL2WwanConnection : IL2Connection
    {
        /// <summary>
        /// if not null user has decided to open a new LA or to use WEB.
        /// Because this information is not from this Id2 object this information is passed as extra argument in L2_MobileDeviceAbcPromptNecessary event from methods like:
        /// - ApplyConnectionProfiles()
        /// - ApplySelectedItems()
        /// - ApplyPendingConnectionRequests()
        /// </summary>
        bool? IsWebSession { get; }
    }
} // Galrotro.Core.Contracts
