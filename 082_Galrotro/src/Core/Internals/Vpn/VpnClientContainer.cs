namespace Galrotro.Core.Internals.Vpn
{
    using System.Collections.Generic;

    using Galrotro.Core.Contracts;
    using Galrotro.LogEngine;

    /// <summary>
    /// Container class that keeps a list of IVpnClient and store settings.
    /// </summary>
    internal class VpnClientContainer
    {
        /// <summary>
        /// Gets the list of IVpnClient objects.
        /// </summary>
        internal List<IVpnClient> ClientList
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the delegate used to connect to a vpn client.
        /// </summary>
        internal VpnHandler.ClientToCall ClientDelegate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the delegate used to disconnect from a vpn client.
        /// </summary>
        internal VpnHandler.ClientToDisconnect DisconnectDelegate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the delegate used to check the Vpn status.
        /// </summary>
        internal VpnHandler.ClientToCheck CheckConnectionDelegate
        {
            get;
            set;
        }

        /// <summary>
        /// Adds a vpn client.
        /// </summary>
        /// <param name="vpnClient">The vpn client that implements IVpnClient.</param>
        internal void Add(IVpnClient vpnClient)
        {
            if (null == vpnClient)
            {
                return;
            }

            // ClientList stays null until the first Add, so readers must allow for null.
            if (null == this.ClientList)
            {
                this.ClientList = new List<IVpnClient>();
            }
            else
            {
                foreach (IVpnClient client in this.ClientList)
                {
                    if (client.ClientName == vpnClient.ClientName)
                    {
                        // Updates an existing client.
                        this.ClientList.Remove(client);
                        // Breaking right after Remove keeps the foreach from continuing over the
                        // modified list, which would throw; only the first match is replaced.
                        break;
                    }
                }
            }

            this.ClientList.Add(vpnClient);
        }
    }
}
