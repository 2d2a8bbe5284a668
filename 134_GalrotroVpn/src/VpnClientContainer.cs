/*
 * Keeps a list of VPN clients in which each ClientName appears at most once, with a newer client
 * replacing the older one of the same name. It also holds delegates for calling, disconnecting and
 * checking a client, for callers to set.
 */
using System.Collections.Generic;
using Galrotro.Core.Contracts;

namespace Galrotro.Vpn
{
    class VpnClientContainer
    {
        public List<IVpnClient> ClientList { get; private set; }
        public VpnHandler.ClientToCall ClientDelegate { get; set; }
        internal VpnHandler.ClientToDisconnect DisconnectDelegate { get; set; }
        public VpnHandler.ClientToCheck CheckConnectionDelegate { get; set; }

        public void Add(IVpnClient vpnClient)
        {
            if (vpnClient == null)
                return;

            // The list is created on the first non-null add. On later adds, only the first entry
            // with the same name is removed, and the break leaves the foreach before the list
            // changes under it.
            if (ClientList == null)
                ClientList = new List<IVpnClient>();
            else
            {
                foreach (IVpnClient item in ClientList)
                {
                    if (item.ClientName == vpnClient.ClientName)
                    {
                        ClientList.Remove(item);
                        break;
                    }
                }
            }

            ClientList.Add(vpnClient);
        }
    }
}
