/*
 * Describes one mobile data connection profile: account type, APN, user and password, IPv4 and
 * IPv6 addresses, DNS and WINS servers, authentication flags and the networks it may use. Profiles
 * reach the service through IConnectionServices.SetWWANProfile and AddMobileProfiles. The
 * constructor fills every string with an empty value, so a new profile has no null text. ManualDNS
 * and ManualDNSv6 are derived from the DNS fields instead of being stored. IsEqual compares
 * connection settings field by field, and ToString builds a single log line in which the password
 * is masked.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Galrotro.Data
{
    /// <summary>
    /// Under XmlSerializer the members marked XmlAttribute become attributes; ConnectionBehaviour,
    /// IpAddress, Ipv6Address, WINS, WINS2, Security, the three flags and Network become child
    /// elements. Browsable(false) hides a member from property grids.
    /// </summary>
    [Serializable, ClassInterface(ClassInterfaceType.AutoDispatch)]
    public sealed class WWANProfile
    {
        /// <summary>
        /// Defaults to Unknown; IsEqual does not compare it.
        /// </summary>
        private AccountType account;
        [XmlAttribute("Account")]
        public AccountType Account
        {
            get { return this.account; }
            set { this.account = value; }
        }

        private string apn;
        /// <summary>
        /// Access point name
        /// </summary>
        [XmlAttribute("Apn")]
        public string APN
        {
            get { return this.apn; }
            set { this.apn = value; }
        }

        private ConnectionBehaviour connectionBehaviour;
        [Browsable(false)]
        public ConnectionBehaviour ConnectionBehaviour
        {
            get { return this.connectionBehaviour; }
            set { this.connectionBehaviour = value; }
        }

        private string homeOP;
        /// <summary>
        /// Numeric network operator code
        /// </summary>
        [XmlAttribute("HomeOP")]
        [Browsable(false)]
        public string HomeOP
        {
            get { return this.homeOP; }
            set { this.homeOP = value; }
        }

        private string ipAddress;
        public string IpAddress
        {
            get { return this.ipAddress; }
            set { this.ipAddress = value; }
        }

        private string ipv6Address;
        public string Ipv6Address
        {
            get { return this.ipv6Address; }
            set { this.ipv6Address = value; }
        }

        private string name;
        /// <summary>
        /// Display name for the profile
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// ToString prints *** in place of this value whenever it is non-empty.
        /// </summary>
        private string pass;
        /// <summary>
        /// Account's password
        /// </summary>
        [XmlAttribute("Pass")]
        public string Pass
        {
            get { return this.pass; }
            set { this.pass = value; }
        }

        private string dns;
        /// <summary>
        /// DNS IP address
        /// </summary>
        [XmlAttribute("DNS")]
        public string DNS
        {
            get { return this.dns; }
            set { this.dns = value; }
        }

        private string dnsv6;
        /// <summary>
        /// DNS IP address
        /// </summary>
        [XmlAttribute("DNSv6")]
        public string DNSv6
        {
            get { return this.dnsv6; }
            set { this.dnsv6 = value; }
        }

        private string wins;
        /// <summary>
        /// WINS IP address
        /// </summary>
        public string WINS
        {
            get { return this.wins; }
            set { this.wins = value; }
        }

        private string dns2;
        /// <summary>
        /// Secondary DNS IP address
        /// </summary>
        [XmlAttribute("DNS2")]
        public string DNS2
        {
            get { return this.dns2; }
            set { this.dns2 = value; }
        }

        private string dns2v6;
        /// <summary>
        /// Secondary DNS IP address
        /// </summary>
        [XmlAttribute("DNS2v6")]
        public string DNS2v6
        {
            get { return this.dns2v6; }
            set { this.dns2v6 = value; }
        }

        private string wins2;
        /// <summary>
        /// Secondary WINS IP address
        /// </summary>
        [Browsable(false)]
        public string WINS2
        {
            get { return this.wins2; }
            set { this.wins2 = value; }
        }

        private Security security;
        /// <summary>
        /// Authentication security level
        /// </summary>
        public Security Security
        {
            get { return this.security; }
            set { this.security = value; }
        }

        private bool requestAuthentDetails;
        public bool RequestAuthentDetails
        {
            get { return this.requestAuthentDetails; }
            set { this.requestAuthentDetails = value; }
        }

        private bool useAuthentication;
        /// <summary>
        /// Use the user name and password
        /// </summary>
        public bool UseAuthentication
        {
            get { return this.useAuthentication; }
            set { this.useAuthentication = value; }
        }

        private bool rememberPassword;
        /// <summary>
        /// Save the password to use with dail-up for the future
        /// </summary>
        public bool RememberPassword
        {
            get { return this.rememberPassword; }
            set { this.rememberPassword = value; }
        }

        /// <summary>
        /// Exposed as Network, which is also its XML element name; defaults to AllNetworks.
        /// </summary>
        private Allowed networkAllowed;
        /// <summary>
        /// Networks used for connection
        /// </summary>
        public Allowed Network
        {
            get { return this.networkAllowed; }
            set { this.networkAllowed = value; }
        }

        private int sortOrder;
        /// <summary>
        /// Serialized as the attribute named I; ToString prints it first, but IsEqual ignores it.
        /// </summary>
        [XmlAttribute("I")]
        [Browsable(false)]
        public int SortOrder
        {
            get { return this.sortOrder; }
            set { this.sortOrder = value; }
        }

        private string user;
        /// <summary>
        /// User name for the connection
        /// </summary>
        [XmlAttribute("User")]
        public string User
        {
            get { return this.user; }
            set { this.user = value; }
        }

        /// <summary>
        /// True when either IPv4 DNS field holds text: a non-empty DNS2 alone gives true, while
        /// both null or empty give false. It is computed on each read and never serialized.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool ManualDNS
        {
            get
            {
                if (String.IsNullOrEmpty(this.DNS) && String.IsNullOrEmpty(this.DNS2))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Same test as ManualDNS, applied to DNSv6 and DNS2v6.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public bool ManualDNSv6
        {
            get
            {
                if (String.IsNullOrEmpty(this.DNSv6) && String.IsNullOrEmpty(this.DNS2v6))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Defaults: Manual connection behaviour, AllNetworks, Security.None, all three flags false
        /// and every string empty; SortOrder keeps 0 because it is not assigned.
        /// </summary>
        public WWANProfile()
        {
            this.Account = AccountType.Unknown;
            this.APN = String.Empty;
            this.ConnectionBehaviour = ConnectionBehaviour.Manual;
            this.DNS = String.Empty;
            this.DNS2 = String.Empty;
            this.DNSv6 = String.Empty;
            this.DNS2v6 = String.Empty;
            this.HomeOP = String.Empty;
            this.IpAddress = String.Empty;
            this.Ipv6Address = String.Empty;
            this.Name = String.Empty;
            // Writing the backing fields directly has the same effect as the plain setters used
            // around it.
            this.user = string.Empty;
            this.pass = string.Empty;
            this.WINS = string.Empty;
            this.WINS2 = string.Empty;
            this.Security = Security.None;
            this.RequestAuthentDetails = false;
            this.UseAuthentication = false;
            this.RememberPassword = false;
            this.Network = Allowed.AllNetworks;
        }

        /// <summary>
        /// Compares content, not identity. Account, Name and SortOrder are left out, so two
        /// profiles that differ only in display name or order count as equal. Strings use
        /// case-sensitive ordinal ==, so a null field and an empty one differ. The ManualDNS terms
        /// always agree once the DNS terms match. A null p throws NullReferenceException at the
        /// first access.
        /// </summary>
        public bool IsEqual(WWANProfile p)
        {
            return this.APN == p.APN
                && this.ConnectionBehaviour == p.ConnectionBehaviour
                && this.DNS == p.DNS
                && this.DNS2 == p.DNS2
                && this.DNSv6 == p.DNSv6
                && this.DNS2v6 == p.DNS2v6
                && this.HomeOP == p.HomeOP
                && this.IpAddress == p.IpAddress
                && this.Ipv6Address == p.Ipv6Address
                && this.ManualDNS == p.ManualDNS
                && this.ManualDNSv6 == p.ManualDNSv6
                && this.Network == p.Network
                && this.Pass == p.Pass
                && this.RememberPassword == p.RememberPassword
                && this.RequestAuthentDetails == p.RequestAuthentDetails
                && this.Security == p.Security
                && this.UseAuthentication == p.UseAuthentication
                && this.User == p.User
                && this.WINS == p.WINS
                && this.WINS2 == p.WINS2;
        }

        /// <summary>
        /// Builds a one-line diagnostic such as WWANProfile (2) Acc=Contract;HomeOp=...;User=u(***)
        /// APN=..., where empty parentheses mean no password. Account and Security are printed with
        /// Enum.ToString, and for values that have several names in those enums .NET does not
        /// specify which name appears; a Security value with no single name prints as a
        /// comma-separated flag list.
        /// </summary>
        public override string ToString()
        {
            string ret = "WWANProfile ("
                + this.SortOrder.ToString()
                + ") Acc="
                + this.Account.ToString()
                + ";HomeOp="
                + this.HomeOP
                + ";Name="
                + this.Name
                + ";User="
                + this.User
                + "("
                + (string.IsNullOrEmpty(this.Pass) ? string.Empty : "***")
                + ") APN="
                + this.APN
                + ";CB="
                + this.ConnectionBehaviour.ToString()
                + ";Sec="
                + this.Security.ToString()
                + ";ReqAuth="
                + this.RequestAuthentDetails.ToString()
                + ";UseAuth="
                + this.UseAuthentication.ToString()
                + ";RemPwd="
                + this.RememberPassword.ToString();
            // Collects only the address fields that are not empty, in a fixed order (DNS, DNS2,
            // DNSv6, DNS2v6, WINS, WINS2, IP, IPv6), each one prefixed with a semicolon; with only
            // DNS2 and IpAddress set the result is ;DNS2=x;IP=y.
            string ip = string.Empty;
            if (!(string.IsNullOrEmpty(this.DNS)))
            {
                ip += ";DNS="
                    + this.DNS;
            }
            if (!(string.IsNullOrEmpty(this.DNS2)))
            {
                ip += ";DNS2="
                    + this.DNS2;
            }
            if (!(string.IsNullOrEmpty(this.DNSv6)))
            {
                ip += ";DNSv6="
                    + this.DNSv6;
            }
            if (!(string.IsNullOrEmpty(this.DNS2v6)))
            {
                ip += ";DNS2v6="
                    + this.DNS2v6;
            }
            if (!(string.IsNullOrEmpty(this.WINS)))
            {
                ip += ";WINS="
                    + this.WINS;
            }
            if (!(string.IsNullOrEmpty(this.WINS2)))
            {
                ip += ";WINS2="
                    + this.WINS2;
            }
            if (!(string.IsNullOrEmpty(this.IpAddress)))
            {
                ip += ";IP="
                    + this.IpAddress;
            }
            if (!(string.IsNullOrEmpty(this.Ipv6Address)))
            {
                ip += ";IPv6="
                    + this.Ipv6Address;
            }
            if (!(string.IsNullOrEmpty(ip))) { ret += ip; }
            return ret;
        }
    }
}
