using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Interfaces
{
    /// <summary>
    /// This interface provides comunication with the hardware manager.
    /// </summary>
    public interface INetworkAdapterManager
        : ILinkableModule
    {
        /// <summary>
        /// Event is riased when state of <see cref="INetworkAdapterManager"/> has been changed.
        /// </summary>
        event EventHandler<NetworkAdapterManagerEventArgs> Changed;

        /// <summary>
        /// Starts updating the network adapter list.
        /// </summary>
        /// <param name="millisecondsTimeout">The timeout in milliseconds.</param>
        void StartUpdatingNetworkAdapterList(int millisecondsTimeout);

        /// <summary>
        /// Stops updating the network adapter list.
        /// </summary>
        void StopUpdatingNetworkAdapterList();

        /// <summary>
        /// Forces an update of the network adapter list.
        /// </summary>
        void ForceNetworkAdapterListUpdate();

        /// <summary>
        /// Retrieves LAN network adapters.
        /// </summary>
        void GetLanAdapters(IList<INetworkAdapter> lanAdapters);


        /// <summary>
        /// Retrieves WLAN network adapters.
        /// </summary>
        void GetWlanAdapters(IList<INetworkAdapter> wlanAdapters);

        /// <summary>
        /// Gets the adapter.
        /// </summary>
        /// <param name="adapterUniqueId">The adapter's unique identifier.</param>
        INetworkAdapter GetAdapter(Guid adapterUniqueId);
    }
}
