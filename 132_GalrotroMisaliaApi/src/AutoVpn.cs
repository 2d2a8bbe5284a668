namespace Galrotro.MisaliaApi {
    /// <summary>
    /// Represents the AutoVPN configuration.
    /// </summary>
    public class AutoVpn : Contracts.IAutoVpn {
        /// <summary>
        /// Retrieves the status of the other WLANs.
        /// </summary>
        /// <value>true: Other WLANs will use VPN; false: Will not.</value>
        public bool OtherWlan {
            // Each flag is stored independently; nothing here stops contradictory combinations
            // such as WWAN false with VpnGlobal true.
            get;
            set;
        }

        /// <summary>
        /// Retrieves the status of the preferred WLAN SSIDs.
        /// </summary>
        /// <value>true: Preferred WLAN SSIDs will use VPN; false: Will not.</value>
        public bool PreferredWlan {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the status of the VPN during AutoVPN.
        /// </summary>
        /// <value>true: AutoVpn for every service, false: For new WWAN connections only.</value>
        public bool VpnGlobal {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the status of WebSessions during AutoVPN.
        /// </summary>
        /// <value>true: AutoVpn for every new WLAN, false: For new WWAN connections only.</value>
        public bool WebSessions {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the status of the WWAN connections during AutoVPN.
        /// </summary>
        /// <value>true: AutoVpn for every new WWAN , false: For new UMTS connections only.</value>
        
        public bool WWAN {
            get;
            set;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        public override string ToString() {
            // Returns a fixed placeholder, so logging this configuration shows none of its flags.
            return "TBD";
        }
    }
}
