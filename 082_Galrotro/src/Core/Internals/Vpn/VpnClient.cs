namespace Galrotro.Core.Internals.Vpn
{
    using System.Collections;
    using System.Collections.Generic;
    using Galrotro.Core.Contracts;

    using Galrotro.LogEngine;

    /// <summary>
    /// Wrapper class that implements IVpnClient for repesenting a concrete Vpn client (Fortinet and other ).
    /// </summary>
    internal class VpnClient : IVpnClient
    {
        /// <summary>
        /// Class that keep the Vpn client properties : IsInstalled, ClientName and so on.
        /// </summary>
        private readonly VpnSupportedClients vpnProperties;
        
        /// <summary>
        /// Initializes a new instance of the VpnClient class.
        /// </summary>
        /// <param name="isClientInstalled">The indicator corresponding to the client's availability.</param>
        /// <param name="clientProfiles">The list of the available client profiles.</param>
        /// <param name="vpnProperties">The properties of the client : state, name and so on.</param>
        /// <param name="checkOnStartup">The checkOnStartup indicator.</param>
        internal VpnClient(bool isClientInstalled, IEnumerable<string> clientProfiles, VpnSupportedClients vpnProperties, bool checkOnStartup)
        {
            // CheckOnStartup is stored but is not read anywhere in this class.
            this.CheckOnStartup = checkOnStartup;
            this.IsClientInstalled = isClientInstalled;

            // Profiles are copied, so later changes to the source sequence do not show here; null
            // gives an empty list.
            this.ClientProfiles = new ArrayList();
            this.vpnProperties = vpnProperties;

            if (null != clientProfiles)
            {
                foreach (var s in clientProfiles)
                {
                    this.ClientProfiles.Add(s);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the VpnClient class.
        /// </summary>
        /// <param name="isClientInstalled">The indicator corresponding to the client's availability.</param>
        /// <param name="clientProfiles">The list of the available client profiles.</param>
        /// <param name="vpnProperties">The properties of the client : state, name and so on.</param>
        internal VpnClient(bool isClientInstalled, IEnumerable<string> clientProfiles, VpnSupportedClients vpnProperties)  : this(isClientInstalled, clientProfiles, vpnProperties, true) { }

        private bool CheckOnStartup { get; set; }

        /// <summary>
        /// Gets the client's name.
        /// </summary>
        public string ClientName
        {
            // Name and profile settings come from the shared VpnSupportedClients object, so
            // setters here write straight into it.
            get { return this.vpnProperties.VpnClientName; }
        }

        /// <summary>
        /// Gets or sets the client's settings name.
        /// </summary>
        public string SettingsName
        {
            get { return this.vpnProperties.VpnProfileName; }
            set { this.vpnProperties.VpnProfileName = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the client is installed or not.
        /// </summary>
        public bool IsClientInstalled
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the client is used or not.
        /// </summary>
        public bool UseClient
        {
            get { return this.vpnProperties.UseVpnProfile; }
            set { this.vpnProperties.UseVpnProfile = value; }
        }

        /// <summary>
        /// Gets the list of the available client's profiles.
        /// </summary>
        public ArrayList ClientProfiles { get; private set; }
    }
}
