/*
 * Asks the Windows Network List Manager, through COM interop, for the connectivity flags of the
 * network connection whose adapter GUID equals the session's, and keeps the last answer.
 * SetUpConnectivity polls GetConnectivity every 500 ms until an IPv4 or IPv6 Internet flag appears
 * or the attempts run out. It then stores the result through the Connectivity property, which logs
 * each change. CheckConnectivityIPv4 and CheckConnectivityIPv6 read only that stored value, so
 * they answer false until SetUpConnectivity has stored something. On systems not newer than XP no
 * query is made and nothing is stored.
 */
using System;
using System.Threading;
using System.Net.NetworkInformation;
using NETWORKLIST;
using Galrotro.Common;
using Galrotro.LogEngine;
using System.Diagnostics;

namespace Galrotro.Core.Internals.ServiceManager
{
    /// <summary>
    /// <para></para>
    /// Gets network connectivity information for operating system Vista, Ser 2008 and above
    /// Contains the <see cref="NETWORKLIST.NetworkListManager">NetworkListManager</see> 
    /// to find network- and connectivity information
    /// Not used in operating system Windows XP
    /// </summary>
    /// <seealso cref="NetworkListManager"/>
    /// <seealso cref="SessionNetworkInfo"/>
    internal class NetConnectivity
    {
        #region //////////////////////////////////////// fields

        /// <summary>
        /// Uses the same logger type and tag as SessionNetworkInfo.
        /// </summary>
        private static readonly Logger
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.SessEth, "*Ses Net*");
        // eliminates need to declare a new NetworkListManager
        private static NETWORKLIST.NetworkListManager
            nlm = new NETWORKLIST.NetworkListManagerClass(); // C#
        /// <summary>
        /// Mask of the three IPv4 reachability levels; NOTRAFFIC is left out, so an adapter
        /// reporting only IPV4_NOTRAFFIC counts as having no IPv4 connectivity.
        /// </summary>
        private const NETWORKLIST.NLM_CONNECTIVITY
            connectivityIPv4 = NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_SUBNET |
                NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_LOCALNETWORK |
                NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_INTERNET;
        /// <summary>
        /// IPv6 counterpart of the IPv4 mask, with the same exclusion of NOTRAFFIC.
        /// </summary>
        private const NETWORKLIST.NLM_CONNECTIVITY
            connectivityIPv6 = NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_SUBNET |
                NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_LOCALNETWORK |
                NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_INTERNET;

        // set ony in Connectivity property
        private NLM_CONNECTIVITY? connectivity = null;

        /// <summary>
        /// Supplies the adapter GUID matched against the connections and the name used in log
        /// lines; it is non-null from construction on.
        /// </summary>
        private Session session;

        #endregion //////////////////////////////////////// fields

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="session"></param>
        internal NetConnectivity(Session session)
        {
            // GetConnectivity and the Connectivity setter dereference the session without further
            // checks, so null is refused here.
            if (session == null)
            {
                throw new ArgumentNullException("NetConnectivity.parent");
            }
            this.session = session;
        }
        /// <summary>
        /// <para></para>
        /// Sets or gets the <see cref="NLM_CONNECTIVITY">NLM_CONNECTIVITY</see> 
        /// obtained from the <see cref="INetworkConnection"/> 
        /// matching the <see cref="Session">session</see> adapter id
        /// </summary>
        private NLM_CONNECTIVITY? Connectivity
        {
            get { return connectivity; }
            set
            {
                // Nullable comparison: equal when both are null or both hold the same flags, so
                // repeated polls with an unchanged result write no log line.
                if (connectivity == value)
                {
                    return;
                }
                // Old and new values go through ToString(NLM_CONNECTIVITY?), e.g. "null ->
                // IPV4_INTERNET | IPV4_LOCALNETWORK |".
                logger.Log(TraceLevel.Info,
                    "Connectivity.set: {0} -> {1} ({2})",
                    ToString(connectivity), ToString(value),
                    session.Name);
                connectivity = value;
            }
        }

