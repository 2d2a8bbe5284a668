/*
 * Tracks the IP configuration of the adapter whose GUID equals the session's and decides which IP
 * versions the session's connection supports. PostConnect first polls IsNetworkDataLoded: each try
 * finds the adapter and reads its first unicast, DNS and DHCP address per family, and the polling
 * succeeds once the IPv4 unicast and DNS pair is valid. It then lets NetConnectivity poll the
 * operating system's flags, and finally writes IPVersionSupport on the session's Connection. A
 * family counts as supported when its addresses are valid and NetConnectivity agrees, or when
 * there is no NetConnectivity, as on XP.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;
using NETWORKLIST;
using Galrotro.Common;

namespace Galrotro.Core.Internals.ServiceManager
{
    /// <summary>
    /// Handles internal network properties of a <see cref="Session"/> and processes network properties of <see cref="Session"/>
    /// Populates <see cref="IPVersionSupport"/> of the <see cref="SessionConnection">parent <see cref="Session"/> </see>
    /// Contains an instance of <see cref="NetConnectivity"/>
    /// </summary>
    internal class SessionNetworkInfo
    {
        #region //////////////////////////////////////// fields

        private static readonly Logger
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.SessEth, "*Ses Net*");

        // accessibil. via Session property
        private Session session;
        // connectivity info from operating system
        private NetConnectivity netConnectivity;

        // network interface card with Session.Guid as Id
        protected NetworkInterface nic;
        // no of nic; set in NicIndex property
        protected uint nicIndex;

        // valid unicast IP addresses to handle wimax connections
        // v4
        protected IPAddress ipv4AdrUniCast;
        // v6
        protected IPAddress ipv6AdrUniCast;


        // valid dns server IP addresses incl. .0 for wimax connections
        // v4
        protected IPAddress ipv4AdrDNS;
        // v6
        protected IPAddress ipv6AdrDNS;

        // valid dhcp server IP addresses incl. .0 for wimax connections
        protected IPAddress ipv4AdrDHCP;
        /// <summary>
        /// DHCP server addresses are read with the others but only appear in log text; no check
        /// uses them.
        /// </summary>
        protected IPAddress ipv6AdrDHCP;

        #endregion //////////////////////////////////////// fields

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="session"></param>
        internal SessionNetworkInfo(Session session)
        {
            // The constructor writes to session.Connection straight away, so a null session is
            // refused first.
            if (session == null)
            {
                throw new ArgumentNullException("parent");
            }
            this.session = session;
            // NetConnectivity exists only after XP. A null netConnectivity makes
            // CheckConnectivityIPv4 and CheckConnectivityIPv6 answer true, so on XP support
            // follows the addresses alone.
            if (OsVersionHandler.IsGreaterThanXp())
            {
                netConnectivity = new NetConnectivity(this.session);
            }
            else
            {
                netConnectivity = null;
            }
            // The address fields start as null, so AreIPAddressesValid rejects them until
            // ReadIPAddresses has run.
            nic = null;
            nicIndex = 0;
            ipv4AdrUniCast = null;
            ipv4AdrDNS = null;
            ipv4AdrDHCP = null;
            ipv6AdrUniCast = null;
            ipv6AdrDNS = null;
            ipv6AdrDHCP = null;
            // None marks "not yet determined"; IsNetworkDataLoded(int) changes it to NotSupported
            // on failure, and SetUpIPVersionSupport changes it to a supported value.
            this.session.Connection.IPVersionSupport = IPVersionSupport.None;
        }
        /// <summary>
        /// releases the session and connectivity references
        /// </summary>
        internal void Deinitialize()
        {
            // Afterwards the Session property falls back to SessionManager.nullSession, and
            // SetUpConnectivity does nothing because netConnectivity is null.
            session = null;
            netConnectivity = null;
            logger.Log(TraceLevel.Info,
                "Deinitialize(): return;");
        }
        private Session Session
        {
            get
            {
                // Lets logging and GUID lookups after Deinitialize use a placeholder session
                // instead of null.
                return (session != null) ? session : SessionManager.nullSession;
            }
        }
        /// <summary>
        /// gets the network interface card matching the guid of parent <see cref="Session"/>
        /// </summary>
        /// <seealso cref="RefreshNetworkInterface"/>
        internal NetworkInterface NIC
        {
            get { return nic; }
        }

        /// <summary>
        /// gets the network interface index
        /// </summary>
        internal uint NicIndex
        {
            get
            {
                // A nonzero index is cached and returned as is, even if a later
                // RefreshNetworkInterface picks another interface object; zero means not yet
                // found, and each call retries.
                if (nicIndex != 0)
                {
                    return nicIndex;
                }
                if (nic == null)
                {
                    return 0;
                }
                // The index is taken from the IPv4 properties, so an adapter without them reports
                // 0.
                IPInterfaceProperties ip = nic.GetIPProperties();
                if (ip == null)
                {
                    return 0;
                }
                IPv4InterfaceProperties ipv4 = ip.GetIPv4Properties();
                if (ipv4 == null)
                {
                    return 0;
                }
                nicIndex = (uint)ipv4.Index;
                logger.Log(TraceLevel.Info,
                    "NetworkAdapterIndex =  {0} ({1})",
                    nicIndex, Session.Name);
                return nicIndex;
            }
        }


        /// <summary>
        /// gets a unicast IPv4 access point
        /// </summary>
        internal IPAddress IPv4AdrUniCast
        {
            get { return ipv4AdrUniCast; }
        }
        /// <summary>
        /// gets a DNS server IPv4 access point
        /// </summary>
        internal IPAddress IPv4AdrDNS
        {
            get { return ipv4AdrDNS; }
        }
        /// <summary>
        /// process operations directly after Connect on the connection adapater
        /// </summary>
        /// <seealso cref="BasicConnection.PostConnect">BasicConnection.PostConnect</seealso>
        internal bool PostConnect()
        {
            // Up to 20 tries, 500 ms apart (at most about 9.5 s), for a valid IPv4 unicast and DNS
            // address. On failure IPVersionSupport is already NotSupported and connectivity is not
            // polled.
            if (!IsNetworkDataLoded(20))
            {
                logger.Log(TraceLevel.Info,
                    "PostConnect(): return => false: " + this.ToString());
                return false;
            }
            // Connectivity is polled only after addresses have loaded, up to 40 times (about 19.5
            // s). It must come before SetUpIPVersionSupport, which reads the stored flags.
            SetUpConnectivity(40); // on connection data sucessfully loaded
            SetUpIPVersionSupport();
            logger.Log(TraceLevel.Info,
                "PostConnect(): return => true: " + this.ToString());
            return true;
        }

        /// <summary>
        /// Reads and sets the current <see cref="NetConnectivity">connectivity</see>
        /// </summary>
        /// <param name="loops">no of attempts</param>
        internal void SetUpConnectivity(int loops)
        {
            if (netConnectivity != null)
            {
                netConnectivity.SetUpConnectivity(loops);
            }
        }

        /// <summary>
        /// Initializes a <see cref="NetworkInterface"/> based on an existing system <see cref="NetworkInterface">NIC</see>.
        /// </summary>
        /// <seealso cref="NIC"/>
        protected bool RefreshNetworkInterface()
        {
            NetworkInterface[] niAll = NetworkInterface.GetAllNetworkInterfaces();
            if (niAll == null)
            {
                logger.Log(TraceLevel.Info,
                    "RefreshNetworkInterface(): return => error: niAll == null");
                return false;
            }
            // note: wimax network adapters contain an Id that is NetworkInterfaceType independent!!!
            for (int i = 0; i < niAll.Length; i++)
            {
                // Interface Ids are parsed as GUIDs to compare with the session GUID. An Id that
                // is not a GUID makes the Guid constructor throw, which IsNetworkDataLoded catches
                // and counts as a failed try.
                Guid guid = new Guid(niAll[i].Id);
                if (guid.Equals(Session.Guid))
                {
                    // When no interface matches, nic keeps its earlier value and false is
                    // returned.
                    nic = niAll[i];
                    logger.Log(TraceLevel.Info,
                        "RefreshNetworkInterface(): return => success");
                    return true;
                }
            }
            logger.Log(TraceLevel.Info,
                "RefreshNetworkInterface(): return => error: nic not found; guid = " + Session.Guid.ToString());
            return false;
        }

        /// <seealso cref="PostConnect"/>
        internal void CheckConnectivity()
        {
            // Rechecks support from the addresses and flags already stored; it neither rereads
            // addresses nor polls the operating system.
            SetUpIPVersionSupport();
        }

        /// <seealso cref="PostConnect"/>
        /// <seealso cref="CheckConnectivity"/>
        private void SetUpIPVersionSupport()
        {
            // IPv4 and IPv6 together give BothStackSupported, IPv4 alone gives IPv4Supported, and
            // IPv6 alone gives IPv6Supported. If neither family holds, the earlier value (None or
            // NotSupported) is left unchanged.
            if (DoesHaveConnectivityToIPv4())
            {
                if (DoesHaveConnectivityToIPv6())
                {
                    session.Connection.IPVersionSupport = IPVersionSupport.BothStackSupported;
                }
                else
                {
                    session.Connection.IPVersionSupport = IPVersionSupport.IPv4Supported;
                }
            }
            else if (DoesHaveConnectivityToIPv6())
            {
                session.Connection.IPVersionSupport = IPVersionSupport.IPv6Supported;
            }
        }
        private bool CheckConnectivityIPv6()
        {
            // Without NetConnectivity, as on XP, the operating-system check is treated as passed.
            return (netConnectivity == null) ? true : netConnectivity.CheckConnectivityIPv6();
        }
        private bool CheckConnectivityIPv4()
        {
            return (netConnectivity == null) ? true : netConnectivity.CheckConnectivityIPv4();
        }

        private bool DoesHaveConnectivityToIPv6()
        {
            // Addresses are tested first, so the connectivity flags are consulted only for a
            // family that has a usable unicast and DNS address.
            bool ret = AreIPAddressesValid(ipv6AdrUniCast, ipv6AdrDNS);
            if (!ret)
            {
                return false;
            }
            return CheckConnectivityIPv6();
        }
        private bool DoesHaveConnectivityToIPv4()
        {
            bool ret = AreIPAddressesValid(ipv4AdrUniCast, ipv4AdrDNS);
            if (!ret)
            {
                return false;
            }
            return CheckConnectivityIPv4();
        }
        private bool AreIPAddressesValid(IPAddress ipAdr1, IPAddress ipAdr2)
        {
            if ((ipAdr1 != null) && (ipAdr2 != null))
            {
                // any,noip: 0.0.0.0, loopback: 127.0.0.1
                IPAddress noIp = new IPAddress(0);
                if (!ipAdr1.Equals(IPAddress.Any) &&
                    !ipAdr2.Equals(IPAddress.Any) &&
                    !IPAddress.IsLoopback(ipAdr1) &&
                    !IPAddress.IsLoopback(ipAdr2) &&
                    !Object.Equals(ipAdr1, noIp) &&
                    !Object.Equals(ipAdr2, noIp))
                {
                    return true;
                }

                logger.Log(TraceLevel.Info,
                    "AreIPAddressesValid ({0}, {1})",
                    ipAdr1.ToString(), ipAdr2.ToString());
            }
            return false;
        }

        /// <summary>
        /// tries to determine if network data are loaded
        /// </summary>
        /// <param name="loops"></param>
        /// <returns></returns>
        internal bool IsNetworkDataLoded(int loops)
        {
            string preLog = "IsNetworkDataLoded(" + loops.ToString() + "): return => ";
            int l = 1;

            // try for the given number of loops to get a feasible network configuration
            while (true)
            {
                // Each try rereads the interface list and the addresses, so a configuration that
                // arrives late is picked up on a later try.
                if (IsNetworkDataLoded())
                {
                    logger.Log(TraceLevel.Info,
                        preLog + "success({0}): " + IPAddressesToString(),
                        l.ToString());
                    return true;
                }
                // Counting works as in NetConnectivity.SetUpConnectivity: loops tries with loops -
                // 1 pauses of 500 ms, and a loops value of 1 or less means one try.
                l++;
                // After the last failed try IPVersionSupport is set to NotSupported before false
                // is returned.
                if (l > loops)
                {
                    // break loop after given no of retries
                    this.Session.Connection.IPVersionSupport = IPVersionSupport.NotSupported;
                    logger.Log(TraceLevel.Error,
                        preLog + "error: not loaded");
                    return false;
                }
                Thread.Sleep(500);
            }
        }
        protected bool IsNetworkDataLoded()
        {
            bool ret = false;
            try
            {
                // get updated network interface info
                if (RefreshNetworkInterface())
                {
                    if (ReadIPAddresses())
                    {
                        // The IPv6 result is discarded, and the call only logs an unusable IPv6
                        // pair. Success depends on IPv4 alone, so an adapter that has only IPv6 is
                        // never reported as loaded.
                        AreIPAddressesValid(ipv6AdrUniCast, ipv6AdrDNS);
                        ret = AreIPAddressesValid(ipv4AdrUniCast, ipv4AdrDNS);
                        if (ret)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from enumerating interfaces, parsing GUIDs or reading properties
                // count as one failed try, so the caller keeps retrying.
                logger.Log(TraceLevel.Error,
                    "IsNetworkDataLoded(): return => " + ex.ToString());
                return false;
            }
            return ret;
        }

        /// <summary>
        /// read the valid IP addresses of the corresponding <see cref="NetworkInterface"/> card into the properties of the <see cref="UserSession"/>
        /// Also includes dns servers for wimax connections.
        /// </summary>
        /// <returns><see cref="bool"/> == false if there a faults occured</returns>
        protected bool ReadIPAddresses()
        {
            // nic is non-null here because the caller runs this only after RefreshNetworkInterface
            // has returned true.
            IPInterfaceProperties ipInfProp = nic.GetIPProperties();
            if (ipInfProp == null)
            {
                logger.Log(TraceLevel.Warning,
                    "ReadIPAddress(): return => warning: ipInfProp == null");
                return false;
            }

            // Only the first address of each family is kept, and any later ones are ignored.
            ipv4AdrUniCast = GetFirstIPAdr(ipInfProp.UnicastAddresses, System.Net.Sockets.AddressFamily.InterNetwork);
            ipv6AdrUniCast = GetFirstIPAdr(ipInfProp.UnicastAddresses, System.Net.Sockets.AddressFamily.InterNetworkV6);

            ipv4AdrDNS = GetFirstIPAdr(ipInfProp.DnsAddresses, System.Net.Sockets.AddressFamily.InterNetwork);
            ipv6AdrDNS = GetFirstIPAdr(ipInfProp.DnsAddresses, System.Net.Sockets.AddressFamily.InterNetworkV6);

            ipv4AdrDHCP = GetFirstIPAdr(ipInfProp.DhcpServerAddresses, System.Net.Sockets.AddressFamily.InterNetwork);
            ipv6AdrDHCP = GetFirstIPAdr(ipInfProp.DhcpServerAddresses, System.Net.Sockets.AddressFamily.InterNetworkV6);

            logger.Log(TraceLevel.Info,
                "ReadIPAddress(): return => success: " + IPAddressesToString());
            return true;
        }

        /// <summary>
        /// gets first IP address of a given address family 
        /// from a <see cref="UnicastIPAddressInformationCollection"/>
        /// </summary>
        /// <param name="ucIPInfCol"></param>
        /// <param name="adrFamily"></param>
        /// <returns></returns>
        private IPAddress GetFirstIPAdr(UnicastIPAddressInformationCollection ucIPInfCol,
            System.Net.Sockets.AddressFamily adrFamily)
        {
            // Unlike the IPAddressCollection overload, this one does not skip loopback; a loopback
            // unicast address is rejected later by AreIPAddressesValid.
            if (ucIPInfCol != null)
            {
                foreach (UnicastIPAddressInformation ucipInf in ucIPInfCol)
                {
                    if ((ucipInf.Address != null) &&
                        (ucipInf.Address.AddressFamily == adrFamily))
                    {
                        return ucipInf.Address;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// gets first IP address of a given address family 
        /// from a <see cref="IPAddressCollection"/>
        /// </summary>
        /// <param name="ipAdrCol"></param>
        /// <param name="adrFamily"></param>
        /// <returns></returns>
        private IPAddress GetFirstIPAdr(IPAddressCollection ipAdrCol,
            System.Net.Sockets.AddressFamily adrFamily)
        {
            if (ipAdrCol == null)
            {
                return null;
            }
            foreach (IPAddress ipAdr in ipAdrCol)
            {
                // Loopback DNS entries are skipped, so the next non-loopback server of the family
                // is taken instead.
                if (ipAdr != null && ipAdr.AddressFamily == adrFamily &&
                    !IPAddress.IsLoopback(ipAdr))
                {
                    return ipAdr;
                }
            }
            return null;
        }

        /// <summary>
        /// Formats a Network List Manager connection for logs; the Connectivity part shows the
        /// session's stored flags, not those of netCon.
        /// </summary>
        private string ToString(INetworkConnection netCon)
        {
            StringBuilder sb = new StringBuilder(128);
            sb.AppendFormat("\n\t\t\tNetworkConnection => {0};", netCon.GetConnectionId().ToString());
            sb.AppendFormat(" AdapterId: {0};", netCon.GetAdapterId().ToString());
            sb.AppendFormat(" IsConnected: {0};", netCon.IsConnected.ToString());
            sb.AppendFormat(" IsConnectedToInternet: {0};", netCon.IsConnectedToInternet.ToString());
            sb.AppendFormat(" Connectivity: {0};", ToStringConnectivity());
            return sb.ToString();
        }
        /// <summary>
        /// The name and description are cut to at most 25 characters and padded on the left to a
        /// width of 25.
        /// </summary>
        private string ToString(INetwork network)
        {
            StringBuilder sb = new StringBuilder(300);
            string st = network.GetName().ToString();
            int len = (st.Length < 25) ? st.Length : 25;
            sb.AppendFormat("\n\t\tNetwork => {0};", st.Substring(0, len).PadLeft(25));
            st = network.GetCategory().ToString();
            len = (st.Length < 21) ? st.Length : 21;
            sb.AppendFormat(" Category: {0};", st.Substring(len).PadLeft(20));
            st = network.GetConnectivity().ToString();
            len = (st.Length < 17) ? st.Length : 17;
            sb.AppendFormat(" Connectivity: {0};", st.Substring(len).PadLeft(17));
            st = network.GetDescription().ToString();
            len = (st.Length < 25) ? st.Length : 25;
            sb.AppendFormat(" Description: {0};", st.Substring(0, len).PadLeft(25));
            st = network.GetDomainType().ToString();
            len = (st.Length < 16) ? st.Length : 16;
            sb.AppendFormat(" DomainType: {0};", st.Substring(16).PadLeft(20));
            sb.AppendFormat(" NetworkId: {0};", network.GetNetworkId().ToString());
            sb.AppendFormat(" IsConnected: {0};", network.IsConnected.ToString().PadLeft(5));
            sb.AppendFormat(" IsConnectedToInternet: {0};", network.IsConnectedToInternet.ToString().PadLeft(5));
            return sb.ToString();
        }
        /// <summary>
        /// Writes "null" for any address that has not been read yet.
        /// </summary>
        private string IPAddressesToString()
        {
            StringBuilder sb = new StringBuilder(240);
            sb.AppendFormat("IPv4 => ");
            sb.AppendFormat("UniCast: {0}; ", ipv4AdrUniCast != null ? ipv4AdrUniCast.ToString() : "null");
            sb.AppendFormat("DNS: {0}; ",     ipv4AdrDNS != null ? ipv4AdrDNS.ToString() : "null");
            sb.AppendFormat("DHCP: {0}; ",    ipv4AdrDHCP != null ? ipv4AdrDHCP.ToString() : "null");

            sb.AppendFormat("IPv6 => ");
            sb.AppendFormat("UniCast: {0}; ", ipv6AdrUniCast != null ? ipv6AdrUniCast.ToString() : "null");
            sb.AppendFormat("DNS: {0}; ",     ipv6AdrDNS != null ? ipv6AdrDNS.ToString() : "null");
            sb.AppendFormat("DHCP: {0}; ",    ipv6AdrDHCP != null ? ipv6AdrDHCP.ToString() : "null");
            return sb.ToString();
        }

        /// <summary>
        /// more info via ToString of <see cref="NetConnectivity"/>
        /// </summary>
        /// <returns></returns>
        private string ToStringConnectivity()
        {
            return (netConnectivity != null) ? netConnectivity.ToString() : "Connectivity = null";
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(160);

            sb.AppendFormat("NetworkInfo => {0}", Session.Name);
            // Reading NicIndex may compute, cache and log the index as a side effect.
            sb.AppendFormat("; NicIndex:{0}", NicIndex);
            sb.AppendFormat(": {0}", IPAddressesToString());
            sb.AppendFormat("; {0}", ToStringConnectivity());
            return sb.ToString();
        }
    }
}
