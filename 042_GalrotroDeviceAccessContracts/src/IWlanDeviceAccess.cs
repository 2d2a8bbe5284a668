using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Contracts {
    /// <summary>
    /// Provides device WLAN information and WLAN device event handling.
    /// </summary>
    /// <remarks>
    /// Depending on platform Linux or MS Windows (x86, HDM) new interfaces
    /// or the signatures of functions in this interface may need to be added / changed to fit any changes on platform specific
    /// device APIs.
    /// </remarks>
    public interface IWlanDeviceAccess : ILinkableModule {
        /// <summary>
        /// A WLAN device access event happened.
        /// </summary>
        event EventHandler<WlanDeviceAccessEventArgs> Changed;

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
