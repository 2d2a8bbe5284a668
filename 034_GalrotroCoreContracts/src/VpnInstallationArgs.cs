/*
 * Event data that reports, for each VPN client, whether it is installed and which profile names it
 * has; every property has a public setter, so any holder of the object can fill it in or change
 * it.
 */
using System;

namespace Galrotro.Core.Contracts
{
    public class VpnInstallationArgs : EventArgs
    {
        public bool CiscoInstalled { get; set; }

        public string[] CiscoProfiles { get; set; }

        public bool CheckpointInstalled { get; set; }

        public string[] CheckpointProfiles { get; set; }

        public bool FortinetInstalled { get; set; }

        public string[] FortinetProfiles { get; set; }

        public bool CiscoAnyConnectInstalled { get; set; }

        public bool F5NetworksInstalled { get; set; }

        public bool NcpInstalled { get; set; }

        public bool SonicWallInstalled { get; set; }

        public bool NortelInstalled { get; set; }

        /// <summary>
        /// AnyConnect reports host names instead of profiles; like every array here, it stays null
        /// until assigned.
        /// </summary>
        public string[] CiscoAnyConnectHosts { get; set; }

        public string[] F5NetworksProfiles { get; set; }

        public string[] NcpProfiles { get; set; }

        public string[] SonicWallProfiles { get; set; }

        public string[] NortelProfiles { get; set; }

    	/// <summary>
    	/// Microsoft VPN has no member in VpnSupportedClientEnum.
    	/// </summary>
    	public bool MsVpnInstalled { get; set; }

        public string[] MsVpnProfiles { get; set; }
    }
}
