/*
 * Abstract base for a supported VPN client: its name, plus a settable profile name and a flag for
 * using it.
 */
using Galrotro.Core;
using Galrotro.LogEngine;
using Galrotro.SettingsManager;

namespace Galrotro.Vpn
{
    abstract class VpnSupportedClients
    {
        internal abstract string VpnClientName { get; }
        internal abstract string VpnProfileName { get; set; }
        internal abstract bool UseVpnProfile { get; set; }
    }
}
