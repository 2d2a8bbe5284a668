using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Galrotro.Base.Contracts
    {
    /// <summary>
    /// Summary DNS, WINS and IP entries for a single NIC
    /// </summary>
    public class IpData
        {
        /// <summary>
        /// Initializes a new instance of the <see cref="IpData" /> class
        /// </summary>
        public IpData()
            {
            // PrimaryWins and SecondaryWins are left null, unlike the DNS and IPv4 fields;
            // ToString prints null as empty text.
            PrimaryDSN = string.Empty;
            SecondaryDSN = string.Empty;
            IPv4Address = string.Empty;
            PrimaryDSNv6 = string.Empty;
            SecondaryDSNv6 = string.Empty;
            }
        /// <summary>
        /// Gets or sets the primary IPv6 DNS address
        /// </summary>
        public string PrimaryDSNv6 { get; set; }
        /// <summary>
        /// Gets or sets the secondary IPv6 DNS address
        /// </summary>
        public string SecondaryDSNv6 { get; set; }
        /// <summary>
        /// Gets or sets the primary IPv4 DNS address
        /// </summary>
        public string PrimaryDSN { get; set; }

        /// <summary>
        /// Gets or sets the secondary IPv4 DNS address
        /// </summary>
        public string SecondaryDSN { get; set; }

        /// <summary>
        /// Gets or sets the primary WINS address
        /// </summary>
        public string PrimaryWins { get; set; }

        /// <summary>
        /// Gets or sets the secondary WINS address
        /// </summary>
        public string SecondaryWins { get; set; }

        /// <summary>
        /// Gets or sets the IPv4 address
        /// </summary>
        public string IPv4Address { get; set; }

        /// <summary>
        /// Gets a list of all IPv6 addresses
        /// </summary>
        public List<string> IPv6Addresses
            {
            get
                {
                // Read-only reference to a list that is never null; callers add addresses to it
                // directly.
                return this.ipv6Addresses;
                }
            }

        /// <summary>
        /// Gets or sets the NetworkInterface object this data are related to
        /// </summary>
        public NetworkInterface Nic { get; set; }

        /// <summary>
        /// Converts the object to a string by information currently availible
        /// </summary>
        /// <returns>String with current information</returns>
        public override string ToString()
            {
            // Part of the IPv6 DNS data is left out of this output, and "Wins=" follows the
            // secondary DNS without a ";" separator.
            return "DSN=" + this.PrimaryDSN + ";DSN2=" + this.SecondaryDSN + "Wins=" + this.PrimaryWins +
                ";Wins=" + this.SecondaryWins + ";IPv4Address=" + this.IPv4Address + ";IPv6Addresses=" +
                string.Join(",", this.IPv6Addresses);
            }

        /// <summary>
        /// Initialized at declaration so IPv6Addresses is never null, even before the constructor
        /// runs.
        /// </summary>
        private List<string> ipv6Addresses = new List<string>();
        }
    }