        /// <summary>
        /// gets the <see cref="NLM_CONNECTIVITY">connectivity</see> from the adapter
        /// </summary>
        /// <returns></returns>
        private NLM_CONNECTIVITY? GetConnectivity()
        {
            try
            {
                // Null here means "not checked", which is distinct from DISCONNECTED;
                // SetUpConnectivity stops at null without retrying.
                if (!OsVersionHandler.IsGreaterThanXp())
                {
                    logger.Log(TraceLevel.Info,
                        "GetConnectivity(): return => OS = XP: no connectivity check");
                    return null;
                }

                // Only networks reported as connected are enumerated; the IsConnected test below
                // re-checks each one.
                IEnumNetworks nw = nlm.GetNetworks(NLM_ENUM_NETWORK.NLM_ENUM_NETWORK_CONNECTED);
                foreach (INetwork net in nw)
                {
                    if (net.IsConnected)
                    {
                        // get a list of available connections for this network 
                        IEnumNetworkConnections e = net.GetNetworkConnections();
                        foreach (INetworkConnection con in e)
                        {
                            Guid guid_con = con.GetAdapterId();
                            // The first connection whose adapter GUID equals the session GUID
                            // decides the result; connections of other adapters are skipped.
                            if (guid_con.Equals(session.Guid))
                            {
                                return con.GetConnectivity();
                            }
                        }
                    }
                }
                // No connected network carries a connection for this adapter, which is reported as
                // DISCONNECTED rather than null so that the caller keeps polling.
                return NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED;
            }
            catch (Exception ex)
            {
                // Any COM or interop failure is logged and turned into null, which ends
                // SetUpConnectivity's loop without changing the stored value.
                logger.Log(TraceLevel.Error,
                    "GetConnectivity(): return => " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Reads and sets the current <see cref="NLM_CONNECTIVITY">connectivity</see>
        /// </summary>
        /// <param name="loops">no of attempts</param>
        internal void SetUpConnectivity(int loops)
        {
            string preLog = "SetUpConnectivity(" + loops.ToString() + "): return => ";
            // l counts attempts from 1: with loops = 40 there are at most 40 queries and 39
            // half-second pauses, about 19.5 s; a loops value of 1 or less means exactly one
            // query.
            int l = 1;
            NLM_CONNECTIVITY? connec = null;
            while (true)
            {
                connec = GetConnectivity();
                // A null result leaves Connectivity untouched, so an earlier stored value stays in
                // force.
                if (!connec.HasValue)
                {
                    logger.Log(TraceLevel.Warning, preLog + "error: Connectivity = null");
                    return;
                }
                else if (((connec & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_INTERNET) != 0) ||
                    ((connec & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_INTERNET) != 0))
                {
                    // break loop
                    Connectivity = connec;
                    // Internet on either family is enough to stop at once; e.g. IPV4_INTERNET |
                    // IPV6_SUBNET is stored on the first attempt.
                    logger.Log(TraceLevel.Info,
                        preLog + "success: Internet connected {0}", l.ToString());
                    return;
                }
                l++;
                if (l > loops)
                {
                    // break loop after given no of retries
                    Connectivity = connec;
                    // After the last attempt the latest flags, such as LOCALNETWORK only or
                    // DISCONNECTED, are still stored so the IPv4 and IPv6 checks have a value to
                    // test.
                    logger.Log(TraceLevel.Info,
                        preLog + "warning: no Internet connection");
                    return;
                }
                Thread.Sleep(500);
            }
        }
        /// <summary>
        /// check connectivity
        /// </summary>
        /// <param name="connectiv"></param>
        /// <returns></returns>
        private bool CheckConnectivity(NLM_CONNECTIVITY connectiv)
        {
            // When nothing has been stored yet, the state reads as no connectivity.
            if (!Connectivity.HasValue)
            {
                return false;
            }
            // bitwise AND with enum operation
            NLM_CONNECTIVITY? c_AND_connec = Connectivity & connectiv;
            // DISCONNECTED is zero, so this is true when any masked bit is set. For example, a
            // stored IPV4_INTERNET | IPV6_NOTRAFFIC gives true for the IPv4 mask and false for the
            // IPv6 mask, which lacks NOTRAFFIC.
            return (c_AND_connec != NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED);
        }
        /// <summary>
        /// determine IPv6 connectivity
        /// </summary>
        /// <returns></returns>
        internal bool CheckConnectivityIPv6()
        {
            return CheckConnectivity(connectivityIPv6);
        }
        /// <summary>
        /// determine IPv4 connectivity
        /// </summary>
        /// <returns></returns>
        internal bool CheckConnectivityIPv4()
        {
            return CheckConnectivity(connectivityIPv4);
        }

        /// <summary>
        /// Builds log text from the flags. Each set flag adds " NAME |", so IPV4_INTERNET plus
        /// IPV4_LOCALNETWORK gives " IPV4_INTERNET | IPV4_LOCALNETWORK |"; null and zero get their
        /// own words.
        /// </summary>
        internal string ToString(NLM_CONNECTIVITY? conn)
        {
            if (!conn.HasValue)
            {
                return "null";
            }
            if (conn == NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED)
            {
                return "DISCONNECTED";
            }

            string st = string.Empty;
            if ((conn & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_INTERNET) != 0)
            {
                st += " IPV4_INTERNET |";
            }
            if ((conn & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_LOCALNETWORK) != 0)
            {
                st += " IPV4_LOCALNETWORK |";
            }
            if ((conn & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_NOTRAFFIC) != 0)
            {
                st += " IPV4_NOTRAFFIC |";
            }
            if ((conn & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_SUBNET) != 0)
            {
                st += " IPV4_SUBNET |";
            }
            if ((conn & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_INTERNET) != 0)
            {
                st += " IPV6_INTERNET |";
            }
            if ((conn & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_LOCALNETWORK) != 0)
            {
                st += " IPV6_LOCALNETWORK |";
            }
            if ((conn & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_NOTRAFFIC) != 0)
            {
                st += " IPV6_NOTRAFFIC |";
            }
            if ((conn & NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_SUBNET) != 0)
            {
                st += " IPV6_SUBNET |";
            }
            return st;
        }
        /// <summary>
        /// more info via ToString of <see cref="NetConnectivity"/> <br/>
        /// <see cref="SetUpConnectivity"/> and <see cref="Connectivity"/>
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reads the field rather than querying again, so this shows the last stored value.
            return ToString(connectivity);
        }
    }
}
