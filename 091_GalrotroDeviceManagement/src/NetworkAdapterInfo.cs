using Galrotro.Common;
using System;

namespace Galrotro.DeviceManagement
{
    /// <summary>
    /// Manages Network adapter information.
    /// </summary>
    internal class NetworkAdapterInfo : INetworkAdapterInfo
    {
        /// <summary>
        /// <see cref="INetworkAdapterInfo.Index"/>
        /// </summary>
        public long Index
        {
            get;
            private set;
        }

        /// <summary>
        /// <see cref="INetworkAdapterInfo.UniqueId"/>
        /// </summary>
        public Guid UniqueId
        {
            get;
            private set;
        }

        /// <summary>
        /// <see cref="NetworkAdapterInfo"/> class constructor.
        /// </summary>
        /// <param name="index">Network adapter index.</param>
        /// <param name="uniqueId">Unique Id of network adapter.</param>
        internal NetworkAdapterInfo(
            long index,
            Guid uniqueId)
        {
            // Index is the value handed to CliGetIfEntry. HandleChanges copies it onto the
            // existing adapter whose UniqueId matches.
            Index = index;
            // UniqueId is the key HandleChanges uses to match adapters between scans.
            UniqueId = uniqueId;
        }
    }
}
