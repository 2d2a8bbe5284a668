/*
 * Holds one VPN client's settings for the IVpnClient contract. The installed flag, startup flag
 * and profile list live on this object. Name, profile name and the use flag read and write through
 * the VpnSupportedClients object passed in, so setters change that shared object.
 */
using System.Collections;
using System.Collections.Generic;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.SettingsManager;

namespace Galrotro.Vpn
{
    internal class VpnClient : IVpnClient
    {
        private readonly VpnSupportedClients vpnProperties;

        /// <summary>
        /// Profiles are copied into a new ArrayList, so later changes to the source sequence do not
        /// show here. A null sequence gives an empty list.
        /// </summary>
        public VpnClient(bool isClientInstalled, IEnumerable<string> clientProfiles, VpnSupportedClients vpnProperties, bool checkOnStartup)
        {
            CheckOnStartup = checkOnStartup;
            IsClientInstalled = isClientInstalled;
            ClientProfiles = new ArrayList();

            this.vpnProperties = vpnProperties;
            if (clientProfiles != null)
            {
                foreach (var proxyHost in clientProfiles)
                {
                    ClientProfiles.Add(proxyHost);
                }
            }
        }

        /// <summary>
        /// Defaults checkOnStartup to true.
        /// </summary>
        public VpnClient(bool isClientInstalled, IEnumerable<string> clientProfiles, VpnSupportedClients vpnProperties)
            : this(isClientInstalled, clientProfiles, vpnProperties, true)
        {}

        public bool CheckOnStartup
        {
            get; 
            private set;
        }

        public string ClientName
        {
            get 
            {
                return vpnProperties.VpnClientName;
            }
        }

        public string SettingsName
        {
            get 
            {
                return vpnProperties.VpnProfileName;
            }
            // Writes straight into vpnProperties; no copy is kept here.
            set 
            {
                vpnProperties.VpnProfileName = value;     
            }
        }
      
        public bool IsClientInstalled
        {
            get; 
            set;
        }

        public bool UseClient
        {
            get
            { 
                return vpnProperties.UseVpnProfile;
            }
            set
            {
                vpnProperties.UseVpnProfile = value;
            }
        }

        public ArrayList ClientProfiles
        {
            get; 
            set;
        }
    }
}
