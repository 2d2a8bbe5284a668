using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Contracts {
    /// <summary>
    /// Provides device LAN information and LAN device event handling.
    /// </summary>
    /// <remarks>
    /// Depending on platform Linux or MS Windows (x86, HDM) new interfaces
    /// or the signatures of functions in this interface may need to be added / changed to fit any changes on platform specific
    /// device APIs.
    /// </remarks>
    public interface ILanDeviceAccess : ILinkableModule {
        /// <summary>
        /// A LAN device access event happened.
        /// </summary>
        event EventHandler<LanDeviceAccessEventArgs> Changed;

        /// <summary>
        /// Gets all network adapters.
        /// </summary>
        void GetAdapters(IList<INetworkAdapter> adapters);

        /// <summary>
        /// Gets the network adapter with the given unique ID.
        /// </summary>
        INetworkAdapter GetAdapter(Guid adapterUniqueId);
    }
}
