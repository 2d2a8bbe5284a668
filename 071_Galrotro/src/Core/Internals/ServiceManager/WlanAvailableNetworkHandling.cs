/*
 * Facade over AlwaysBestConnected that exposes its WLAN connection list and change notification
 * through IL2WlanAvailableNetworkHandling. It holds no state of its own besides that reference,
 * which the constructor requires to be non-null.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
    using System;
    using System.Collections.Generic;

    using Galrotro.Core.Contracts;

    internal class WlanAvailableNetworkHandling : IL2WlanAvailableNetworkHandling
    {
        private readonly AlwaysBestConnected alwaysBestConnected;
        
        /// <summary>
        /// Add and remove forward straight to the underlying event, so handlers are stored and
        /// invoked by AlwaysBestConnected.
        /// </summary>
        public event Action<ICollection<IL2WlanConnection>> WlanConnectionsChanged
        {
            add
            {
                this.alwaysBestConnected.WlanConnectionsChanged += value;
            }
            remove
            {
                this.alwaysBestConnected.WlanConnectionsChanged -= value;
            }
        }

        /// <summary>
        /// Returns whatever list AlwaysBestConnected produces.
        /// </summary>
        public IList<IL2WlanConnection> GetWlanConnections()
        {
            return alwaysBestConnected.GetWlanConnections();
        }

        internal WlanAvailableNetworkHandling(AlwaysBestConnected alwaysBestConnected)
        {
            if (alwaysBestConnected == null)
            {
                throw new ArgumentNullException("alwaysBestConnected");
            }

            this.alwaysBestConnected = alwaysBestConnected;
        }
    }
}
